/*
 * Account view with back and log-out events, string-carrying create-game and join-game events, and
 * a leave-game event.
 */
using System;

namespace TorvaTia
{
    public interface IAccountView : IBackView
    {
        event GUIEventHandler LogOutEvent;
        event Action<string> CreateGameEvent;
        event Action<string> JoinGameEvent;
        event Action LeaveGameEvent;
    }
}
