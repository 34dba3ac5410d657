// Stand-in for the Photon PUN client's behaviour and data types: Photon.MonoBehaviour,
// Photon.PunBehaviour, PhotonView, PunRPC, PhotonTargets, PhotonStream, PhotonMessageInfo, RoomInfo,
// Room, RoomOptions, TypedLobby. The connection itself is in PhotonNetwork.cs.
using System.Collections.Generic;
using UnityEngine;

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour {
		public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
	}

	// Callbacks reach behaviours by name; these are the ones the game overrides.
	public class PunBehaviour : MonoBehaviour {
		public virtual void OnConnectedToMaster() { }
		public virtual void OnJoinedLobby() { }
		public virtual void OnReceivedRoomListUpdate() { }
		public virtual void OnDisconnectedFromPhoton() { }
		public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
	}
}

[System.AttributeUsage(System.AttributeTargets.Method)]
public class PunRPC : System.Attribute { }

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered }

public struct PhotonMessageInfo { }

// Values written by the owner's OnPhotonSerializeView, read in the same order by the other copies.
public class PhotonStream {
	readonly List<object> aValues;
	int iRead;
	public PhotonStream(bool _bWrite, List<object> _aValues) { isWriting = _bWrite; aValues = _aValues; }
	public bool isWriting { get; private set; }
	public bool isReading { get { return !isWriting; } }
	public void SendNext(object obj) {
		if (!isWriting) throw new System.InvalidOperationException("SendNext on a stream that is being read");
		aValues.Add(obj);
	}
	public object ReceiveNext() {
		if (isWriting) throw new System.InvalidOperationException("ReceiveNext on a stream that is being written");
		return aValues[iRead++];
	}
}

public class PhotonView : UnityEngine.MonoBehaviour {
	public int viewID;
	// The owner's number in the room: the first player is 1 and is the master client.
	public int ownerId;
	public List<Component> ObservedComponents;
	// Outside a room every view is this program's own.
	public bool isMine { get { return PhotonNetwork.room == null || ownerId == PhotonNetwork.iLocalId; } }
	public void RPC(string methodName, PhotonTargets target, params object[] parameters) {
		PhotonNetwork.rpc(this, methodName, target, parameters);
	}
}

public class RoomInfo {
	public string name;
	public int playerCount;
}

public class Room : RoomInfo { }

public class RoomOptions {
	public byte maxPlayers;
}

public class TypedLobby {
	public string name;
	public LobbyType type;
	public TypedLobby(string _name, LobbyType _type) { name = _name; type = _type; }
}
