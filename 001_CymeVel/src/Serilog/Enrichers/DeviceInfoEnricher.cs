/*
 * Adds the device and app details from IDeviceInfoService as fixed properties on every log event.
 * The service is resolved through ServiceLocator, so the container must be built before this runs,
 * and each value is read once, when the configuration is built, not per event.
 */
using CommonServiceLocator;
using CymeVel.Common.Services;

namespace Serilog.Enrichers
{
    public static class DeviceInfoEnricher
    {
        private const string DevicePrefix = "Device";

        public static LoggerConfiguration EnrichWithDeviceInfo(this LoggerConfiguration config)
        {
            var deviceInfo = ServiceLocator.Current.GetInstance<IDeviceInfoService>();
            return config.Enrich.WithProperty("DeviceId", deviceInfo.Id)
                         .Enrich.WithProperty("DeviceName", deviceInfo.Name)
                         .Enrich.WithProperty("DeviceCulture", deviceInfo.Culture.Name)
                         .Enrich.WithProperty("AppVersion", deviceInfo.AppVersion)
                         .Enrich.WithProperty("AppBuildVersion", deviceInfo.AppBuildVersion)
                         .Enrich.WithProperty("DeviceType", deviceInfo.DeviceType)
                         .Enrich.WithProperty("OSVersion", deviceInfo.OSVersion)
                         .Enrich.WithProperty("DeviceScreenScale", deviceInfo.ScreenScale);
        }
    }
}
