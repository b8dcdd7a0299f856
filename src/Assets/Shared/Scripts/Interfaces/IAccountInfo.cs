using System;

/// <summary>
/// What other parts (multiplayer) may read of the user's account.
/// </summary>
public interface IAccountInfo
{
    event Action LoggedIn;

    int ActiveTubsCount { get; }
    bool IsLoggedIn { get; }
    string TubStatus { get; }
}
