/*
 * Fixed answers for a game with no network: this side is always the GM and master client, and is
 * never in a game, in error or between states. No member here raises any of the events.
 */
using System;

namespace Bugs
{
    public class MultiplayerInfo : IMultiplayerInfo
    {
        public event Action CreatedGame;
        public event Action JoinedOthersGame;
        public event Action JoinedOwnGame;
        public event Action LeavingGame;

        public event Action ConnectionFailed;
        public event Action<PhotonPlayer> PlayerConnected;

        public bool AmGM
        {
            get { return true; }
        }

        public bool IsError
        {
            get { return false; }
        }

        public bool IsInGame
        {
            get { return false; }
        }

        public bool IsMasterClient
        {
            get { return true; }
        }

        public bool IsTransitioning
        {
            get { return false; }
        }
    }
}
