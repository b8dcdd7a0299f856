using System;
using ServerStandIn;

// The online services stand-in (stubs/Server) and its Photon relay, started in the test's process on free ports,
// with the environment variables that point the Player at them.
public sealed class Online : IDisposable
{
    public readonly Services Services;
    public readonly PhotonRelay Relay;

    public Online(string account = "Alice Example")
    {
        // Port 0 asks for a free port, so the Player's address and relay port come from the
        // started servers, not from these settings.
        Services = new Services(new ServerStandIn.Settings { ServicePort = 0, PhotonPort = 0, ApplicationKey = "test-key", Account = account });
        Services.Start();
        Relay = new PhotonRelay(0);
        Relay.Start();
        Environment.SetEnvironmentVariable("VTT_SERVICE_URL", Services.ServiceUrl);
        Environment.SetEnvironmentVariable("VTT_SIGNIN_URL", Services.ServiceUrl);
        // Must equal the ApplicationKey given to Services above.
        Environment.SetEnvironmentVariable("VTT_APPLICATION_KEY", "test-key");
        Environment.SetEnvironmentVariable("VTT_PHOTON_RELAY", "127.0.0.1:" + Relay.Port);
    }

    public void Dispose()
    {
        // Environment variables are process-wide: they are cleared so later Players in this
        // process are not pointed at stopped servers.
        foreach (string name in new[] { "VTT_SERVICE_URL", "VTT_SIGNIN_URL", "VTT_APPLICATION_KEY", "VTT_PHOTON_RELAY" })
            Environment.SetEnvironmentVariable(name, null);
        Relay.Stop();
        Services.Stop();
    }
}
