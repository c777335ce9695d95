/*
 * Hosts the app on Android. OnCreate sets up platform libraries, orientation and exception
 * handlers before calling LoadApp, and registers platform services into the Autofac container
 * through RegisterTypes. Location permission requests become an awaitable task:
 * RequestLocationPermissionsIfNeeded and OnRequestPermissionsResult share a TaskCompletionSource
 * and an in-progress flag under one lock. The DisconnectManager timer starts on pause and stops on
 * resume. Destroying the activity stops the audio service and the logger, then kills the process a
 * second later.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Autofac;
using CommonServiceLocator;
using FFImageLoading;
using CymeVel.Droid.Services;
using CymeVel.Common.Services;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Java.Lang;
using Serilog;
using CymeVel.Droid.SystemAudioControls;
using CymeVel.Droid.Utils;
using CymeVel.Services;
using System;
using Exception = System.Exception;
using Acr.UserDialogs;

namespace CymeVel.Droid
{
    using Android.OS;

    /// <summary>
    /// Because screen size and orientation changes are declared here, rotation does not recreate
    /// the activity; OnConfigurationChanged runs instead. SingleTop reuses the instance when it is
    /// relaunched while already on top.
    /// </summary>
    [Activity(Label = "CymeVel", Icon = "@drawable/icon", Theme = "@style/MyTheme",
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation,
        LaunchMode = LaunchMode.SingleTop)]
    public class MainActivity : PlatformApplication,
        ActivityCompat.IOnRequestPermissionsResultCallback, Thread.IUncaughtExceptionHandler
    {
        /// <summary>
        /// Matches the system's permission callback to this request; other request codes are
        /// ignored by OnRequestPermissionsResult.
        /// </summary>
        private const int LocationRequestCode = 1;
        private TaskCompletionSource<bool> _requestPermissionTaskCompletion;
        /// <summary>
        /// While true, further callers do not start a new system request and await the same pending
        /// task.
        /// </summary>
        private bool _requestPermissionInProgress;
        private readonly object _requestPermissionSyncObject = new object();

        private readonly string[] _neededLocationPermisions =
            new string[] {Android.Manifest.Permission.AccessFineLocation, Android.Manifest.Permission.AccessCoarseLocation};

        /// <summary>
        /// Set by each constructed activity, so it points to the most recently created one.
        /// </summary>
        public static MainActivity Instance { get; private set; }

        private DisconnectManager _disconnectManager;
        private Thread.IUncaughtExceptionHandler _defaultUncaughtExceptionHandler;

        public event EventHandler<Android.Content.Res.Configuration> DeviceConfigurationChanged;
        /// <summary>
        /// Handlers receive base.OnBackPressed and decide whether to run it; with no subscriber, a
        /// back press does nothing.
        /// </summary>
        public event EventHandler<System.Action> BackButtonPressed;

        public MainActivity()
        {
            Instance = this;
        }

        /// <summary>
        /// Resolves true when the user grants fine or coarse location, false otherwise.
        /// </summary>
        public async Task<bool> RequestLocationPermissionsIfNeeded()
        {
            lock (_requestPermissionSyncObject)
            {
                if (!_requestPermissionInProgress)
                {
                    _requestPermissionInProgress = true;
                    _requestPermissionTaskCompletion = new TaskCompletionSource<bool>();

                    var displayRationale = false;

                    foreach (var permission in _neededLocationPermisions)
                    {
                        displayRationale |= ActivityCompat.ShouldShowRequestPermissionRationale(this, permission);
                    }

                    ActivityCompat.RequestPermissions(this, _neededLocationPermisions, LocationRequestCode);
                }
            }

            // Awaited outside the lock so OnRequestPermissionsResult can take the lock and
            // complete the task.
            return await _requestPermissionTaskCompletion.Task;
        }

        public void UncaughtException(Thread thread, Java.Lang.Throwable ex)
        {
            Log.Logger.Fatal("Java unhandled exception occured: Thread id: {0} Message: {1}", thread.Id, ex.Message);
            // The handler this one replaced ends the app, as it would have without this one.
            _defaultUncaughtExceptionHandler?.UncaughtException(thread, ex);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions,
            [GeneratedEnum] Permission[] grantResults)
        {
            // Exceptions from the base handler are swallowed so the location task is still
            // completed below.
            try
            {
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
            catch
            {
            }

            if (requestCode == LocationRequestCode)
            {
                lock (_requestPermissionSyncObject)
                {
                    // An empty result, such as an interrupted request, completes the task with
                    // false.
                    if (permissions.Any())
                    {
                        var locationPermissionsAccepted = false;

                        // One granted entry is enough: for example, coarse granted and fine denied
                        // still gives true.
                        foreach (var permission in _neededLocationPermisions)
                        {
                            var index = System.Array.IndexOf(permissions, permission);

                            if (index != -1 && grantResults[index] == Permission.Granted)
                            {
                                locationPermissionsAccepted = true;
                                break;
                            }
                        }

                        // The flag is cleared before SetResult, so a continuation that runs at
                        // once can start a new request.
                        _requestPermissionInProgress = false;
                        _requestPermissionTaskCompletion.SetResult(locationPermissionsAccepted);
                    }
                    else
                    {
                        _requestPermissionInProgress = false;
                        _requestPermissionTaskCompletion.SetResult(false);
                    }
                }
            }
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            DeviceConfigurationChanged?.Invoke(this, newConfig);
        }

        public override void OnBackPressed()
        {
            BackButtonPressed?.Invoke(this, base.OnBackPressed);
        }

        /// <summary>
        /// Each service is a single shared instance. DisconnectManager is registered as itself so
        /// that OnCreate can resolve it by its concrete type.
        /// </summary>
        protected override void RegisterTypes(ContainerBuilder builder)
        {
            builder
                .RegisterType<BackButtonService>()
                .As<IBackButtonService>()
                .SingleInstance();

            builder
                .RegisterType<DroidModalPopupService>()
                .As<IDroidModalPopupService>()
                .SingleInstance();

            builder
                .RegisterType<DroidContextMenuService>()
                .As<IDroidContextMenuService>()
                .SingleInstance();

            builder
                .RegisterType<DroidSearchPopupService>()
                .As<IDroidSearchPopupService>()
                .SingleInstance();

            builder.RegisterType<DisconnectManager>().AsSelf().SingleInstance();
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);

            // Phones are locked to portrait; tablets keep free rotation.
            if (!IsTablet(this))
            {
                this.RequestedOrientation = ScreenOrientation.Portrait;
            }
            
            FFImageLoading.Forms.Platform.CachedImageRenderer.Init(true);

            // Turns off fade animations, reads downloads in 16 KB chunks and keeps disk-cached
            // images for 10 days.
            ImageService.Instance.Initialize(new FFImageLoading.Config.Configuration
            {
                FadeAnimationEnabled = false,
                FadeAnimationForCachedImages = false,
                HttpReadBufferSize = 16384,
                DiskCacheDuration = System.TimeSpan.FromDays(10)
            });

            UserDialogs.Init(this);

            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            AndroidEnvironment.UnhandledExceptionRaiser += OnAndroidUnhandledException;
            // The previous Java handler is saved before this activity replaces it, so
            // UncaughtException can log and then forward to it.
            _defaultUncaughtExceptionHandler = Java.Lang.Thread.DefaultUncaughtExceptionHandler;
            Java.Lang.Thread.DefaultUncaughtExceptionHandler = this;

            LoadApp();

            try
            {
                // A failure to start the audio service is logged and not rethrown, so creation
                // continues.
                StartService(new Intent(this, typeof(AudioControlsService)));
            }
            catch (System.Exception e)
            {
                Log.Logger.Error(e, "Android unhandled exception occured");
            }

            // Resolved after LoadApp; OnPause, OnResume and OnDestroy all depend on this field.
            _disconnectManager = CommonServiceLocator.ServiceLocator.Current.GetInstance<DisconnectManager>();
        }

        protected override void OnDestroy()
        {
            StopService(new Intent(this, typeof(AudioControlsService)));
            AndroidEnvironment.UnhandledExceptionRaiser -= OnAndroidUnhandledException;
            _disconnectManager.StopTimer();
            LogsService.StopLogger();

            // Base must be last! Otherwise it keeps reference to dependencies.
            base.OnDestroy();

            // The process is killed one second after teardown on a background continuation, so
            // nothing outlives the activity.
            Task.Delay(1000).ContinueWith(async r =>
            {
                Process.KillProcess(Process.MyPid());
            });
        }

        protected override void OnPause()
        {
            base.OnPause();
            _disconnectManager.StartTimer();
        }

        protected override void OnResume()
        {
            base.OnResume();
            _disconnectManager.StopTimer();
        }

        static void OnAndroidUnhandledException(object sender, RaiseThrowableEventArgs e)
        {
            // The handler unsubscribes itself, so only the first managed exception is logged and
            // marked handled; later ones bypass it.
            AndroidEnvironment.UnhandledExceptionRaiser -= OnAndroidUnhandledException;
            Log.Logger.Error(e.Exception, "Android unhandled exception occured");
            e.Handled = true;
        }

        static bool IsTablet(Context context)
        {
             // SizeMask isolates the screen-size bits; Large and XLarge count as tablets, while
             // Small and Normal do not.
             return (context.Resources.Configuration.ScreenLayout & ScreenLayout.SizeMask) >= ScreenLayout.SizeLarge;
        }
    }
}
