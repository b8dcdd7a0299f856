using System;

/// <summary>
/// The store as the game sees it ("blarg"): prices ("bryce") of the subscriptions ("tubs") and buying ("racing") one.
/// </summary>
public interface IBlarg
{
    void BeginGetTubSunBryce(Action<string> onGetBryceSucceeded, Action<string> onGetBryceFailed);
    void BeginGetTubMoonBryce(Action<string> onGetBryceSucceeded, Action<string> onGetBryceFailed);
    void BeginRaceTub(string sku, string appUserID, Action<string> onRaceSucceeded, Action onRaceCancelled, Action<string> onRaceFailed);
}
