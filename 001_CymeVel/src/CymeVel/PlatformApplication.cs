/*
 * Boots the Android app: it hooks process-wide unhandled-exception logging, runs
 * Infrastructure.Init, builds an Autofac container, starts Serilog and then hands the
 * container-resolved App to Xamarin.Forms. The container is filled by a fixed chain of
 * registration steps, from platform services through the MMS and REST services to views, view
 * models, a virtual hook for subclasses and finally App itself, and is then published through
 * CommonServiceLocator. The order in LoadApp matters: the logger is started only after the
 * container exists, because its device-info enrichment resolves a service through the locator.
 */
using System;
using System.Reflection;
using System.Text.RegularExpressions;
using CymeVel.Common.Services.GeoLocation;
using CymeVel.Common.Services.MMS;
using CymeVel.Common.Managers;
using Acr.UserDialogs;
using Autofac;
using Autofac.Core;
using Autofac.Extras.CommonServiceLocator;
using AutofacSerilogIntegration;
using CommonServiceLocator;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Serilog;
using CymeVel.Common;
using CymeVel.Common.Utils;
using CymeVel.Droid.Services;
using CymeVel.Droid.Services.GeoLocation;
using CymeVel.MMS;
using CymeVel.MMS.Interfaces;
using CymeVel.MMS.Utils;
using CymeVel.Services;
using WebClient = CymeVel.MMS.Utils.WebClient;
using CymeVel.Common.Services;
using CymeVel.Common.Services.REST;
using CymeVel.Common.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace CymeVel
{
    /// <summary>
    /// Abstract, though it declares no abstract members; subclasses drive start-up through LoadApp
    /// and can extend the container through RegisterTypes.
    /// </summary>
    public abstract class PlatformApplication : FormsApplicationActivity
    {
        private const string VMSufix = "ViewModel";
        private const string VSufix = "View";

        /// <summary>
        /// Assembly that holds App; views and view models are found by scanning only its types, so
        /// types defined in other assemblies are not picked up by the scans below.
        /// </summary>
        private static readonly Assembly AppAssembly = typeof(App).GetTypeInfo().Assembly;

        protected virtual void LoadApp()
        {
            // Attached first, so exceptions from any later step reach the handler; before
            // StartLogger has set Log.Logger, Serilog's default silent logger drops what the
            // handler writes.
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;

            Infrastructure.Init();

            InitializeIoC();

            // Must follow InitializeIoC: StartLogger's device-info enricher resolves
            // IDeviceInfoService through ServiceLocator.Current, which has no provider until
            // BuildContainer has run.
            LogsService.StartLogger();
            // App is registered as a single instance, so this resolve creates it with its
            // dependencies injected, and any later resolve returns the same object.
            LoadApplication(ServiceLocator.Current.GetInstance<App>());
        }

        protected virtual void InitializeIoC()
        {
            var builder = new ContainerBuilder();

            // Autofac lets a later registration for the same service replace an earlier default,
            // so the order matters: the RegisterTypes hook runs after all built-in services, views
            // and view models and can override any of them, while App is registered last.
            RegisterPlatformTypes(builder);
            RegisterPCLTypes(builder);
            RegisterMMSTypes(builder);
            RegisterMMSServices(builder);
            RegisterRESTServices(builder);
            RegisterViews(builder);
            RegisterViewModels(builder);
            RegisterTypes(builder);
            RegisterPCLApp(builder);

            // Makes Serilog's ILogger injectable into registered components; as a registration it
            // has to come before Build.
            builder.RegisterLogger();

            BuildContainer(builder);
        }

        /// <summary>
        /// Empty hook for subclasses; registrations added here take precedence over defaults
        /// registered earlier for the same service.
        /// </summary>
        protected virtual void RegisterTypes(ContainerBuilder builder)
        {
        }

        /// <summary>
        /// SingleInstance gives one shared object per container; the FTP client has no lifetime
        /// set, so each resolve builds a new one.
        /// </summary>
        private static void RegisterPlatformTypes(ContainerBuilder builder)
        {
            builder.RegisterType<AutoReconnectSocket>().As<IAutoReconnectSocket>().SingleInstance();

            builder.RegisterType<ScreenConfigurationService>().As<IScreenConfigurationService>().SingleInstance();
            builder.RegisterType<DeviceInfoService>().As<IDeviceInfoService>().SingleInstance();
            builder.RegisterType<DeviceSettingsService>().As<IDeviceSettingsService>().SingleInstance();
            builder.RegisterType<LocalizationService>().As<ILocalizationService>().SingleInstance();
            builder.RegisterType<LocationManager>().As<ILocationManager>().SingleInstance();
            builder.RegisterType<StatusBarService>().As<IStatusBarService>().SingleInstance();
            builder.RegisterType<KeyboardService>().As<IKeyboardService>().SingleInstance();
            builder.RegisterType<LogsService>().As<ILogsService>().SingleInstance();
            builder.RegisterType<FtpClient>().As<IFtpClient>();
        }

        private static void RegisterPCLTypes(ContainerBuilder builder)
        {
            // RegisterInstance hands out the already existing plugin object on every resolve
            // instead of constructing one; the connectivity and dialogs plugins below work the
            // same way.
            builder.RegisterInstance(CrossSettings.Current).As<ISettings>();
            builder.RegisterType<ServerHistoryService>().As<IServerHistoryService>().SingleInstance();
            // Registrations without SingleInstance, such as the navigation, hamburger-menu and
            // activity-sheet services, give each consumer its own new instance.
            builder.RegisterType<NavigationService>().As<INavigationService>();
            builder.RegisterType<InnerNavigationService>().As<IInnerNavigationService>();
            builder.RegisterType<InnerNavigationMenuProvider>().As<IInnerNavigationMenuProvider>().SingleInstance();
            builder.RegisterType<LocationService>().As<ILocationService>().SingleInstance();
            builder.RegisterType<HamburgerMenuService>().As<IHamburgerMenuService>();
            builder.RegisterType<ActivitySheetService>().As<IActivitySheetService>();
            builder.RegisterInstance(CrossConnectivity.Current).As<IConnectivity>();
            builder.RegisterType<AlertService>().As<IAlertService>().SingleInstance();
            builder.RegisterType<Timer>().As<ITimer>().SingleInstance();
            builder.RegisterType<LeftPanelRatioService>().As<ILeftPanelRatioService>().SingleInstance();
            builder.RegisterType<QueueManager>().As<IQueueManager>().SingleInstance();
            builder.RegisterType<UsersManager>().As<IUsersManager>().SingleInstance();
            builder.RegisterInstance(UserDialogs.Instance).As<IUserDialogs>();
            builder.RegisterType<ToastService>().As<IToastService>().SingleInstance();
            builder.RegisterType<BottomBarService>().As<IBottomBarService>().SingleInstance();
        }

        private static void RegisterMMSTypes(ContainerBuilder builder)
        {
            builder.RegisterType<WebClient>().As<IWebClient>();
            builder.RegisterType<DealerZoneService>().As<IDealerZoneService>();
            builder.RegisterType<MDnsService>().As<IMDnsService>();
            // The MMS connection, its manager and the REST connection are shared single instances,
            // while the web client, dealer-zone and mDNS services are new per resolve.
            builder.RegisterType<MMSConnection>().As<IMMSConnection>().SingleInstance();
            builder.RegisterType<MMSConnectionManager>().As<IMMSConnectionManager>().SingleInstance();
            builder.RegisterType<RESTConnection>().As<IRESTConnection>().SingleInstance();
        }

        private static void RegisterMMSServices(ContainerBuilder builder)
        {
            builder.RegisterType<PlaybackService>().As<IPlaybackService>().SingleInstance();
            builder.RegisterType<ZoneService>().As<IZoneService>().SingleInstance();
            // Two VolumeService types exist, in the MMS and REST namespaces that are both
            // imported, so the class and its interface are written in full to avoid ambiguity; the
            // REST one is registered below.
            builder.RegisterType<CymeVel.Common.Services.MMS.VolumeService>().As<CymeVel.Common.Services.MMS.IVolumeService>().SingleInstance();
            builder.RegisterType<MusicService>().As<IMusicService>().SingleInstance();
            builder.RegisterType<QueueService>().As<IQueueService>().SingleInstance();
            builder.RegisterType<StreamingServiceService>().As<IStreamingServiceService>().SingleInstance();
            builder.RegisterType<SceneService>().As<ISceneService>().SingleInstance();
            builder.RegisterType<ScheduleService>().As<IScheduleService>().SingleInstance();
            builder.RegisterType<HistoryService>().As<IHistoryService>().SingleInstance();
            builder.RegisterType<ActionItemService>().As<IActionItemService>().SingleInstance();
            builder.RegisterType<FavoritesService>().As<IFavoritesService>().SingleInstance();
            builder.RegisterType<UIService>().As<IUIService>().SingleInstance();
        }

        private static void RegisterRESTServices(ContainerBuilder builder)
        {
            builder.RegisterType<CymeVel.Common.Services.REST.VolumeService>().As<CymeVel.Common.Services.REST.IVolumeService>().SingleInstance();
        }

        private static void RegisterViews(ContainerBuilder builder)
        {
            // Matches type names ending in View, optionally followed by up to two suffixes each
            // naming the current platform or idiom. On Android with the Phone idiom, LoginView,
            // LoginView_Android, LoginView_Phone and LoginView_Android_Phone match, while
            // LoginView_iOS and LoginViewModel do not, since only those suffixes may follow View
            // before the end.
            var viewRegex = new Regex(string.Concat(VSufix, "(_(", Xamarin.Forms.Device.RuntimePlatform, "|", Xamarin.Forms.Device.Idiom, ")){0,2}", "$"));

            // Each matching type is registered as itself with Autofac's default lifetime, so every
            // resolve of a view creates a fresh page.
            builder
                .RegisterAssemblyTypes(AppAssembly)
                .Where(t => viewRegex.IsMatch(t.Name));
        }

        private static void RegisterViewModels(ContainerBuilder builder)
        {
            // Any type whose name ends in ViewModel is registered as itself and created new per
            // resolve.
            builder
                .RegisterAssemblyTypes(AppAssembly)
                .Where(t => t.Name.EndsWith(VMSufix));
        }

        private static void RegisterPCLApp(ContainerBuilder builder)
        {
            // Registered as itself because LoadApp resolves the concrete App type; SingleInstance
            // keeps one App for the whole container.
            builder.RegisterType<App>().AsSelf().SingleInstance();
        }

        private static void BuildContainer(ContainerBuilder builder)
        {
            var container = builder.Build();
            // The lambda captures the built container, so every ServiceLocator.Current lookup
            // resolves from this same container.
            ServiceLocator.SetLocatorProvider(() => new AutofacServiceLocator(container));
        }

        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed object and need not be an Exception, so other values are
            // logged through their ToString text instead.
            var exception = e.ExceptionObject as Exception;
            if (exception != null)
            {
                Log.Logger.Error(exception, "Unhandled exception occured");
            }
            else
            {
                Log.Logger.Error("Unhandled exception of unknown type occured: {0}", e.ExceptionObject.ToString());
            }

            if (e.IsTerminating)
            {
                // When the runtime is terminating, the handler detaches itself so later exceptions
                // in this domain no longer reach it, then writes the fatal entry.
                AppDomain.CurrentDomain.UnhandledException -= OnUnhandledException;
                Log.Logger.Fatal("Exception is critical - App is terminating.");
            }
            else
            {
                Log.Logger.Warning("Exception is not critical - App is still running.");
            }
        }
    }
}
