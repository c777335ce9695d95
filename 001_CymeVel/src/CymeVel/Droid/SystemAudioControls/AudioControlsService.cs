/*
 * Android service that mirrors the remote player's state into a MediaSession and a media-style
 * notification, and sends notification buttons and session volume requests back to the server.
 * OnCreate resolves the services and builds the session with a remote volume provider. The first
 * OnStartCommand takes a Wi-Fi lock, pushes the initial playback state, metadata and cover, builds
 * the notification template and subscribes to property, volume and connection events. From then on
 * PropertiesChanged refreshes progress, metadata, playback state and cover, and decides whether
 * the notification and session are shown. OnDestroy unsubscribes and releases the notification,
 * lock and session.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Media.Session;
using Android.Net.Wifi;
using Android.OS;
using Android.Runtime;
using Java.Lang;
using Serilog;
using Serilog.MMS;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CymeVel.Common.Services.REST;
using CymeVel.Common.Strings;
using CymeVel.MMS;
using CymeVel.MMS.Interfaces;
using CymeVel.MMS.Models;
using static Android.Media.AudioManager;

namespace CymeVel.Droid.SystemAudioControls
{
	[Service]
	[IntentFilter(new[] {
		"com.elnorex.cymevel.action.PLAY",
		"com.elnorex.cymevel.action.PAUSE",
		"com.elnorex.cymevel.action.STOP",
		"com.elnorex.cymevel.action.TOGGLEPLAYBACK",
		"com.elnorex.cymevel.action.NEXT",
		"com.elnorex.cymevel.action.PREVIOUS",
		"com.elnorex.cymevel.action.DELETE_NOTIFICATION"
	})]
	public partial class AudioControlsService : Service, IOnAudioFocusChangeListener
	{
		// Decides whether the running chronometer gets an "elapsed time" subtext label.
		private static readonly bool IsAndroid7OrNewer = (int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.N;
		// Guards notification visibility and the shared notification builder, which the event
		// handlers and the async cover update both reach.
		private readonly object _syncObject = new object();
		// Guards the reused metadata builder, which UpdateMetadata and UpdateCover (after its
		// await) both write.
		private readonly object _metadataSyncObject = new object();
		private ILogger _logger;
		private IRESTConnection _connection;
		private IVolumeService _volumeService;
		private IMMSConnection _mmsConnection;
		private WifiManager _wifiManager;
		private WifiManager.WifiLock _wifiLock;
		private MediaSession _mediaSession;
		private Notification.Builder _notificationBuilder;
		private MediaMetadata.Builder _metadataBuilder;
		private Notification.MediaStyle _notificationStyle;
		private NotificationManager _notificationManager;
		private RemoteVolumeProvider _volumeProvider;
		// Makes Start, and so the event subscriptions and Wi-Fi lock, happen once per service
		// instance; OnDestroy clears it.
		private bool _started;
		private bool _notificationVisible;
		// Last TrackTime value in seconds; UpdatePlaybackState multiplies it by 1000 for the
		// session position.
		private int _lastProgress;
		// Elapsed-realtime stamp of _lastProgress; zero means no known position, and the
		// notification then shows no time at all.
		private long _lastProgressUpdate;
		// Built once in PrepareNotification; GetAvailableActions picks from them on each update.
		private Notification.Action _notificationPlayAction, _notificationPauseAction, _notificationPrevAction, _notificationNextAction;

		// Reads back the state written by UpdatePlaybackState; false while no session or state
		// exists.
		private bool IsPlaying => _mediaSession?.Controller?.PlaybackState?.State == PlaybackStateCode.Playing;

		public override void OnCreate()
		{
			base.OnCreate();

			_wifiManager = (WifiManager)GetSystemService(WifiService);
			_logger = CommonServiceLocator.ServiceLocator.Current.GetInstance<ILogger>();
			_connection = CommonServiceLocator.ServiceLocator.Current.GetInstance<IRESTConnection>();
			_volumeService = CommonServiceLocator.ServiceLocator.Current.GetInstance<IVolumeService>();
			_notificationManager = NotificationManager.FromContext(ApplicationContext);
			_mmsConnection = CommonServiceLocator.ServiceLocator.Current.GetInstance<IMMSConnection>();

			// Must run after _volumeService is resolved, because StartVolumeListening reads its
			// MaxVolume.
			InitMediaSession();
		}


		// Every focus change, losses included, leaves playback untouched.
		public void OnAudioFocusChange(AudioFocus focusChange)
		{
			switch (focusChange)
			{
				case AudioFocus.Loss:
				case AudioFocus.LossTransient:
				case AudioFocus.LossTransientCanDuck:
				default:
					return;
			}
		}

		// Started-only service; binding is not supported.
		public override IBinder OnBind(Intent intent)
		{
			return null;
		}

		[return: GeneratedEnum]
		public override StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId)
		{
			// A null intent, as a sticky restart delivers, or one without an action force-cancels
			// the notification even if the visibility flag says it is hidden.
			if (string.IsNullOrEmpty(intent?.Action))
			{
				//Start command without an action (probably notification command without action)
				StopNotification(true);
			}

			// Later start commands skip this and only run HandleIntent.
			if (!_started)
			{
				_started = true;
				AquireWifiLock();
				Start();
			}

			HandleIntent(intent);
			// Sticky asks the system to recreate the service after it is killed.
			return StartCommandResult.Sticky;
		}

		public override void OnDestroy()
		{
			_started = false;
			// Unsubscribing stops the connection and volume service from calling into this
			// destroyed instance.
			_connection.PropertiesChanged -= PropertiesChanged;
			_volumeService.VolumeChanged -= VolumeChanged;
			_volumeService.MaxVolumeChanged -= MaxVolumeChanged;
			_mmsConnection.ConnectionLost -= ConnectionLost;
			StopNotification();
			ReleaseWifiLock();
			// The session ends with the service; a new service makes its own in OnCreate.
			_mediaSession?.Release();
			base.OnDestroy();
		}

		private void PropertiesChanged(object sender, IList<MMSPropertyChanged> e)
		{
			// Only names listed in RestConsts.MMSProperties count; each flag then tests membership
			// in one narrower group.
			var changedPropertyNames = e.Select(p => p.Property).Intersect(RestConsts.MMSProperties);
			bool metadataPropertyChanged = changedPropertyNames.Intersect(RestConsts.MetadataProperties).Any();
			bool playbackPropertyChanged = changedPropertyNames.Intersect(RestConsts.PlayingStateAndroidProperties).Any();
			bool coverPropertyChanged = changedPropertyNames.Intersect(RestConsts.CoverProperties).Any();
			try
			{
				// A batch may hold several TrackTime entries; the last one is the newest.
				var progressChanged = e.LastOrDefault(p => p.Property == "TrackTime");
				// Progress is stored before UpdatePlaybackState so that the new position goes into
				// the session state.
				if (progressChanged != null)
				{
					UpdateProgress(progressChanged.Value);
				}
				if (metadataPropertyChanged)
				{
					UpdateMetadata();
				}
				if (playbackPropertyChanged)
				{
					UpdatePlaybackState();
				}
				// Any progress, metadata or play-state change re-evaluates the notification, so
				// its elapsed time stays current.
				if (metadataPropertyChanged || playbackPropertyChanged || progressChanged != null)
				{
					ShowOrHideNotification();
				}
				// UpdateCover is not awaited; it re-evaluates the notification itself once the
				// bitmap has been downloaded.
				if (coverPropertyChanged)
				{
					UpdateCover();
				}
			}
			catch (System.Exception ex)
			{
				// Only the message is logged, and the exception does not reach whatever raised the
				// event.
				_logger.Warning("{0}", ex.Message);
			}
		}

		private void ShowOrHideNotification()
		{
			// Shown only with a valid now-playing GUID and, when an MRAD server is set, a current
			// zone; e.g. MRADServer set but no zone hides everything.
			bool isMrad = IsMrad();
			bool hasMradZones = HasMradZones();

			bool showNotification = HasNowPlaying()
				&& (!isMrad || (isMrad && hasMradZones));

			// The session's active flag follows the same decision, so lock-screen controls appear
			// and disappear with the notification.
			_mediaSession.Active = showNotification;

			if (showNotification)
			{
				_logger.Debug("Show Lock screen");
				ShowOrUpdateNotification();
			}
			else
			{
				_logger.Debug("Hide Lock screen");
				StopNotification();
			}
		}

		// Maps MetaData4 to title, MetaData3 to album and MetaData2 to artist; the builder is
		// reused, so album art stored by UpdateCover stays in place.
		private void UpdateMetadata()
		{
			lock (_metadataSyncObject)
			{
				_metadataBuilder.PutString(MediaMetadata.MetadataKeyTitle, _connection.GetProperty<string>("MetaData4"))
							.PutString(MediaMetadata.MetadataKeyAlbum, _connection.GetProperty<string>("MetaData3"))
							.PutString(MediaMetadata.MetadataKeyArtist, _connection.GetProperty<string>("MetaData2"));

				_mediaSession.SetMetadata(_metadataBuilder.Build());
			}
		}

		private async Task UpdateCover() //RestConsts.CoverProperties
		{
			string ipList = _connection.GetProperty<string>("IP4List");
			string instanceName = _connection.GetProperty<string>("InstanceName");
			string guid = _connection.GetProperty<string>("NowPlayingGuid");

			Bitmap bitmap = null;

			if (!string.IsNullOrEmpty(ipList) && !string.IsNullOrEmpty(instanceName) && !string.IsNullOrEmpty(guid))
			{
				System.Net.Http.HttpClient httpClient = new System.Net.Http.HttpClient();

				try
				{
					byte[] imageData = await httpClient.GetByteArrayAsync(new Uri($"http://{ipList}/getart?instance={instanceName}&guid={guid}"));
					// BitmapFactory returns null for data it cannot decode, which again leaves no
					// album art.
					bitmap = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length);
				}
				catch (System.Exception ex)
				{
					_logger.InContext().Error(ex, "Error while updating cover");
				}
			}

			try
			{
				lock (_metadataSyncObject)
				{
					_metadataBuilder.PutBitmap(MediaMetadata.MetadataKeyAlbumArt, bitmap);

					_mediaSession.SetMetadata(_metadataBuilder.Build());
				}

				// Re-evaluated here so the notification's large icon picks up the new art.
				ShowOrHideNotification();
			}
			catch (System.Exception ex)
			{
				_logger.InContext().Error(ex, "Error while setting metadata");
			}
		}

		// Example: "95" stores 95 s and the current elapsed realtime; an empty value zeroes the
		// stamp, and a non-numeric non-empty value changes nothing.
		private void UpdateProgress(string trackTimeValue)
		{
			if (string.IsNullOrEmpty(trackTimeValue))
			{
				_lastProgressUpdate = 0;
			}

			if (int.TryParse(trackTimeValue, out int progressValue))
			{
				_lastProgress = progressValue;
				_lastProgressUpdate = SystemClock.ElapsedRealtime();
			}
		}

		// Builds a fresh playback state from the server's availability flags and the last stored
		// progress.
		private void UpdatePlaybackState()
		{
			var builder = new PlaybackState.Builder();
			_connection.GetProperty<int>("TrackTime");
			bool playing = _connection.GetProperty<int>("PlayState") == RestConsts.PlayingState;
			bool prevLimit = _connection.GetProperty<bool>("SkipPrevAvailable");
			bool playPauseLimit = _connection.GetProperty<bool>("PlayPauseAvailable");
			bool nextLimit = _connection.GetProperty<bool>("SkipNextAvailable"); ;

			//Set Supported Actions
			long action = 0L;
			// Example: previous unavailable, play/pause and next available gives PlayPause, Play,
			// Pause and SkipToNext.
			if (prevLimit)
			{
				action |= PlaybackState.ActionSkipToPrevious;
			}

			if (playPauseLimit)
			{
				action |= PlaybackState.ActionPlayPause | PlaybackState.ActionPlay | PlaybackState.ActionPause;
			}

			if (nextLimit)
			{
				action |= PlaybackState.ActionSkipToNext;
			}

			builder.SetActions(action);

			//Set last know play state (last 'StreamPosition', in milliseconds)
			builder.SetState(playing ? PlaybackStateCode.Playing : PlaybackStateCode.Paused, _lastProgress * 1000, playing ? 1.0f : 0f, _lastProgressUpdate);

			// The state set above uses speed 1.0 while playing so the system advances the position
			// from the stored stamp, and 0 to freeze it while paused; 95 s becomes 95000 ms.
			_mediaSession.SetPlaybackState(builder.Build());
		}

		// Pushes the current snapshot first and subscribes afterwards; PrepareNotification has to
		// run before anything can be shown, since ShowOrUpdateNotification returns while the
		// builder is null.
		private void Start()
		{
			UpdatePlaybackState();
			UpdateMetadata();
			UpdateCover();

			PrepareNotification();

			_connection.PropertiesChanged += PropertiesChanged;
			_volumeService.VolumeChanged += VolumeChanged;
			_volumeService.MaxVolumeChanged += MaxVolumeChanged;
			_mmsConnection.ConnectionLost += ConnectionLost;
		}

		// Reuses an existing session; any exception is only logged, leaving the members set so
		// far.
		private void InitMediaSession()
		{
			try
			{
				if (_mediaSession == null)
				{
					_mediaSession = new MediaSession(ApplicationContext, "CymeVel_AudioControls");
				}

				_mediaSession.SetCallback(new MediaSessionCallback());
				_mediaSession.SetFlags(MediaSessionFlags.HandlesTransportControls | MediaSessionFlags.HandlesMediaButtons);
				// Playback is marked remote, so volume requests on the session go to the provider
				// and on to the server instead of a local stream.
				StartVolumeListening();
				_metadataBuilder = new MediaMetadata.Builder();
			}
			catch (System.Exception ex)
			{
				_logger.InContext().Error(ex, "Error media session initislization");
			}
		}

		private void StartVolumeListening()
		{
			// Created with current volume 0; VolumeChanged corrects it as soon as the server
			// reports a level.
			_volumeProvider = new RemoteVolumeProvider(VolumeControl.Absolute, _volumeService.MaxVolume, 0);
			_volumeProvider.AdjustVolume += AdjustVolume;
			_volumeProvider.SetVolume += SetVolume;

			_mediaSession.SetPlaybackToRemote(_volumeProvider);
		}

		// Raise and Lower become single volume steps; any other direction is ignored.
		private void AdjustVolume(object sender, [GeneratedEnum] Adjust direction)
		{
			switch (direction)
			{
				case Adjust.Lower:
					_volumeService.VolumeDown();
					return;
				case Adjust.Raise:
					_volumeService.VolumeUp();
					return;
				default:
					return;
			}
		}

		private void SetVolume(object sender, int volume)
		{
			// Zero is sent as Mute, not as SetVolume(0).
			if (volume == 0)
			{
				_volumeService.Mute();
			}
			else
			{
				_volumeService.SetVolume(volume);
			}
		}

		private void VolumeChanged(object sender, int volume)
		{
			// Negative levels are ignored; other values keep the provider's level in line with the
			// server.
			if (volume >= 0)
			{
				_volumeProvider.CurrentVolume = volume;
			}
		}

		private void MaxVolumeChanged(object sender, int volume)
		{
			// The provider's maximum is fixed when it is constructed, so a new maximum requires a
			// new provider attached to the session.
			StartVolumeListening();
		}

		private void HandleIntent(Intent intent)
		{
			if (intent == null || intent.Action == null)
			{
				return;
			}
			string action = intent.Action;

			// Action strings map to server commands; unknown actions are ignored.
			switch (action)
			{
				case Consts.ActionTogglePlayback:
					_connection.Send(MMSCommand.PlayPause);
					break;
				case Consts.ActionPlay:
					_connection.Send(MMSCommand.Play);
					break;
				case Consts.ActionPause:
					_connection.Send(MMSCommand.Pause);
					break;
				case Consts.ActionStop:
					_connection.Send(MMSCommand.Stop);
					break;
				case Consts.ActionPrevious:
					_connection.Send(MMSCommand.SkipPrevious);
					break;
				case Consts.ActionNext:
					_connection.Send(MMSCommand.SkipNext);
					break;
				//Close Session after delete Notification
				case Consts.ActionDeleteNotification:
					// Stopping the service runs OnDestroy, which ends the session and releases the
					// Wi-Fi lock.
					StopSelf();
					break;
			}
		}

		private void PrepareNotification()
		{
			if (_mediaSession == null)
			{
				return;
			}

			// Tapping the notification opens MainActivity.
			PendingIntent pendingIntent = PendingIntent.GetActivity(ApplicationContext, 0, new Intent(ApplicationContext, typeof(MainActivity)), PendingIntentFlags.UpdateCurrent);
			// To dissmiss notification after dissmissing create intent and assign to pending intent
			PendingIntent deleteIntent = PendingIntent.GetService(ApplicationContext, 0, new Intent(Consts.ActionDeleteNotification), PendingIntentFlags.UpdateCurrent);
			MediaMetadata mediaMetadata = _mediaSession.Controller.Metadata;

			// Compact-view indexes here are only initial; ShowOrUpdateNotification replaces them
			// for each update.
			_notificationStyle = new Notification.MediaStyle().SetMediaSession(_mediaSession.SessionToken).SetShowActionsInCompactView(new int[] { 0, 1, 2 });
			_notificationBuilder = new Notification.Builder(ApplicationContext)
					.SetStyle(_notificationStyle)
					.SetSmallIcon(Resource.Drawable.ic_stat_cymevel_whiteonly_notificationicon)
					.SetContentIntent(pendingIntent)
					.SetDeleteIntent(deleteIntent)
					.SetShowWhen(false)
					.SetVisibility(NotificationVisibility.Public);

			_notificationPlayAction = GenerateAction(Android.Resource.Drawable.IcMediaPlay, "Play", Consts.ActionPlay);
			_notificationPauseAction = GenerateAction(Android.Resource.Drawable.IcMediaPause, "Pause", Consts.ActionPause);
			_notificationPrevAction = GenerateAction(Android.Resource.Drawable.IcMediaPrevious, "Previous", Consts.ActionPrevious);
			_notificationNextAction = GenerateAction(Android.Resource.Drawable.IcMediaNext, "Next", Consts.ActionNext);

			// These three actions are only the template; each shown notification gets its actions
			// from GetAvailableActions.
			_notificationBuilder
				.AddAction(_notificationPrevAction)
				.AddAction(_notificationPlayAction)
				.AddAction(_notificationNextAction);
		}

		// Cancels notification id 1 only when flagged visible, unless forced for cases where the
		// flag may be stale.
		private void StopNotification(bool force = false)
		{
			lock (_syncObject)
			{
				if (_notificationVisible || force)
				{
					_notificationManager.Cancel(1);
					_notificationVisible = false;
				}
			}
		}

		private void ShowOrUpdateNotification()
		{
			if (_mediaSession == null || _notificationBuilder == null)
			{
				return;
			}

			lock (_syncObject)
			{
				MediaMetadata mediaMetadata = _mediaSession.Controller.Metadata;
				Bitmap mediaCoverArt = mediaMetadata.GetBitmap(MediaMetadata.MetadataKeyAlbumArt);

				var actions = GetAvailableActions();

				// Indexes 0..n-1 put every available action in the compact view; prev, pause and
				// next give {0,1,2}, pause alone gives {0}.
				int[] showInCompact = new int[actions.Count];
				for (var i = 0; i < actions.Count; i++)
				{
					showInCompact[i] = i;
				}

				_notificationStyle.SetShowActionsInCompactView(showInCompact);

				_notificationBuilder
					.SetContentTitle(mediaMetadata.GetString(MediaMetadata.MetadataKeyTitle))
					.SetContentText($"{mediaMetadata.GetString(MediaMetadata.MetadataKeyArtist)} - {mediaMetadata.GetString(MediaMetadata.MetadataKeyAlbum)}");

				try
				{
					_notificationBuilder.SetLargeIcon(mediaCoverArt);
				}
				catch (System.Exception ex)
				{
					_logger.InContext().Error(ex, "Error while setting large notification icon");
				}

				TimeSpan currentStreamPosition = TimeSpan.FromMilliseconds(_mediaSession.Controller.PlaybackState.Position);

				// No known progress shows no time; playing shows a chronometer counting up from
				// the position; paused shows fixed text.
				if (_lastProgressUpdate != 0)
				{
					if (IsPlaying)
					{
						_notificationBuilder
							.SetUsesChronometer(true)
							.SetShowWhen(true)
							.SetSubText(IsAndroid7OrNewer ? CymeVel.Common.Strings.Resources.ElapsedTime : null)
							.SetWhen(JavaSystem.CurrentTimeMillis() - (long)currentStreamPosition.TotalMilliseconds);
					}
					else
					{
						_notificationBuilder
							.SetUsesChronometer(false)
							.SetShowWhen(false)
							.SetSubText($"{CymeVel.Common.Strings.Resources.ElapsedTime} • {(int)currentStreamPosition.TotalMinutes:#00}:{currentStreamPosition.Seconds:00}");
					}
				}
				else
				{
					_notificationBuilder
						.SetUsesChronometer(false)
						.SetShowWhen(false)
						.SetSubText(null);
				}

				var notification = _notificationBuilder.Build();
				// Set after Build so the notification carries only the currently available actions
				// instead of the template's three.
				notification.Actions = actions;

				try
				{
					// Uses id 1, the same id StopNotification cancels.
					_notificationManager.Notify(1, notification);
					_notificationVisible = true;
				}
				catch (System.Exception ex)
				{
					_logger.InContext().Error(ex, "Error while showing or updating notification");
				}
			}
		}

		private void ConnectionLost(object sender, EventArgs e)
		{
			// Forced, so the notification goes away whatever the visibility flag says.
			StopNotification(true);
		}

		// Explicit intent back to this service; all actions share request code 1, and their
		// differing action strings keep the pending intents apart.
		private Notification.Action GenerateAction(int icon, string title, string intentAction)
		{
			var newIntent = new Intent(ApplicationContext, typeof(AudioControlsService));
			newIntent.SetAction(intentAction);

			const PendingIntentFlags pendingIntentflags = PendingIntentFlags.UpdateCurrent;

			var pendingIntent = PendingIntent.GetService(ApplicationContext, 1, newIntent, pendingIntentflags);

			var action = new Notification.Action.Builder(icon, title, pendingIntent).Build();

			return action;
		}

		/// <summary>
		/// Get latest control states all take into account previous and next limits which is changed by playing
		/// next or previous song.
		/// </summary>
		/// <returns>Notification.Action list</returns>
		private List<Notification.Action> GetAvailableActions()
		{
			List<Notification.Action> notificationActions = new List<Notification.Action>();

			bool prevLimit = _connection.GetProperty<bool>("SkipPrevAvailable");
			bool playPauseLimit = _connection.GetProperty<bool>("PlayPauseAvailable");
			bool nextLimit = _connection.GetProperty<bool>("SkipNextAvailable");

			// Add enabled action for notification from left to right
			if (prevLimit)
			{
				notificationActions.Add(_notificationPrevAction);
			}

			if (playPauseLimit)
			{
				// The middle slot shows Pause while playing and Play otherwise.
				notificationActions.Add(IsPlaying ? _notificationPauseAction : _notificationPlayAction);
			}

			if (nextLimit)
			{
				notificationActions.Add(_notificationNextAction);
			}

			return notificationActions;
		}

		// The lock is created once and acquired on the first start command.
		private void AquireWifiLock()
		{
			if (_wifiLock is null)
			{
				_wifiLock = _wifiManager.CreateWifiLock(WifiMode.Full, "CymeVel_WiFi_lock");
			}

			_wifiLock.Acquire();
		}

		private void ReleaseWifiLock()
		{
			// Cleared after release so the next acquire creates a new lock.
			if (_wifiLock is object)
			{
				_wifiLock.Release();
				_wifiLock = null;
			}
		}

		// A missing, unparseable or Guid.Empty NowPlayingGuid gives false.
		private bool HasNowPlaying()
		{
			var nowPlayingGuidProps = new[]
			{
				"NowPlayingGuid"
			};
			return nowPlayingGuidProps.All(prop => Guid.TryParse(_connection.GetProperty<string>(prop), out Guid guid) && guid != Guid.Empty);
		}

		private bool IsMrad() => !string.IsNullOrEmpty(_connection.GetProperty<string>("MRADServer"));

		private bool HasMradZones() => !string.IsNullOrEmpty(_connection.GetCurrentZone);
	}
}
