// Stands in for the Unity scene's inspector values: the settings the scene would hold, read from the environment in this one place.
using System;

namespace PlayerStandIn
{
    public static class PlayerSettings
    {
        // VTT_SERVICE_URL: the Azure Mobile Service (the server stand-in), e.g. http://127.0.0.1:8080/
        public static string ServiceUrl { get { return Get("VTT_SERVICE_URL", "http://127.0.0.1:8080/"); } }
        // VTT_APPLICATION_KEY: the Azure Mobile Service's application key.
        public static string ApplicationKey { get { return Get("VTT_APPLICATION_KEY", string.Empty); } }
        // VTT_SIGNIN_URL: the Google sign-in (the server stand-in).
        public static string SignInUrl { get { return Get("VTT_SIGNIN_URL", "http://127.0.0.1:8080"); } }

        static string Get(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }
    }
}
