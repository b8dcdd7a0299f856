/*
 * A Unity component that wraps Photon's static PhotonNetwork API for connecting, creating, joining
 * and leaving rooms. Public methods clear the stored error and then issue a request. Photon
 * reports the outcome through the On… callback methods, which are re-raised as C# events. Room and
 * player custom properties are read from the current room, from the room list Photon reports, or
 * from players, and written to the current room or the local player.
 */
using ExitGames.Client.Photon;
using System;
using System.Collections.Generic;
using UnityEngine;
using TorvaTia;
using ZalraDor;

public class MultiplayerBehaviour : UnityEngine.MonoBehaviour, IMultiplayerBehaviour {
	#region Constants
	/// <summary>
	/// Applied in Start to both the general send rate and the serialize rate, so updates go out 4
	/// times per second.
	/// </summary>
	const int SendRate = 4;
	#endregion

	#region Events
	public event Action<PhotonPlayer> PlayerConnected;
	public event Action PlayerDisconnected;
	public event Action CreatedRoom;
	public event Action JoinedRoom;
	public event Action LeavingRoom;
	public event Action JoinedLobby;
	public event Action<DisconnectCause> ConnectionFail;
	public event Action FailedToConnectToPhoton;
	public event Action CreateRoomFailed;
	public event Action JoinRoomFailed;
	#endregion

	#region Private
	bool creatorOfRoom;
	string errorDescription;
	bool isError;
	#endregion

	#region Properties
	public PeerState ConnectionStateDetailed {
		get { return PhotonNetwork.connectionStateDetailed; }
	}
	public string ErrorDescription {
		get { return errorDescription; }
	}
	public bool IsError {
		get { return isError; }
	}
	public bool IsInRoom {
		// True only in the Joined state, so connecting, joining or leaving all count as not in a
		// room.
		get { return PhotonNetwork.connectionStateDetailed == PeerState.Joined; }
	}
	public bool IsMasterClient {
		get { return PhotonNetwork.isMasterClient; }
	}
	/// <summary>
	/// Outside a room this returns a fixed placeholder text rather than null.
	/// </summary>
	public string RoomName {
		get {
			Room room = PhotonNetwork.room;
			if (room != null) {
				return room.name;
			} else {
				return "Not in game";
			}
		}
	}
	#endregion

	#region Monobehaviour
	void Start() {
		ClearError();
		PhotonNetwork.sendRate = SendRate;
		PhotonNetwork.sendRateOnSerialize = SendRate;
	}

	void Update() {
		
	}
	#endregion

	#region Public
	/// <summary>
	/// The "0.4" argument is Photon's game version, and clients only see rooms created with the
	/// same version string.
	/// </summary>
	public void Connect() {
		ClearError();
		PhotonNetwork.ConnectUsingSettings("0.4");
	}

	/// <summary>
	/// creatorOfRoom is set before the request and cleared again on create failure or on leaving.
	/// </summary>
	public void CreateRoom(string name) {
		this.creatorOfRoom = true;
		ClearError();
		PhotonNetwork.CreateRoom(name);
	}

	public void JoinRoom(string name) {
		ClearError();
		PhotonNetwork.JoinRoom(name);
	}

	/// <summary>
	/// LeavingRoom is raised before PhotonNetwork.LeaveRoom, so handlers still see the room while
	/// it is being left.
	/// </summary>
	public void LeaveRoom() {
		ClearError();
		if (LeavingRoom != null) {
			LeavingRoom();
		}
		PhotonNetwork.LeaveRoom();
		this.creatorOfRoom = false;
	}

	/// <summary>
	/// A linear search for an exact name match over the room list; it returns the first match, or
	/// null and false.
	/// </summary>
	bool TryGetGameInfo(string name, out RoomInfo roomInfo) {
		RoomInfo[] gameList = PhotonNetwork.GetRoomList();
		foreach (RoomInfo game in gameList) {
			if (game.name == name) {
				roomInfo = game;
				return true;
			}
        }
        roomInfo = null;
        return false;
    }

    /// <summary>
    /// Returns null and false outside a room; GetCustomPropertiesForCurrentRoom returns an empty
    /// table in that case instead.
    /// </summary>
    public bool TryGetCurrentRoomCustomProperties(out Hashtable properties) {
        Room room = PhotonNetwork.room;
        if(room != null) {
            properties = room.customProperties;
            return true;
        } else {
            properties = null;
            return false;
        }
    }

    void ClearError() {
		this.errorDescription = string.Empty;
		this.isError = false;
	}
	#endregion

	#region Photon callbacks
	/// <summary>
	/// Photon invokes these callbacks by method name, so renaming them stops them being called.
	/// </summary>
	void OnCreatedRoom() {
		SafeDebug.Log("MultiplayerBehaviour.OnCreatedRoom()");

		if (this.CreatedRoom != null) {
			this.CreatedRoom();
		}
	}

	void OnDisconnectedFromPhoton() {
        SafeDebug.Log("MultiplayerBehaviour.OnDisconnectedFromPhoton()");
    }

    void OnJoinedLobby() {
        if (this.JoinedLobby != null) {
            this.JoinedLobby();
        }
    }
    
	/// <summary>
	/// Unlike OnConnectionFail, this sets IsError and ErrorDescription before raising
	/// FailedToConnectToPhoton.
	/// </summary>
	void OnFailedToConnectToPhoton() {
		SafeDebug.Log("MultplayerBehaviour.OnFailedToConnectToPhoton()");

		this.isError = true;
		this.errorDescription = "A connect call to the server failed before the connection was established.";

		if (this.FailedToConnectToPhoton != null) {
			this.FailedToConnectToPhoton();
		}
	}

	/// <summary>
	/// The event is raised first. The cause is then turned into text that is only logged, and
	/// IsError and ErrorDescription are left unchanged.
	/// </summary>
	void OnConnectionFail(DisconnectCause cause) {
		SafeDebug.Log("MultiplayerBehaviour.OnConnectionFail()");

		if (this.ConnectionFail != null) {
			this.ConnectionFail(cause);
		}

		string errorCause = string.Empty;
		switch (cause) {
			case DisconnectCause.ExceptionOnConnect:
				errorCause = "Connection could not be established.";
				break;
			case DisconnectCause.SecurityExceptionOnConnect:
				errorCause = "The security settings for client or server don’t allow a connection.";
				break;
			case DisconnectCause.TimeoutDisconnect:
				errorCause = "Timeout disconnect by client (which decided an ACK was missing for too long).";
				break;
			case DisconnectCause.InternalReceiveException:
				errorCause = "Exception in the receive-loop. Possible cause: Socket failure.";
				break;
			case DisconnectCause.DisconnectByServer:
				errorCause = "Timeout disconnect by server (which decided an ACK was missing for too long).";
				break;
			case DisconnectCause.DisconnectByServerLogic:
				errorCause = "Server actively disconnected this client. Possible cause: Server’s send buffer full (too much data for client).";
				break;
			case DisconnectCause.DisconnectByServerUserLimit:
				errorCause = "Server actively disconnected this client. Possible cause: The server’s user limit was hit and client was forced to disconnect (on connect).";
				break;
			case DisconnectCause.Exception:
				errorCause = "Some exception caused the connection to close.";
				break;
			case DisconnectCause.InvalidRegion:
				errorCause = "Authorization failed because the app’s subscription does not allow use on a particular region’s server.";
				break;
			case DisconnectCause.MaxCcuReached:
				errorCause = "Authorization failed because the concurrent users limit has been reached.";
				break;
			default:
				errorCause = "Reason unknown.";
				break;
		}

		SafeDebug.Log("Disconnected, the connection failed after it was established: " + errorCause);
	}

	/// <summary>
	/// This records a name-clash message and resets creatorOfRoom before notifying listeners, so
	/// handlers see the error already set.
	/// </summary>
	void OnPhotonCreateRoomFailed() {
		this.isError = true;
		this.errorDescription = "There is already a game with this name.";
		this.creatorOfRoom = false;

		if (this.CreateRoomFailed != null) {
			this.CreateRoomFailed();
		}
	}

	void OnPhotonPlayerConnected(PhotonPlayer newPlayer) {
		SafeDebug.Log("OnPhotonPlayerConnected()");

		if (this.PlayerConnected != null) {
			this.PlayerConnected(newPlayer);
		}
	}

	void OnPhotonPlayerDisconnected() {
		SafeDebug.Log("OnPhotonPlayerDisconnected() - another player has left the game.");

		if (this.PlayerDisconnected != null) {
			this.PlayerDisconnected();
		}
	}

	void OnJoinedRoom() {
		if (this.JoinedRoom != null) {
			this.JoinedRoom();
		}
	}

	void OnPhotonJoinRoomFailed() {
		if (this.JoinRoomFailed != null) {
			this.JoinRoomFailed();
		}
	}
	#endregion

	#region Our Code
	/// <summary>
	/// Returns one table per entry in PhotonNetwork.playerList, in that list's order.
	/// </summary>
	public List<Hashtable> GetCurrentRoomPlayersCustomProperties() {
        List<Hashtable> result = new List<Hashtable>();
		PhotonPlayer[] players = PhotonNetwork.playerList;
		
		foreach(PhotonPlayer player in players) {
			Hashtable properties = player.customProperties;
			result.Add(properties);
		}

		return result;
	}

	public Hashtable GetCustomPropertiesForCurrentRoom() {
		Hashtable result;
		Room room = PhotonNetwork.room;
		if (room == null) {
			result = new Hashtable();
		} else {
			result = room.customProperties;
		}
		return result;
	}

	public Hashtable GetCustomPropertiesForPlayer() {
		return PhotonNetwork.player.customProperties;
	}

	/// <summary>
	/// Returns null when no listed room has exactly that name, and stops at the first match.
	/// </summary>
	public Hashtable GetCustomPropertiesForRoom(string roomName) {
		Hashtable result = null;

		RoomInfo[] rooms = PhotonNetwork.GetRoomList();
		foreach (RoomInfo room in rooms) {
			if(room.name == roomName) {
				result = room.customProperties;
                SafeDebug.Log("Room \"" + roomName + "\" custom properties: " + result);
                break;
            }
        }

        SafeDebug.Log("Finished retrieving custom properties for " + roomName);
		return result;
	}

	/// <summary>
	/// Every listed room name is logged while the search runs, up to the first match.
	/// </summary>
	public bool RoomExists(string roomName) {
        SafeDebug.Log("RoomExists(" + roomName + ")");

		RoomInfo[] rooms = PhotonNetwork.GetRoomList();
		
		foreach(RoomInfo room in rooms) {
            SafeDebug.Log("Existing room name: \"" + room.name + "\".");
			if(room.name == roomName) {
				return true;
			}
		}
        
		return false;
	}

	/// <summary>
	/// PhotonNetwork.room is used without a null check, so this must only be called while in a
	/// room. The GuestSpotsAvailable lookup only feeds the log line.
	/// </summary>
	public void SetCurrentRoomCustomProperties(Hashtable customProperties) {
		int spots = -1;
		object temp = null;
		if (customProperties.TryGetValue("GuestSpotsAvailable", out temp)) {
			spots = Convert.ToInt32(temp);
		}
        SafeDebug.Log("MultiplayerBehaviour.SetCurrentRoomCustomProperties() " + temp);
        SafeDebug.Log("customProperties: "+customProperties);
        PhotonNetwork.room.SetCustomProperties(customProperties);
	}

	/// <summary>
	/// Sets the local player's properties. The Subscriptions value is read for logging only.
	/// </summary>
	public void SetPlayerCustomProperties(Hashtable customProperties) {
		int spots = -1;
		object temp = null;
		if (customProperties.TryGetValue("Subscriptions", out temp)) {
			spots = Convert.ToInt32(temp);
		}
		SafeDebug.Log("MultiplayerBehaviour.SetPlayerCustomProperties() " + temp);
		PhotonNetwork.player.SetCustomProperties(customProperties);
	}
	#endregion
}
