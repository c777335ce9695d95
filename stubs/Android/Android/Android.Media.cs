// Stand-in for the Android host (Mono.Android's Android.Media and Android.Media.Session): the members
// CymeVel uses; the session keeps what it is given, the host's volume keys reach its volume provider, and
// its controller's transport controls (a media button) reach its callback.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Runtime;

namespace Android.Media
{
	public enum Adjust
	{
		Lower = -1,
		Same = 0,
		Raise = 1
	}

	public enum VolumeControl
	{
		Fixed = 0,
		Relative = 1,
		Absolute = 2
	}

	public class AudioManager : Java.Lang.Object
	{
		public interface IOnAudioFocusChangeListener
		{
			void OnAudioFocusChange(AudioFocus focusChange);
		}
	}

	public enum AudioFocus
	{
		Gain = 1,
		Loss = -1,
		LossTransient = -2,
		LossTransientCanDuck = -3
	}

	public abstract class VolumeProvider : Java.Lang.Object
	{
		protected VolumeProvider(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public int CurrentVolume { get; set; }

		public virtual void OnAdjustVolume(Adjust direction)
		{
		}

		public virtual void OnSetVolumeTo(int volume)
		{
		}
	}

	public class MediaMetadata : Java.Lang.Object
	{
		public const string MetadataKeyTitle = "android.media.metadata.TITLE";
		public const string MetadataKeyArtist = "android.media.metadata.ARTIST";
		public const string MetadataKeyAlbum = "android.media.metadata.ALBUM";
		public const string MetadataKeyAlbumArt = "android.media.metadata.ALBUM_ART";

		private readonly Dictionary<string, object> _values;

		private MediaMetadata(Dictionary<string, object> values)
		{
			_values = values;
		}

		public string GetString(string key) => _values.TryGetValue(key, out var value) ? value as string : null;

		public Bitmap GetBitmap(string key) => _values.TryGetValue(key, out var value) ? value as Bitmap : null;

		public class Builder : Java.Lang.Object
		{
			private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

			public Builder PutString(string key, string value)
			{
				_values[key] = value;
				return this;
			}

			public Builder PutBitmap(string key, Bitmap value)
			{
				_values[key] = value;
				return this;
			}

			public MediaMetadata Build() => new MediaMetadata(new Dictionary<string, object>(_values));
		}
	}
}

namespace Android.Media.Session
{
	public enum PlaybackStateCode
	{
		None = 0,
		Stopped = 1,
		Paused = 2,
		Playing = 3
	}

	[Flags]
	public enum MediaSessionFlags
	{
		HandlesMediaButtons = 1,
		HandlesTransportControls = 2
	}

	public class PlaybackState : Java.Lang.Object
	{
		public const long ActionStop = 1;
		public const long ActionPause = 2;
		public const long ActionPlay = 4;
		public const long ActionSkipToPrevious = 16;
		public const long ActionSkipToNext = 32;
		public const long ActionPlayPause = 512;

		public PlaybackStateCode State { get; private set; }
		public long Position { get; private set; }
		public float PlaybackSpeed { get; private set; }
		public long LastPositionUpdateTime { get; private set; }
		public long Actions { get; private set; }

		public class Builder : Java.Lang.Object
		{
			private readonly PlaybackState _state = new PlaybackState();

			public Builder SetActions(long actions)
			{
				_state.Actions = actions;
				return this;
			}

			public Builder SetState(PlaybackStateCode state, long position, float playbackSpeed, long updateTime)
			{
				_state.State = state;
				_state.Position = position;
				_state.PlaybackSpeed = playbackSpeed;
				_state.LastPositionUpdateTime = updateTime;
				return this;
			}

			/// <summary>
			/// Build returns the builder's own PlaybackState every time, so later builder calls
			/// change a state already built and passed on, unlike Android, whose Build creates a
			/// new PlaybackState on each call.
			/// </summary>
			public PlaybackState Build() => _state;
		}
	}

	public class MediaController : Java.Lang.Object
	{
		private readonly MediaSession _session;

		internal MediaController(MediaSession session)
		{
			_session = session;
		}

		public PlaybackState PlaybackState => _session.PlaybackState;

		public MediaMetadata Metadata => _session.Metadata;

		public TransportControls GetTransportControls() => new TransportControls(_session);

		/// <summary>The system's transport controls and media buttons: each goes to the session's callback.</summary>
		public sealed class TransportControls : Java.Lang.Object
		{
			private readonly MediaSession _session;

			internal TransportControls(MediaSession session)
			{
				_session = session;
			}

			/// <summary>
			/// Each control here calls the session's callback at once on the caller's thread,
			/// whereas Android delivers transport controls to the callback through the session's
			/// handler. With no callback set, the call does nothing.
			/// </summary>
			public void Play() => _session.SessionCallback?.OnPlay();

			public void Pause() => _session.SessionCallback?.OnPause();

			public void Stop() => _session.SessionCallback?.OnStop();

			public void SkipToNext() => _session.SessionCallback?.OnSkipToNext();

			public void SkipToPrevious() => _session.SessionCallback?.OnSkipToPrevious();
		}
	}

	/// <summary>Keeps its metadata, playback state, active flag and volume provider.</summary>
	public class MediaSession : Java.Lang.Object
	{
		public MediaSession(Context context, string tag)
		{
			Tag = tag;
			Controller = new MediaController(this);
			SessionToken = new Token();
			Current = this;
		}

		/// <summary>The session the host's media keys and volume keys go to.</summary>
		public static MediaSession Current { get; private set; }

		public string Tag { get; }

		public bool Active { get; set; }

		public MediaController Controller { get; }

		public Token SessionToken { get; }

		public Callback SessionCallback { get; private set; }

		public MediaSessionFlags Flags { get; private set; }

		public VolumeProvider VolumeProvider { get; private set; }

		internal MediaMetadata Metadata { get; private set; }

		internal PlaybackState PlaybackState { get; private set; }

		public void SetCallback(Callback callback) => SessionCallback = callback;

		public void SetFlags(MediaSessionFlags flags) => Flags = flags;

		public void SetPlaybackToRemote(VolumeProvider volumeProvider) => VolumeProvider = volumeProvider;

		public void SetMetadata(MediaMetadata metadata) => Metadata = metadata;

		public void SetPlaybackState(PlaybackState state) => PlaybackState = state;

		/// <summary>Ends the session: it is no longer active, and media and volume keys no longer reach it.</summary>
		public void Release()
		{
			Active = false;
			if (Current == this)
				Current = null;
		}

		/// <summary>The host's input: a hardware volume key while the session plays remotely.</summary>
		public void PressVolumeKey(Adjust direction) => VolumeProvider?.OnAdjustVolume(direction);

		public abstract class Callback : Java.Lang.Object
		{
			public virtual void OnPlay()
			{
			}

			public virtual void OnPause()
			{
			}

			public virtual void OnStop()
			{
			}

			public virtual void OnSkipToNext()
			{
			}

			public virtual void OnSkipToPrevious()
			{
			}
		}

		public sealed class Token : Java.Lang.Object
		{
		}
	}
}

namespace Android.Net.Wifi
{
	public enum WifiMode
	{
		Full = 1,
		ScanOnly = 2
	}

	public class WifiManager : Java.Lang.Object
	{
		public List<WifiLock> Locks { get; } = new List<WifiLock>();

		public WifiLock CreateWifiLock(WifiMode lockType, string tag)
		{
			var wifiLock = new WifiLock(tag);
			Locks.Add(wifiLock);
			return wifiLock;
		}

		/// <summary>A reference-counted lock, as the platform's default.</summary>
		public class WifiLock : Java.Lang.Object
		{
			private int _count;

			internal WifiLock(string tag)
			{
				Tag = tag;
			}

			public string Tag { get; }

			public bool IsHeld => _count > 0;

			public void Acquire() => _count++;

			public void Release()
			{
				if (_count == 0)
					throw new InvalidOperationException("WifiLock under-locked " + Tag);
				_count--;
			}
		}
	}
}

namespace Android
{
	/// <summary>The platform's own resources.</summary>
	public static class Resource
	{
		public static class Drawable
		{
			public const int IcMediaNext = 17301538;
			public const int IcMediaPause = 17301539;
			public const int IcMediaPlay = 17301540;
			public const int IcMediaPrevious = 17301541;
		}
	}
}
