using System;
using System.Diagnostics;
using System.Linq;
using Xamarin.Forms;

namespace Plugin.Connectivity.Abstractions
{
    /// <summary>
    ///     Extensions for IConnectivity interface (Plugin.Connectivity.Abstractions)
    /// </summary>
    public static class ConnectionExt
    {
        /// <summary>
        /// Check connectivity has WiFi connection. If debugging on Android also include mobile connection
        /// </summary>
        public static bool IsConnectedWithWiFi(this IConnectivity connectivity)
        {
            // Only the single type from GetConnectionType is tested, so WiFi plus cellular counts
            // as WiFi, and Wimax or Desktop pass only when listed first without WiFi.
            var isConnected = CheckConnection(connectivity, connType => connType == ConnectionType.WiFi || connType == ConnectionType.Wimax || connType == ConnectionType.Desktop);

            // Only on Android under a debugger does cellular also count as WiFi.
            if (!isConnected && Device.RuntimePlatform == "Android" && Debugger.IsAttached)
            {
                isConnected = IsConnectedWithMobile(connectivity);
            }

            return isConnected;
        }

        /// <summary>
        /// Check connectivity has mobile connection
        /// </summary>
        public static bool IsConnectedWithMobile(this IConnectivity connectivity)
        {
            return CheckConnection(connectivity, connType => connType == ConnectionType.Cellular);
        }

        /// <summary>
        /// Get primary connection type
        /// </summary>
        public static ConnectionType GetConnectionType(this IConnectivity connectivity)
        {
            // Offline always maps to Other, which neither the WiFi nor the mobile check accepts.
            if (!connectivity.IsConnected) return ConnectionType.Other;

            var connTypesList = connectivity.ConnectionTypes.ToList();
            if (!connTypesList.Contains(ConnectionType.WiFi))
            {
                // An empty list gives Other; otherwise the first listed type decides.
                return !connTypesList.Any() ? ConnectionType.Other : connTypesList.First();
            }

            return ConnectionType.WiFi;
        }

        /// <summary>
        /// Check connections with predicate.
        /// </summary>
        private static bool CheckConnection(IConnectivity connectivity, Predicate<ConnectionType> predicate)
        {
            var connType = GetConnectionType(connectivity);
            return predicate(connType);
        }
    }
}
