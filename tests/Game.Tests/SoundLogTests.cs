/*
 * Checks the sound log from end to end. One test records a played clip into a log file, replays
 * that log through the recorder and measures the WAV it writes; the other starts and stops a video
 * capture and reads back the log saved beside it. Both tests build their sound through Holder and
 * advance time only by stepping frames with Host.Step and Host.Run.
 */
using System.IO;
using bellafen.UnityCapture;
using UnityEngine;
using Xunit;

public class SoundLogTests : HostFixture
{
	/// <summary>
	/// Builds a Sound whose definition holds only the given clip under the name Hit, so
	/// Sound.Play(sound, "Hit") has exactly that clip to choose.
	/// </summary>
	static Sound Holder (AudioClip clip)
	{
		var def = new SoundDef ();
		def.items.Add (new SoundDef.SoundItem { clip = clip });
		var sound = new GameObject ("crate").AddComponent<Sound> ();
		sound.soundName = "Hit";
		sound.sound = def;
		return sound;
	}

	[Fact]
	public void AReplayFindsItsClipAndWritesAWavOfItsLength ()
	{
		var path = Path.Combine (dataFolder, "take.soundLog");
		Directory.CreateDirectory (dataFolder);
		// 22050 samples at 44100 Hz make a half-second mono clip.
		var clip = AudioClip.Create ("hit", 22050, 1, 44100, false);
		var sound = Holder (clip);
		var recorder = new GameObject ("Listener").AddComponent<SoundLogRecorder> ();
		var log = recorder.gameObject.AddComponent<SoundLog> ();
		Host.Step ();
		log.StartRecording (path, 30);
		Sound.Play (sound, "Hit");
		Host.Run (30);
		log.StopRecording ();
		Host.Run (40);

		// The replay has to find the clip again from the log's reference, which the next assertion
		// checks one frame later by looking for a playing source with that clip.
		recorder.StartPlaybackRecording (path);
		Host.Step ();
		Assert.Contains (Object.FindObjectsOfType<AudioSource> (), a => a.isPlaying && a.clip == clip);
		// After 70 more frames the replay is expected to have ended and its WAV to have been
		// written next to the log as take.wav.
		Host.Run (70);
		Assert.False (recorder.IsRecording);
		// one second of 16-bit stereo at 44100 Hz after the header, less the last recorded frame
		Assert.InRange (new FileInfo (Path.Combine (dataFolder, "take.wav")).Length, 44 + 44100 * 4 * 0.95, 44 + 44100 * 4);
	}

	[Fact]
	public void ACaptureRecordsItsSoundLogBesideTheVideo ()
	{
		Directory.CreateDirectory (dataFolder);
		var sound = Holder (AudioClip.Create ("hit", 22050, 1, 44100, false));
		new GameObject ("Listener").AddComponent<AudioListener> ();
		// The test relies on adding UnityCaptureSoundLog also giving the object a UnityCapture for
		// GetComponent to return.
		var capture = new GameObject ("Capture").AddComponent<UnityCaptureSoundLog> ().GetComponent<UnityCapture> ();
		capture.OutputPath = Path.Combine (dataFolder, "take.mp4");
		Host.Step ();
		capture.StartCapture ();
		Sound.Play (sound, "Hit");
		Host.Run (5);
		capture.StopCapture ();
		// The log takes the video's name with its own extension, so take.mp4 gives take.soundLog;
		// exactly one AudioClip reference must be in it, named after the clip.
		var reference = Assert.Single (SoundLog.LoadReferences (Path.Combine (dataFolder, "take.soundLog")), r => r.type == typeof(AudioClip));
		Assert.Equal ("hit", reference.value);
	}
}
