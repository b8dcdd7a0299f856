/*
 * Three asynchronous calls keyed by a sku: get pawned tubs, get a tub's Bryce, and race a tub with
 * a payload. Results and errors arrive as strings, and only racing has a cancel callback.
 */
using System;

namespace TorvaTia
{
    public interface IBlargBehaviour
    {
        void BeginGetPawnedTubs(Action<string> onSucceeded, Action<string> onFailed);
        void BeginGetTubBryce(string sku, Action<string> onGetBryceSucceeded, Action<string> onGetBryceFailed);
        void BeginRaceTub(string sku, string payload, Action<string> onRaceTubSucceeded, Action onRaceTubCancelled, Action<string> onRaceTubFailed);
    }
}
