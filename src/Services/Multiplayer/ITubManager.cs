/*
 * Holds a list of Tub objects with an active count and a status text, refreshes it for an app
 * user, and offers Sun and Moon variants. Each variant has a Bryce fetch and a race call shaped
 * like IBlargBehaviour's methods, but the race takes an app user ID instead of a sku and payload,
 * and success carries no string.
 */
using System;
using System.Collections.Generic;

namespace TorvaTia
{
    public interface ITubManager
    {
        int ActiveCount { get; }
        string Status { get; }
        List<Tub> Tubs { get; }
        void BeginGetTubSunBryce(Action<string> onGetBryceSucceeded, Action<string> onGetBryceFailed);
        void BeginRaceTubSun(string appUserID, Action onRaceSucceeded, Action onRaceCancelled, Action<string> onRaceFailed);
        void BeginGetTubMoonBryce(Action<string> onGetBryceSucceeded, Action<string> onGetBryceFailed);
        void BeginRaceTubMoon(string appUserID, Action onRaceSucceeded, Action onRaceCancelled, Action<string> onRaceFailed);
        void BeginRefreshTubs(string appUserID, Action onRefreshSucceeded, Action<string> onRefreshFailed);
        void Clear();
    }
}
