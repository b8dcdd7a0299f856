// Stand-in settings for the Photon PUN client stand-in (PUN's PhotonServerSettings asset): where the relay of the
// server stand-in listens. VTT_PHOTON_RELAY = host:port, default 127.0.0.1:5055. Read here only, at each connect.
using System;

internal static class PhotonStandInSettings
{
    public const string RelayVariable = "VTT_PHOTON_RELAY";
    public const string DefaultHost = "127.0.0.1";
    public const int DefaultPort = 5055;

    public static void ReadRelay(out string host, out int port)
    {
        host = DefaultHost;
        port = DefaultPort;
        string value = Environment.GetEnvironmentVariable(RelayVariable);
        if (string.IsNullOrEmpty(value))
        {
            return;
        }
        value = value.Trim();
        int colon = value.LastIndexOf(':');
        if (colon < 0)
        {
            host = value;
            return;
        }
        if (colon > 0)
        {
            host = value.Substring(0, colon);
        }
        int parsed;
        if (int.TryParse(value.Substring(colon + 1), out parsed) && parsed > 0 && parsed < 65536)
        {
            port = parsed;
        }
    }
}
