/*
 * Streams two clips back to back in an endless loop: Start and Update copy chunks of interleaved
 * samples into a ring buffer, and the audio thread drains it in OnAudioFilterRead. samplePos
 * counts samples written so far and wraps over the combined length of both clips.
 */
using UnityEngine;

public class SoundMixer : MonoBehaviour
{
    public AudioClip first;
    public AudioClip second;

    public int bufferSize = 1024 * 16; // 64 KB
    public int chunkSize = 1024 * 2; // 8 KB

    protected RingBuffer<float> ringBuffer;
    protected float[] getChunk;
    protected int samplePos = 0;
    
    protected void Start()
    {
        ringBuffer = new RingBuffer<float>(bufferSize);
        getChunk = new float[chunkSize];
        FillBuffer();
    }
    
    // Update is called once per frame
    protected void Update()
    {
        FillBuffer();
    }

    protected void FillBuffer()
    {
        int firstSamples = first.samples * first.channels;
        int secondSamples = second.samples * second.channels;
        int total = firstSamples + secondSamples;

        while (ringBuffer.Free > chunkSize) {
            int pos = samplePos % total;
            AudioClip clip = first;
            int clipSamples = firstSamples;

            // Check within which clip we are
            if (pos >= firstSamples) {
                clip = second;
                clipSamples = secondSamples;
                pos -= firstSamples;
            }

            int offs = 0;
            // A chunk crossing the clip end is read ending exactly there and only its tail is
            // written: clipSamples 10000, pos 9000 and chunk 2048 give offs 1048, a read from 7952
            // and 1000 samples written.
            if (pos + getChunk.Length > clipSamples) {
                offs = pos + getChunk.Length - clipSamples;
                pos -= offs;
            }

            // GetData takes its offset in frames, hence the division by the channel count.
            clip.GetData(getChunk, pos / clip.channels);
            ringBuffer.Write(getChunk, offs, getChunk.Length - offs);
            samplePos += getChunk.Length - offs;
        }
    }

    protected void OnAudioFilterRead(float[] data, int channels)
    {
        if (ringBuffer == null || !Application.isPlaying) return;
        
        int read = ringBuffer.Read(data);
        if (read < data.Length) {
            Debug.LogWarning("Not enough audio data in buffer: " + read + " < " + data.Length);
        }
    }
}
