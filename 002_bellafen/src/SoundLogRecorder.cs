using UnityEngine;
using System;
using System.IO;
using System.Text;


[RequireComponent(typeof(AudioListener))]
public class SoundLogRecorder : SoundLog {
	public bool IsRecording { get; protected set; }

	public bool autostart;
	public string inputPath;

	private string currentPath;
	private FileStream stream;
	private int sampleRate;
	private int numChannels;
	private ushort bitDepth = 16;

	/// <summary>
	/// Ring buffer from the audio thread to Update. Read == write means empty, so at most 999
	/// buffers can wait.
	/// </summary>
	private float[][] sampleQueue = new float[1000][];
	private int sampleQueueReadIndex = 0;
	private int sampleQueueWriteIndex = 0;

	void Start() {
		if(autostart)
			StartPlaybackRecording(inputPath);
	}

	public void StartPlaybackRecording(string path) {
		if(IsRecording)
			return;

		currentPath = path;
		sampleRate = AudioSettings.outputSampleRate;
		// The header always declares stereo.
		numChannels = 2;

		// Create paths
		var dir = Path.GetDirectoryName(path);
		var name = Path.GetFileNameWithoutExtension(path);
		var wavOutput = Path.Combine(dir, name + ".wav");
		// Open file stream
		stream = new FileStream(wavOutput, FileMode.Create);

		// Prepare queue
		sampleQueueReadIndex = sampleQueueWriteIndex = 0;

		// When playback reaches its last frame, the WAV file is finished.
		OnPlaybackStopped += StopPlaybackRecording;
		IsRecording = true;
		StartPlayback(currentPath);
		// Samples are written to the file only in Update (WriteQueue), so the header always comes
		// before the first sample data.
		WriteHeader();

		int bufferLength, numBuffers;
		AudioSettings.GetDSPBufferSize(out bufferLength, out numBuffers);
		Debug.Log(string.Format("Starting recording '{0}' with buffer size {1}.", currentPath, bufferLength));
	}

	public void StopPlaybackRecording() {
		if(!IsRecording)
			return;
		
		OnPlaybackStopped -= StopPlaybackRecording;
		Debug.Log("Recording complete! (" + stream.Length + " bytes)");
		IsRecording = false;

		// Drain the queued buffers before patching the lengths, so the lengths cover all samples.
		WriteQueue();
		UpdateHeaderAndClose();
	}

	protected override void Update() {
		base.Update();
		WriteQueue();
	}

	void OnAudioFilterRead(float[] data, int channels) {
		if(IsRecording) {
			// Runs on the audio thread; a copy of the buffer is only stored here and written later on the
			// main thread.
			sampleQueue[sampleQueueWriteIndex] = (float[])data.Clone();
			sampleQueueWriteIndex = (sampleQueueWriteIndex + 1) % sampleQueue.Length;
		}
	}

	void WriteQueue() {
		while(sampleQueueReadIndex != sampleQueueWriteIndex) {
			ConvertAndWrite(sampleQueue[sampleQueueReadIndex]);
			sampleQueue[sampleQueueReadIndex] = null;
			sampleQueueReadIndex = (sampleQueueReadIndex + 1) % sampleQueue.Length;
		}
	}

	void ConvertAndWrite(float[] data) {
		for (int i = 0; i < data.Length; i++) {
			// Clamp and convert float to 16-bit integer
			short val = (short)(Mathf.Clamp(data[i], -1f, 1f) * short.MaxValue);
			byte[] bytes = BitConverter.GetBytes(val);
			stream.WriteByte(bytes[0]);
			stream.WriteByte(bytes[1]);
		}
	}

	void WriteHeader() {
		// RIFF Chunk
		stream.Write(Encoding.UTF8.GetBytes("RIFF"), 0, 4);	// ID
		stream.Write(new byte[4], 0, 4);					// Length (updated later)
		stream.Write(Encoding.UTF8.GetBytes("WAVE"), 0, 4);	// Type
		
		// fmt Chunk
		stream.Write(Encoding.UTF8.GetBytes("fmt "), 0, 4);	// ID
		stream.Write(BitConverter.GetBytes((uint)16), 0, 4);// Length
		stream.Write(BitConverter.GetBytes((ushort)1), 0, 2);// Format Code
		stream.Write(BitConverter.GetBytes((ushort)numChannels), 0, 2);// Channels
		stream.Write(BitConverter.GetBytes((uint)sampleRate), 0, 4);// Sample Rate
		// E.g. 2 channels * 48000 Hz * 16/8 = 192000 bytes/s. Block align is 2 * 2 = 4.
		stream.Write(BitConverter.GetBytes((uint)(numChannels * sampleRate * bitDepth / 8)), 0, 4);// Byte Rate
		stream.Write(BitConverter.GetBytes((ushort)(numChannels * bitDepth / 8)), 0, 2);// Block align
		stream.Write(BitConverter.GetBytes((ushort)bitDepth), 0, 2);// Bit depth
		
		// data Subchunk
		stream.Write(Encoding.UTF8.GetBytes("data"), 0, 4);	// ID
		stream.Write(new byte[4], 0, 4);					// Length (updated later)

		// Leave file open for writing samples
	}

	void UpdateHeaderAndClose() {
		// RIFF chunk length
		stream.Position = 4;
		// The RIFF length excludes the 8-byte "RIFF" ID and this length field.
		stream.Write(BitConverter.GetBytes((uint)(stream.Length - 8)), 0, 4);

		// Data chunk length
		stream.Position = 40;
		stream.Write(BitConverter.GetBytes((uint)(stream.Length - 44)), 0, 4);

		stream.Close();
	}
}
