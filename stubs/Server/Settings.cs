// Stand-in for the online services' configuration (the Azure portal's settings of the mobile service and the Google
// account on the phone): the one place where the server stand-in reads its settings. Loopback only.
using System;
using System.Collections.Generic;

namespace ServerStandIn
{
    public class Settings
    {
        // VTT_SERVICE_PORT: the mobile service / blob / sign-in port (0 = a free port). Default 8080.
        public int ServicePort = 8080;
        // VTT_PHOTON_PORT: the Photon relay's port (0 = a free port). Default 5055.
        public int PhotonPort = 5055;
        // VTT_APPLICATION_KEY: the key every mobile-service request must carry in X-ZUMO-APPLICATION ("" when unset).
        public string ApplicationKey = string.Empty;
        // VTT_ACCOUNT: the Google account signed in on the device (its display name); null = sign-in refused.
        public string Account;
        // VTT_ACCOUNT_LINK: that account's profile link; default https://plus.google.com/<id>.
        public string AccountLink;
        // Tables whose ids are integers (the client's MobileServiceTableItem rows); all others get string (GUID) ids.
        public HashSet<string> IntegerIdTables = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "usermaps", "userminiatures" };

        public static Settings FromEnvironment()
        {
            Settings settings = new Settings();
            settings.ServicePort = Port("VTT_SERVICE_PORT", settings.ServicePort);
            settings.PhotonPort = Port("VTT_PHOTON_PORT", settings.PhotonPort);
            settings.ApplicationKey = Environment.GetEnvironmentVariable("VTT_APPLICATION_KEY") ?? string.Empty;
            string account = Environment.GetEnvironmentVariable("VTT_ACCOUNT");
            settings.Account = string.IsNullOrWhiteSpace(account) ? null : account;
            string link = Environment.GetEnvironmentVariable("VTT_ACCOUNT_LINK");
            settings.AccountLink = string.IsNullOrWhiteSpace(link) ? null : link;
            return settings;
        }

        private static int Port(string name, int defaultPort)
        {
            string value = Environment.GetEnvironmentVariable(name);
            int port;
            if (string.IsNullOrWhiteSpace(value))
            {
                return defaultPort;
            }
            if (int.TryParse(value, out port) && port >= 0 && port <= 65535)
            {
                return port;
            }
            throw new ArgumentException(name + " is not a port number: " + value);
        }
    }
}
