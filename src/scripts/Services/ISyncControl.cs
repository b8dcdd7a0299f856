/*
 * Sync control on top of ISyncInfo: start a sync, update it, and read the status message, the
 * error description and the last successful sync time.
 */
using System;

namespace TorvaTia
{
    public interface ISyncControl : ISyncInfo
    {
        string ErrorDescription { get; }
        DateTime LastSuccessfulSync { get; }
        string StatusMessage { get; }
        void StartSync();
        void Update();
    }
}
