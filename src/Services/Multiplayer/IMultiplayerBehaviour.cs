/*
 * Room-based multiplayer layer over the Photon client: connect, create, join and leave rooms, and
 * read or write custom properties for rooms and players as Hashtables.
 */
using ExitGames.Client.Photon;
using System;
using System.Collections.Generic;

namespace TorvaTia
{
    public interface IMultiplayerBehaviour
    {

        /// <summary>
        /// Connect, CreateRoom, JoinRoom and LeaveRoom return nothing, so their outcomes are seen
        /// only through these events and the state properties below.
        /// </summary>
        event Action<PhotonPlayer> PlayerConnected;
        event Action PlayerDisconnected;
        event Action CreatedRoom;
        event Action JoinedRoom;
        event Action LeavingRoom;
        event Action JoinedLobby;
        event Action<DisconnectCause> ConnectionFail;
        event Action FailedToConnectToPhoton;
        event Action CreateRoomFailed;
        event Action JoinRoomFailed;

        /// <summary>
        /// The state snapshot covers the detailed peer state, the error flag with its description,
        /// room membership and name, and whether this client is master.
        /// </summary>
        PeerState ConnectionStateDetailed { get; }
        string ErrorDescription { get; }
        bool IsError { get; }
        bool IsInRoom { get; }
        bool IsMasterClient { get; }
        string RoomName { get; }

        void Connect();
        void CreateRoom(string name);
        void JoinRoom(string name);
        void LeaveRoom();
        /// <summary>
        /// The custom-properties reads return one Hashtable for each player in the current room, or
        /// a single Hashtable for the current room, for this player, or for a named room.
        /// </summary>
        List<Hashtable> GetCurrentRoomPlayersCustomProperties();
        Hashtable GetCustomPropertiesForCurrentRoom();
        Hashtable GetCustomPropertiesForPlayer();
        Hashtable GetCustomPropertiesForRoom(string roomName);
        bool RoomExists(string roomName);
        void SetCurrentRoomCustomProperties(Hashtable customProperties);
        void SetPlayerCustomProperties(Hashtable customProperties);
    }
}
