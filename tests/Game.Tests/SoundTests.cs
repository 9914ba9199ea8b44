/*
 * Builds sounds from silent clips made in code and checks playback through Sound, SoundQueue,
 * SoundChannel, the tweener and SoundLog as Host runs frames. Def wraps one mono clip of the given
 * length in a SoundDef, and Holder puts it on a Sound component under one or more comma-separated
 * names. Most tests play a short clip and check again after enough frames for it to have ended.
 */
using System.Collections.Generic;
using System.IO;
using Bellafen.Tweener;
using UnityEngine;
using Xunit;

public class SoundTests : HostFixture
{
	static SoundDef Def (string name, float seconds)
	{
		var def = new SoundDef ();
		// The sample count is 44100 × seconds; 0.5 seconds gives 22050 samples.
		def.items.Add (new SoundDef.SoundItem { clip = AudioClip.Create (name, (int)(44100 * seconds), 1, 44100, false) });
		return def;
	}

	static Sound Holder (string names, SoundDef def)
	{
		var sound = new GameObject ("crate").AddComponent<Sound> ();
		// Lookup by name ignores case: "bump", "hit" and "Hit" all find this sound.
		sound.soundName = names;
		sound.sound = def;
		return sound;
	}

	[Fact]
	public void ASoundPlaysByNameAtItsChannelsVolumeEndsAndGoesBackToThePool ()
	{
		var channel = new GameObject ("Effect").AddComponent<SoundChannel> ();
		// The sound plays at 0.5 because it goes through the Effect channel, whose volume is 0.5.
		channel.volume = 0.5f;
		var sound = Holder ("Hit, Bump", Def ("bump", 0.5f));
		Host.Step ();
		var first = (SoundSourceBasic)Sound.Play (sound, "bump");
		Host.Step ();
		var audio = first.GetComponent<AudioSource> ();
		Assert.True (audio.isPlaying);
		Assert.InRange (audio.volume, 0.49f, 0.51f);
		Assert.True (Sound.IsPlaying (sound, "hit"));
		Host.Run (45);
		Assert.False (audio.isPlaying);
		Assert.False (first.gameObject.activeSelf);
		// The finished source is deactivated and returned to the pool, so the next play hands back
		// the same object.
		Assert.Same (first, Sound.Play (sound, "Hit"));
	}

	[Fact]
	public void AQueuePlaysItsNextSoundWhenTheFormerEnds ()
	{
		var sound = Holder ("A", Def ("a", 0.5f));
		var b = Def ("b", 0.5f);
		var queue = SoundQueue.GlobalQueue ("Q");
		Host.Step ();
		queue.QueueSound (sound, sound.sound, 1f);
		Host.Step ();
		// Queued while the first sound is playing, b waits until that one ends.
		queue.QueueSound (sound, b);
		Host.Step ();
		Assert.True (Sound.IsPlaying (sound, sound.sound));
		Assert.False (Sound.IsPlaying (sound, b));
		Host.Run (40);
		Assert.False (Sound.IsPlaying (sound, sound.sound));
		Assert.True (Sound.IsPlaying (sound, b));
		Host.Run (40);
		// With nothing playing, a newly queued sound starts on the next frame.
		queue.QueueSound (sound, b);
		Host.Step ();
		Assert.True (Sound.IsPlaying (sound, b));
		// a sound queued without a target is the queue's own
		queue.QueueSound (null, b);
		Assert.True (queue.IsPlayingOrQueued (null, b));
	}

	[Fact]
	public void AChannelDestroyedAndMadeAnewIsFoundAsTheNewOne ()
	{
		var music = new GameObject ("Music");
		music.AddComponent<SoundChannel> ();
		Host.Step ();
		Assert.NotNull (SoundChannel.FindChannel ("Music"));
		Object.Destroy (music);
		Host.Step ();
		var fresh = new GameObject ("Music").AddComponent<SoundChannel> ();
		Host.Step ();
		// The fade reaches the new channel of that name, and a zero duration sets its volume to 0
		// at once.
		SoundChannel.FadeChannels ("Music", 0f, 0f);
		Assert.Equal (0f, fresh.AbsoluteVolume);
	}

	public class Glow : MonoBehaviour
	{
		public float brightness;
	}

	[Fact]
	public void ATweenMovesAFieldToItsValueOverTheFrames ()
	{
		var glow = new GameObject ("glow").AddComponent<Glow> ();
		// Tweens the field named "brightness" to 5 over one second; partway through, the value
		// lies between 1 and 4, and at the end it is exactly 5.
		Animate.To (glow, 1f, "brightness", 5f);
		Host.Run (30);
		Assert.InRange (glow.brightness, 1f, 4f);
		Host.Run (35);
		Assert.Equal (5f, glow.brightness);
	}

	[Fact]
	public void ASoundLogReadsBackThePlayAndTheStopItRecorded ()
	{
		var path = Path.Combine (dataFolder, "take.soundLog");
		Directory.CreateDirectory (dataFolder);
		var sound = Holder ("Hit", Def ("hit", 2f));
		new GameObject ("Listener").AddComponent<AudioListener> ();
		var log = new GameObject ("Log").AddComponent<SoundLog> ();
		Host.Step ();
		log.StartRecording (path, 30);
		// Played at volume 0.7 and pitch 1.1; the log must record both values.
		var source = Sound.Play (sound, "Hit", 0.7f, 1.1f);
		Host.Run (5);
		// Stopping with true is recorded as a stop that skips the fade.
		source.Stop (true);
		Host.Step ();
		log.StopRecording ();

		var plays = new List<SoundLog.PlayEvent> ();
		var stops = new List<SoundLog.StopEvent> ();
		using (var reader = new BinaryReader (File.OpenRead (path))) {
			// The file starts with the "SDLG" cookie and header fields, of which only the frame
			// count is used, then holds the frames and ends with the "RF" cookie.
			reader.VerifyCookie ("SDLG");
			reader.ReadSingle ();
			var frames = reader.ReadInt32 ();
			reader.ReadInt64 ();
			for (var i = 0; i < frames; i++) {
				var frame = SoundLog.Frame.Read (reader);
				// A frame with no events of a kind has a null list, which is read as empty here.
				plays.AddRange (frame.play ?? new List<SoundLog.PlayEvent> ());
				stops.AddRange (frame.stop ?? new List<SoundLog.StopEvent> ());
			}
			reader.VerifyCookie ("RF");
		}
		var play = Assert.Single (plays);
		Assert.Equal (0.7f, play.volume);
		Assert.Equal (1.1f, play.pitch);
		Assert.Equal ("Effect", play.sound.channelName);
		var stop = Assert.Single (stops);
		Assert.Equal (play.sourceId, stop.sourceId);
		Assert.True (stop.skipFade);
	}

	[Fact]
	public void AGaplessSourceFadesItsSoundInFromSilence ()
	{
		var def = Def ("wind", 5f);
		def.fadeInDuration = 2f;
		Host.Build (() => {
			var template = new GameObject ("Gapless");
			def.template = template.AddComponent<SoundSource> ();
			new GameObject ("Audio").AddComponent<AudioSource> ().transform.parent = template.transform;
			// The template becomes a prefab, so each play copies a SoundSource whose AudioSource
			// sits on a child object.
			Host.Prefab (template);
		});
		var sound = Holder ("Wind", def);
		Host.Step ();
		var audio = ((SoundSource)Sound.Play (sound, "Wind")).GetComponentInChildren<AudioSource> ();
		Host.Run (30);
		// With a 2-second fade-in, the volume is still near 0 after 30 frames and reaches 1 by
		// 130.
		Assert.InRange (audio.volume, 0f, 0.1f);
		Host.Run (100);
		Assert.InRange (audio.volume, 0.99f, 1.01f);
	}
}
