/*
 * Records the game's sound activity into a binary log and later replays it by driving pooled sound
 * sources, sound channels and the audio listener. Recording fixes the capture frame rate and hooks
 * the events raised when a source starts and finishes. On every Update it appends one frame with
 * the play, stop, move, fade and listener events gathered since the last frame, and it writes
 * positions and channel values only when they have changed. Playback reads frames one at a time
 * and applies each frame whose timestamp has passed. The header's total time, frame count and
 * reference offset stay placeholders until StopRecording rewrites them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using bellafen;

/// <summary>
/// Class to record all playing regular sounds and later play it back.
/// </summary>
public class SoundLog : MonoBehaviour {

	/// <summary>
	/// Idle is the only state from which recording or playback may start, and each Start and Stop
	/// method throws when called in the wrong state.
	/// </summary>
	public enum Mode { Idle, Recording, Playing }

	/// <summary>
	/// Magic cookie at the start of every log file, checked by StartPlayback and LoadReferences
	/// before the header is read.
	/// </summary>
	const string FileCookie = "SDLG";

	/// <summary>
	/// During playback, fade events for these channel names are ignored, and matching channels are
	/// muted when playback starts.
	/// </summary>
	public string[] MuteChannels { get; set; }

	AudioListener _listener;
	
	private Mode mode = Mode.Idle;
	public Mode LogMode { get { return mode; } }
	
	/// <summary>
	/// Time.time when recording or playback began; frame timestamps and CurrentTime are both
	/// measured from it.
	/// </summary>
	private float startTime;
	private float totalTime;
	/// <summary>
	/// Total recorded length read from the header, reported as 0 unless playing.
	/// </summary>
	public float PlaybackTotalTime { get { return (mode != Mode.Playing ? 0 : totalTime); } }
	
	private BinaryWriter writer;
	private BinaryReader reader;

	/// <summary>
	/// While recording, this is the frame collecting events until the next Update writes it; while
	/// playing, it is a frame read ahead but not yet due, or null when the next frame must be read.
	/// </summary>
	private Frame currentFrame = null;
	/// <summary>
	/// Frames written so far when recording; frames stored in the file when playing.
	/// </summary>
	private int totalFrames = 0;
	private int playbackFrame = 0;

	private SoundChannel[] channels;
	/// <summary>
	/// Last fade event written for the channel at the same index, so a new event is added only when
	/// volume or mute changes.
	/// </summary>
	private FadeEvent[] lastChannelValues;

	/// <summary>
	/// Never reset, so source ids stay distinct across several recordings made by one component.
	/// </summary>
	private int nextSourceId = 0;
	/// <summary>
	/// Recording maps id to live game source; playback maps recorded id to the pooled source now
	/// playing it.
	/// </summary>
	private Dictionary<int, ISoundSource> sources;
	/// <summary>
	/// Last move event written per source id, compared each frame so unchanged transforms produce
	/// no event.
	/// </summary>
	private Dictionary<int, MoveEvent> lastMoveEvents;

	/// <summary>
	/// Unity objects reported while writing, keyed by type full name plus value so each one is
	/// stored only once.
	/// </summary>
	private Dictionary<string, Reference> references;

	private ListenerEvent lastListenerValues;
	
	private Transform sourcesContainer;

	public event Action OnPlaybackStopped;

	public float CurrentTime {
		get {
			if(mode == Mode.Idle)
				return 0;
			else 
				return Time.time - startTime;
		}
	}
	
	/// <summary>
	/// Found lazily and cached; because Unity's null check treats a destroyed object as null, a
	/// destroyed listener triggers a new search.
	/// </summary>
	private AudioListener Listener {
		get {
			if(_listener == null)
				_listener = FindObjectOfType<AudioListener>();
			return _listener;
		}
	}

	public void StartRecording(string outputPath, int frameRate) {
		if(mode != Mode.Idle)
			throw new Exception("Already recording or playing.");
		
		// With a capture frame rate set, Unity advances Time.time by a fixed 1/frameRate per
		// frame, for example 1/30 s at 30, so frame timestamps follow rendered frames rather than
		// wall-clock time.
		Time.captureFramerate = frameRate;

		if(sources == null)
			sources = new Dictionary<int, ISoundSource>(200);
		else
			sources.Clear();

		if(lastMoveEvents == null) 
			lastMoveEvents = new Dictionary<int, MoveEvent>(200);
		else
			lastMoveEvents.Clear();

		if(references == null) 
			references = new Dictionary<string, Reference>();
		else
			references.Clear();
		
		mode = Mode.Recording;
		startTime = Time.time;
		totalFrames = 0;
		lastListenerValues = null;

		// Frame 0 is timestamped 0 and gets a fade event for every channel, so playback starts
		// with all channel volumes and mutes set.
		currentFrame = new Frame();
		currentFrame.time = 0;

		// Subscribed before any frame is written so every Unity reference written into the log
		// enters the reference table.
		SerializationExtensions.OnWroteUnityReference += OnWroteUnityReference;

		channels = FindObjectsOfType<SoundChannel>();
		lastChannelValues = new FadeEvent[channels.Length];
		for (int i = 0; i < channels.Length; i++) {
			lastChannelValues[i] = currentFrame.AddFadeEvent(channels[i]);
		}

		writer = new BinaryWriter(File.Open(outputPath, FileMode.Create));
		writer.WriteCookie(FileCookie);
		// The header values are placeholders that StopRecording overwrites once the final values
		// are known.
		writer.Write(0f); // Time
		writer.Write(0); // Number of frames
		writer.Write(0L); // References offset
		
		SoundSourceBase.StartedPlaying += OnStartedPlaying;

		// Sources that were already looping a single item when recording began get a play event
		// now, so the loop is present in the log.
		var soundSources = FindObjectsOfType<SoundSourceBasic>();
		foreach (var source in soundSources) {
			if(source.IsPlaying() && source.Sound.SingleItemLoop) {
				OnStartedPlaying(source, source.Sound, source.Item, source.Volume, source.Pitch);
			}
		}
	}

	public void StopRecording() {
		if(mode != Mode.Recording) 
			throw new Exception("Not recording.");
		
		mode = Mode.Idle;

		SoundSourceBase.StartedPlaying -= OnStartedPlaying;
		
		Time.captureFramerate = 0;

		SerializationExtensions.OnWroteUnityReference -= OnWroteUnityReference;
		
		// The reference table is written after the last frame; its starting position is the value
		// stored in the header's offset field.
		var referencesOffset = writer.BaseStream.Position;
		writer.WriteCookie("RF");
		writer.Write(references.Values.ToList(), Reference.Write);

		// Write the fixed headers afterwards so we don't
		// need to fix up offsets
		writer.BaseStream.Position = FileCookie.CookieLength();
		// Seeking back to just past the cookie overwrites the three placeholders in the order they
		// were first written.
		writer.Write(Time.time - startTime);
		writer.Write(totalFrames);
		writer.Write(referencesOffset);
		
		writer.Close();
	}

	public void StartPlayback(string inputPath) {
		if(mode != Mode.Idle)
			throw new Exception("Already recording or playing.");

		reader = new BinaryReader(File.Open(inputPath, FileMode.Open));
		reader.VerifyCookie(FileCookie);

		totalTime = reader.ReadSingle();
		totalFrames = reader.ReadInt32();
		// The reference offset is skipped here; only LoadReferences uses it.
		reader.ReadInt64();
	
		mode = Mode.Playing;
		startTime = Time.time;
		// A null frame makes the first UpdatePlay read frame one from the stream.
		currentFrame = null;
		playbackFrame = 0;
		
		if(sources == null) 
			sources = new Dictionary<int, ISoundSource>(200);
		else 
			sources.Clear();
		
		// Find sources container
		if(sourcesContainer == null) {
			// Reuses a scene object named SourcesContainer when present, otherwise creates one.
			var container = GameObject.Find("SourcesContainer");
			if(container != null)
				sourcesContainer = container.transform;
			else
				sourcesContainer = new GameObject("SourcesContainer").transform;
		}

		if(MuteChannels != null) {
			foreach (var chn in MuteChannels) {
				var channel = SoundChannel.FindChannel(chn);
				if(channel != null) {
					channel.mute = true;
				}
			}
		}
	}

	public void StopPlayback() {
		if(mode != Mode.Playing) 
			throw new Exception("Not playing.");

		mode = Mode.Idle;

		playbackFrame = 0;
		// Iterates a copy, since the FinishedPlaying handler added in PlayFrame removes entries
		// from sources.
		foreach (var source in sources.Values.ToList()) {
			source.Stop(true);
		}

		reader.Close();

		if(OnPlaybackStopped != null)
			OnPlaybackStopped();
	}

	/// <summary>
	/// Opens the log independently of any playback, reads the header to get the table offset, jumps
	/// there and reads the reference list.
	/// </summary>
	public static List<Reference> LoadReferences(string inputPath) {
		var reader = new BinaryReader(File.Open(inputPath, FileMode.Open));
		reader.VerifyCookie(FileCookie);

		reader.ReadSingle();
		reader.ReadInt32();
		var referenceOffset = reader.ReadInt64();

		reader.BaseStream.Position = referenceOffset;
		reader.VerifyCookie("RF");
		var references = reader.ReadList(Reference.Read);

		reader.Close();

		return references;
	}

	#region Recording

	void OnStartedPlaying(object sender, StartedPlayingEventArgs args) {
		var source = (ISoundSource)sender;
		
		OnStartedPlaying(source, args.Sound, args.Item, args.Volume, args.Pitch);
	}

	/// <summary>
	/// Gives the source a fresh id and records both a play event and an initial move event for it
	/// in the current frame.
	/// </summary>
	void OnStartedPlaying(ISoundSource source, SoundDef sound, SoundDef.SoundItem item, float volume, float pitch) {
		var sourceId = nextSourceId++;
		// The handler stays attached after recording ends; the mode and identity checks keep it
		// from touching a later recording or an id now mapped to another source.
		source.FinishedPlaying += (sender, e) => {
			if(mode == Mode.Recording && sources.ContainsKey(sourceId) && sources[sourceId] == source)
				OnFinishedPlaying(sourceId, e);
		};

		currentFrame.AddPlayEvent(sourceId, sound, item, volume, pitch);
		sources[sourceId] = source;

		lastMoveEvents[sourceId] = currentFrame.AddMoveEvent(sourceId, source.Host.transform);
	}

	void OnFinishedPlaying(int sourceId, FinishedPlayingEventArgs args) {
		// Sources that finish without being stopped leave no event, but their tracking is dropped
		// either way.
		if(args.Stopped) {
			currentFrame.AddStopEvent(sourceId, args.FadeSkipped);
		}
		
		sources.Remove(sourceId);
		lastMoveEvents.Remove(sourceId);
	}

	/// <summary>
	/// Two writes with the same object type and value build the same key, so the second write adds
	/// nothing.
	/// </summary>
	void OnWroteUnityReference(BinaryWriter stream, UnityEngine.Object obj, string value) {
		var type = obj.GetType();
		var key = type.FullName + ":" + value;
		if(references.ContainsKey(key))
			return;

		references[key] = new Reference { type = type, value = value };
	}

	/// <summary>
	/// Updates the recording or playback, called every frame.
	/// </summary>
	protected virtual void Update() {
		if(mode == Mode.Idle)
			return;
		
		if(mode == Mode.Recording) {
			UpdateRecord();
		} else {
			UpdatePlay();
		}
	}	

	void UpdateRecord() {
		// Add any faded channel events
		for (int i = 0; i < channels.Length; i++) {
			if(lastChannelValues[i] == null || 
				lastChannelValues[i].volume != channels[i].volume || 
				lastChannelValues[i].mute != channels[i].mute) {
				lastChannelValues[i] = currentFrame.AddFadeEvent(channels[i]);
			}
		}

		// Add any moved sources
		foreach (var pair in sources) {
			// Sources for which IsOverGameTime returns true get no move events.
			if(pair.Value.IsOverGameTime())
				continue;

			var tr = pair.Value.Host.transform;
			var lastEvt = lastMoveEvents[pair.Key];
			if(lastEvt == null ||
				lastEvt.position != tr.position ||
				lastEvt.rotation != tr.rotation) {
				lastMoveEvents[pair.Key] = currentFrame.AddMoveEvent(pair.Key, tr);
			}
		}

		// Add any moved listener
		if(lastListenerValues == null || 
			lastListenerValues.position != Listener.transform.position ||
			lastListenerValues.rotation != Listener.transform.rotation) {
			lastListenerValues = currentFrame.AddListenerEvent(Listener);
		}

		// Write events to disk
		Frame.Write(writer, currentFrame);
		totalFrames++;

		// Start a new frame
		currentFrame = new Frame();
		currentFrame.time = Time.time - startTime;
	}

	/// <summary>
	/// Applies every frame that is due. For example, at elapsed time 0.10 with frames at 0.05, 0.08
	/// and 0.12, the first two are played and the third is kept in currentFrame for a later Update.
	/// </summary>
	void UpdatePlay() {
		// Get the current time of the playback
		var currentTime = Time.time - startTime;
		while(true) {

			// Read new event if needed
			if(currentFrame == null) {
				// StopPlayback closes the reader and sets the mode to Idle, so the loop must exit
				// here.
				if(playbackFrame >= totalFrames) {
					StopPlayback();
					break;
				}
				currentFrame = Frame.Read(reader);
				playbackFrame++;
			}

			// Play event if time is reached
			if(currentFrame.time <= currentTime) {
				PlayFrame(currentFrame);
				currentFrame = null;
			} else {
				break;
			}
		}
	}

	/// <summary>
	/// Events are applied in a fixed order: play, move, stop, fade, listener; a source started in
	/// this frame can therefore be moved or stopped by events in the same frame.
	/// </summary>
	void PlayFrame(Frame frame) {
		// Start new sources
		if(frame.play != null) {
			foreach (var play in frame.play) {
				var sourceId = play.sourceId;
				var sound = play.sound;
				// Skipped play events leave no entry in sources, so later move and stop events for
				// that id are ignored.
				if(play.item.clip == null) {
					Debug.LogWarning("Play: Source id " + sourceId + " has no audio clip.");
					continue;
				}
				
				var source = Sound.GetSource(this, sound.template);
				source.SetPosition(sourcesContainer);
				sources[sourceId] = source;
				// When the pooled source finishes, it is returned to its template pool and its
				// recorded id is forgotten.
				source.FinishedPlaying += (object sender, FinishedPlayingEventArgs e) => {
					Sound.ReturnSource(sound.template, source);
					sources.Remove(sourceId);
				};
				
				// This changes the SoundDef that was read for this event.
				if(!sound.SingleItemLoop) { 
					// Sounds that don't loop a single item
					// are not played continuously.
					sound.continuous = false;
				}
				
				var playlist = new Playlist<SoundDef.SoundItem>.FirstOnly(new List<SoundDef.SoundItem>(1){ play.item });
				playlist.Advance();
				
				source.Play(sound, playlist, play.volume, play.pitch);
			}
		}

		// Move existing sources
		if(frame.move != null) {
			foreach (var move in frame.move) {
				// Ids with no live source, such as skipped or already finished ones, are ignored.
				if(!sources.ContainsKey(move.sourceId))
					continue;

				var tr = sources[move.sourceId].Host.transform;
				tr.position = move.position;
				tr.rotation = move.rotation;
			}
		}

		// Stop existing sources
		if(frame.stop != null) {
			foreach (var stop in frame.stop) {
				if(!sources.ContainsKey(stop.sourceId))
					continue;

				sources[stop.sourceId].Stop(stop.skipFade);
			}
		}

		// Fade channels
		if(frame.fade != null) {
			foreach (var fade in frame.fade) {
				if(MuteChannels != null && MuteChannels.Contains(fade.channelName))
					continue;
				
				// Channels are looked up by name on every event, and names that are not found are
				// ignored.
				var channel = SoundChannel.FindChannel(fade.channelName);
				if(channel != null) {
					channel.volume = fade.volume;
					channel.mute = fade.mute;
				}
			}
		}

		// Move listener
		if(frame.listener != null) {
			var tr = Listener.transform;
			tr.position = frame.listener.position;
			tr.rotation = frame.listener.rotation;
		}
	}

	#endregion // Recording

	#region Data

	/// <summary>
	/// Lists stay null until the first event of that kind is added, and each Add method returns the
	/// new event so callers can keep it for change comparison.
	/// </summary>
	[Serializable]
	public class Frame {
		public float time;
		public List<PlayEvent> play;
		public List<StopEvent> stop;
		public List<MoveEvent> move;
		public List<FadeEvent> fade;
		public ListenerEvent listener;

		public PlayEvent AddPlayEvent(int sourceId, SoundDef sound, SoundDef.SoundItem item, float volume, float pitch) {
			if(play == null)
				play = new List<PlayEvent>();

			var evt = new PlayEvent {
				sourceId = sourceId,
				sound = sound,
				item = item,
				volume = volume,
				pitch = pitch
			};

			play.Add(evt);
			return evt;
		}

		public StopEvent AddStopEvent(int sourceId, bool skipFade) {
			if(stop == null)
				stop = new List<StopEvent>();

			var evt = new StopEvent {
				sourceId = sourceId,
				skipFade = skipFade
			};

			stop.Add(evt);
			return evt;
		}

		public MoveEvent AddMoveEvent(int sourceId, Transform source) {
			if(move == null)
				move = new List<MoveEvent>();

			var evt = new MoveEvent {
				sourceId = sourceId,
				position = source.position,
				rotation = source.rotation
			};

			move.Add(evt);
			return evt;
		}

		public FadeEvent AddFadeEvent(SoundChannel channel) {
			if(fade == null)
				fade = new List<FadeEvent>();
		
			var evt = new FadeEvent {
				channelName = channel.name,
				volume = channel.volume,
				mute = channel.mute
			};

			fade.Add(evt);
			return evt;
		}

		/// <summary>
		/// A frame holds at most one listener event, and a second call replaces the first.
		/// </summary>
		public ListenerEvent AddListenerEvent(AudioListener lnr) {
			listener = new ListenerEvent {
				position = lnr.transform.position,
				rotation = lnr.transform.rotation
			};
			return listener;
		}

		/// <summary>
		/// Layout is "FR", time, then the play, stop, move and fade lists, then a presence flag and
		/// the optional listener; Read must consume fields in exactly this order.
		/// </summary>
		public static void Write(BinaryWriter stream, Frame obj) {
			stream.WriteCookie("FR");
			stream.Write(obj.time);
			stream.Write(obj.play, PlayEvent.Write);
			stream.Write(obj.stop, StopEvent.Write);
			stream.Write(obj.move, MoveEvent.Write);
			stream.Write(obj.fade, FadeEvent.Write);

			stream.Write(obj.listener != null);
			if(obj.listener != null)
				ListenerEvent.Write(stream, obj.listener);
		}

		public static Frame Read(BinaryReader stream) {
			stream.VerifyCookie("FR");
			var obj = new Frame();
			obj.time = stream.ReadSingle();
			// Reads the same fields in the same order that Write produced them.
			obj.play = stream.ReadList(reader => PlayEvent.Read(reader));
			obj.stop = stream.ReadList(StopEvent.Read);
			obj.move = stream.ReadList(MoveEvent.Read);
			obj.fade = stream.ReadList(FadeEvent.Read);
			var listener = stream.ReadBoolean();
			if(listener) {
				obj.listener = ListenerEvent.Read(stream);
			}
			return obj;
		}
	}

	/// <summary>
	/// Each play event carries a full serialized SoundDef and item, so playback does not depend on
	/// scene objects for sound definitions.
	/// </summary>
	[Serializable]
	public class PlayEvent {
		public int sourceId;
		public SoundDef sound;
		public SoundDef.SoundItem item;
		public float volume;
		public float pitch;

		public static void Write(BinaryWriter stream, PlayEvent obj) {
			stream.WriteCookie("PE");
			stream.Write(obj.sourceId);
			SoundDef.Write(stream, obj.sound);
			SoundDef.SoundItem.Write(stream, obj.item);
			stream.Write(obj.volume);
			stream.Write(obj.pitch);
		}

		public static PlayEvent Read(BinaryReader stream) {
			stream.VerifyCookie("PE");
			return new PlayEvent {
				sourceId = stream.ReadInt32(),
				sound = SoundDef.Read(stream),
				item = SoundDef.SoundItem.Read(stream),
				volume = stream.ReadSingle(),
				pitch = stream.ReadSingle()
			};
		}
	}

	/// <summary>
	/// A stop event carries the source id and whether the fade was skipped.
	/// </summary>
	[Serializable]
	public class StopEvent {
		public int sourceId;
		public bool skipFade;
		
		public static void Write(BinaryWriter stream, StopEvent obj) {
			stream.WriteCookie("SE");
			stream.Write(obj.sourceId);
			stream.Write(obj.skipFade);
		}
		
		public static StopEvent Read(BinaryReader stream) {
			stream.VerifyCookie("SE");
			return new StopEvent {
				sourceId = stream.ReadInt32(),
				skipFade = stream.ReadBoolean()
			};
		}
	}

	/// <summary>
	/// A move event stores a world position and rotation for one source id.
	/// </summary>
	[Serializable]
	public class MoveEvent {
		public int sourceId;
		public Vector3 position;
		public Quaternion rotation;

		public static void Write(BinaryWriter stream, MoveEvent obj) {
			stream.WriteCookie("ME");
			stream.Write(obj.sourceId);
			stream.Write(obj.position);
			stream.Write(obj.rotation);
		}

		public static MoveEvent Read(BinaryReader stream) {
			stream.VerifyCookie("ME");
			return new MoveEvent {
				sourceId = stream.ReadInt32(),
				position = stream.ReadVector3(),
				rotation = stream.ReadQuaternion()
			};
		}
	}

	/// <summary>
	/// Channels are identified by name, both when written and when looked up on playback.
	/// </summary>
	[Serializable]
	public class FadeEvent {
		public string channelName;
		public float volume;
		public bool mute;

		public static void Write(BinaryWriter stream, FadeEvent obj) {
			stream.WriteCookie("FE");
			stream.Write(obj.channelName);
			stream.Write(obj.volume);
			stream.Write(obj.mute);
		}

		public static FadeEvent Read(BinaryReader stream) {
			stream.VerifyCookie("FE");
			return new FadeEvent {
				channelName = stream.ReadString(),
				volume = stream.ReadSingle(),
				mute = stream.ReadBoolean()
			};
		}
	}

	/// <summary>
	/// A listener event stores the listener's world position and rotation.
	/// </summary>
	[Serializable]
	public class ListenerEvent {
		public Vector3 position;
		public Quaternion rotation;

		public static void Write(BinaryWriter stream, ListenerEvent obj) {
			stream.WriteCookie("LE");
			stream.Write(obj.position);
			stream.Write(obj.rotation);
		}

		public static ListenerEvent Read(BinaryReader stream) {
			stream.VerifyCookie("LE");
			return new ListenerEvent {
				position = stream.ReadVector3(),
				rotation = stream.ReadQuaternion()
			};
		}
	}

	/// <summary>
	/// Stores a type and a value string; on read, the type is resolved from its full name through
	/// ReflectionHelper.FindType.
	/// </summary>
	[Serializable]
	public class Reference {
		public Type type;
		public string value;

		public static void Write(BinaryWriter stream, Reference obj) {
			stream.WriteCookie("RE");
			stream.Write(obj.type.FullName);
			stream.Write(obj.value);
		}

		public static Reference Read(BinaryReader stream) {
			stream.VerifyCookie("RE");
			return new Reference {
				type = ReflectionHelper.FindType(stream.ReadString(), false),
				value = stream.ReadString()
			};
		}
	}

	/// <summary>
	/// Supplies surrogates for Vector3 and Quaternion, keyed by exact type; any other type gets a
	/// null surrogate and a null selector.
	/// </summary>
	class UnitySurrogateSelector : ISurrogateSelector {

		private Dictionary<Type, ISerializationSurrogate> surrogates;
		private ISurrogateSelector nextSelector;

		public UnitySurrogateSelector() {
			surrogates = new Dictionary<Type, ISerializationSurrogate>() {
				{ typeof(Vector3), new Vector3Surrogate() },
				{ typeof(Quaternion), new QuaternionSurrogate() }
			};
		}

		public void ChainSelector(ISurrogateSelector selector) {
			nextSelector = selector;
		}

		public ISurrogateSelector GetNextSelector() {
			return nextSelector;
		}

		public ISerializationSurrogate GetSurrogate(Type type, StreamingContext context, out ISurrogateSelector selector) {
			if(surrogates.ContainsKey(type)) {
				selector = this;
				return surrogates[type];
			}
			selector = null;
			return null;
		}
	}

	class Vector3Surrogate : ISerializationSurrogate {
		
		public void GetObjectData(object obj, SerializationInfo info, StreamingContext context) {
			var value = (Vector3)obj;
			info.AddValue("x", value.x);
			info.AddValue("y", value.y);
			info.AddValue("z", value.z);
		}

		/// <summary>
		/// Returns a new value rather than filling obj, because the struct is rebuilt from its
		/// named components.
		/// </summary>
		public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector) {
			return new Vector3(info.GetSingle("x"), info.GetSingle("y"), info.GetSingle("z"));
		}
	}

	class QuaternionSurrogate : ISerializationSurrogate {
		
		public void GetObjectData(object obj, SerializationInfo info, StreamingContext context) {
			var value = (Quaternion)obj;
			info.AddValue("x", value.x);
			info.AddValue("y", value.y);
			info.AddValue("z", value.z);
			info.AddValue("w", value.w);
		}

		/// <summary>
		/// Rebuilds the quaternion from the four components stored under x, y, z and w.
		/// </summary>
		public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector) {
			return new Quaternion(info.GetSingle("x"), info.GetSingle("y"), info.GetSingle("z"), info.GetSingle("w"));
		}
	}

	#endregion // Data
}
