// Stand-in for the Unity engine: AudioClip (a length, a format and silent sample data),
// AudioListener (its scripts' OnAudioFilterRead each frame, with silence), AudioSettings (dspTime
// moves on with the frames) and the audio filter and reverb components, which keep nothing as no
// sound is made.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public int samples { get; private set; }

		public int channels { get; private set; } = 1;

		public int frequency { get; private set; } = 44100;

		public float length { get { return samples / (float)frequency; } }

		// a clip of lengthSamples samples per channel, all silent
		public static AudioClip Create (string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
		}

		public bool GetData (float[] data, int offsetSamples)
		{
			System.Array.Clear (data, 0, data.Length);
			return true;
		}
	}

	public sealed class AudioListener : Behaviour
	{
		public static bool pause { get; set; }

		// the audio thread's part, called by the Host each frame: the scripts beside an enabled listener
		// get dt's mixed samples, two channels of silence, through OnAudioFilterRead (float[], int)
		internal static void Filter (float dt)
		{
			foreach (var listener in FindObjectsOfType<AudioListener> ()) {
				if (!listener.enabled)
					continue;
				var data = new float[(int)(AudioSettings.outputSampleRate * dt) * 2];
				foreach (var mb in listener.GetComponents<MonoBehaviour> ())
					if (mb.enabled)
						Host.Call (mb, "OnAudioFilterRead", data, 2);
			}
		}
	}

	public static class AudioSettings
	{
		public static double dspTime { get; internal set; }

		public static int outputSampleRate { get { return 44100; } }

		public static void GetDSPBufferSize (out int bufferLength, out int numBuffers)
		{
			bufferLength = 1024;
			numBuffers = 4;
		}
	}

	public sealed class AudioReverbZone : Behaviour
	{
	}

	public sealed class AudioLowPassFilter : Behaviour
	{
	}

	public sealed class AudioHighPassFilter : Behaviour
	{
	}

	public sealed class AudioEchoFilter : Behaviour
	{
	}

	public sealed class AudioChorusFilter : Behaviour
	{
	}

	public sealed class AudioDistortionFilter : Behaviour
	{
	}

	public sealed class AudioReverbFilter : Behaviour
	{
	}
}
