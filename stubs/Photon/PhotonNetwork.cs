// Stand-in for the Photon PUN client (PhotonNetwork): it talks over TCP to the relay server in
// stubs/PhotonServer, which stands in for Photon's cloud. Everything that arrives is handled on the
// frame loop, in PhotonHandler's Update; callbacks go by name to the active behaviours.
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;

public class PhotonHandler : UnityEngine.MonoBehaviour {
	void Update() { PhotonNetwork.service(); }
}

public static class PhotonNetwork {
	public static PhotonLogLevel logLevel;
	public static bool autoJoinLobby = true;
	public static bool automaticallySyncScene;
	// Where the relay server listens, "host:port": PHOTON_SERVER, else this machine.
	public static string sServerAddress = System.Environment.GetEnvironmentVariable("PHOTON_SERVER") ?? "localhost:5055";
	public static int sendRate = 10;

	enum EventKind : byte { Instantiate = 1, Rpc, Serialize }

	static Socket socket;
	static List<byte> aInput = new List<byte>();
	static ConnectionState state = ConnectionState.Disconnected;
	static bool bDisconnectPending;
	static RoomInfo[] aRooms = new RoomInfo[0];
	static Dictionary<int, PhotonView> dictViews = new Dictionary<int, PhotonView>();
	static int iLastViewId;
	static float fNextSerialize;
	internal static int iLocalId;

	public static bool connected { get { return state == ConnectionState.Connected; } }
	public static ConnectionState connectionStateDetailed { get { return state; } }
	public static Room room { get; private set; }
	/// <summary>
	/// This is fixed to player number 1. In PUN the master client role passes to another player
	/// when the master leaves, and isMasterClient follows it.
	/// </summary>
	public static bool isMasterClient { get { return room != null && iLocalId == 1; } }

	public static bool ConnectUsingSettings(string sGameVersion) {
		if (state != ConnectionState.Disconnected) return false;
		if (!Object.FindObjectOfType<PhotonHandler>()) new GameObject("PhotonMono", typeof(PhotonHandler));
		string[] asAddress = sServerAddress.Split(':');
		state = ConnectionState.Connecting;
		try {
			socket = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
			socket.Connect(asAddress[0], int.Parse(asAddress[1]));
		} catch (SocketException ex) {
			Debug.Log("Photon: cannot connect to " + sServerAddress + ": " + ex.Message);
			lost();
			return false;
		}
		send(PhotonOp.Hello, w => w.Write(sGameVersion));
		return true;
	}

	public static void Disconnect() {
		if (socket == null) return;
		socket.Close();
		lost();
	}

	public static void JoinLobby(TypedLobby lobby) { send(PhotonOp.JoinLobby, w => w.Write(lobby.name)); }

	public static RoomInfo[] GetRoomList() { return (RoomInfo[])aRooms.Clone(); }

	// False when not ready, or when the lobby already lists a room of that name.
	public static bool CreateRoom(string sName, RoomOptions options, TypedLobby lobby) {
		if (!connected || room != null || System.Array.Exists(aRooms, r => r.name == sName)) return false;
		send(PhotonOp.CreateRoom, w => { w.Write(sName); w.Write(options.maxPlayers); w.Write(lobby.name); });
		return true;
	}

	public static bool JoinRoom(string sName) {
		if (!connected || room != null) return false;
		send(PhotonOp.JoinRoom, w => w.Write(sName));
		return true;
	}

	// Made here and, through the server's buffer, on every client in the room, owned by its maker.
	public static GameObject Instantiate(string sPrefab, Vector3 v3Pos, Quaternion qRot, byte group) {
		// The group argument is ignored here; in PUN it names the interest group that the
		// instantiation is sent in.
		if (room == null) throw new System.InvalidOperationException("PhotonNetwork.Instantiate outside a room");
		int iViewId = iLocalId * 1000 + ++iLastViewId;
		sendEvent(ReceiverGroup.Others, true, EventKind.Instantiate, w => {
			w.Write(sPrefab); writeValue(w, v3Pos); writeValue(w, qRot); w.Write(iViewId);
		});
		return spawn(sPrefab, v3Pos, qRot, iViewId, iLocalId);
	}

	static GameObject spawn(string sPrefab, Vector3 v3Pos, Quaternion qRot, int iViewId, int iOwner) {
		GameObject go = Object.Instantiate(Resources.Load<GameObject>(sPrefab), v3Pos, qRot);
		PhotonView view = go.GetComponent<PhotonView>();
		view.viewID = iViewId;
		view.ownerId = iOwner;
		dictViews[iViewId] = view;
		return go;
	}

	internal static void rpc(PhotonView view, string sMethod, PhotonTargets target, object[] aArgs) {
		if (room == null) throw new System.InvalidOperationException("RPC " + sMethod + " outside a room");
		bool bBuffered = target == PhotonTargets.AllBuffered || target == PhotonTargets.OthersBuffered;
		if (target == PhotonTargets.MasterClient) {
			if (isMasterClient) execute(view, sMethod, aArgs);
			else sendRpc(ReceiverGroup.MasterClient, false, view, sMethod, aArgs);
			return;
		}
		if (target == PhotonTargets.All || target == PhotonTargets.AllBuffered) execute(view, sMethod, aArgs);
		sendRpc(ReceiverGroup.Others, bBuffered, view, sMethod, aArgs);
	}

	static void sendRpc(ReceiverGroup group, bool bBuffered, PhotonView view, string sMethod, object[] aArgs) {
		sendEvent(group, bBuffered, EventKind.Rpc, w => {
			w.Write(view.viewID); w.Write(sMethod); w.Write(aArgs.Length);
			foreach (object o in aArgs) writeValue(w, o);
		});
	}

	// The [PunRPC] method of that name and those argument types on the view's object.
	static void execute(PhotonView view, string sMethod, object[] aArgs) {
		foreach (UnityEngine.MonoBehaviour mb in view.gameObject.GetComponents<UnityEngine.MonoBehaviour>()) {
			foreach (MethodInfo mi in mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
				ParameterInfo[] aParams = mi.GetParameters();
				if (mi.Name != sMethod || mi.GetCustomAttribute<PunRPC>() == null || aParams.Length != aArgs.Length) continue;
				if (!System.Array.TrueForAll(aParams, p => aArgs[p.Position] == null || p.ParameterType.IsInstanceOfType(aArgs[p.Position]))) continue;
				Engine.invoke(mb, mi, aArgs);
				return;
			}
		}
		Debug.Log("Photon: no RPC " + sMethod + " on " + view.name);
	}

	public static void service() {
		if (bDisconnectPending) {
			bDisconnectPending = false;
			Engine.sendToAll("OnDisconnectedFromPhoton");
		}
		if (socket == null) return;
		try {
			// Gives the network a moment, then takes all that has arrived.
			if (socket.Poll(1000, SelectMode.SelectRead) && socket.Available == 0) throw new SocketException();
			byte[] aBuffer = new byte[65536];
			while (socket.Available > 0) {
				int iCount = socket.Receive(aBuffer);
				for (int i = 0; i < iCount; i++) aInput.Add(aBuffer[i]);
			}
		} catch (SocketException) {
			Debug.Log("Photon: connection lost");
			socket.Close();
			lost();
			return;
		}
		while (aInput.Count >= 4) {
			int iLength = System.BitConverter.ToInt32(aInput.GetRange(0, 4).ToArray(), 0);
			if (aInput.Count < 4 + iLength) break;
			byte[] aMessage = aInput.GetRange(4, iLength).ToArray();
			aInput.RemoveRange(0, 4 + iLength);
			receive(new BinaryReader(new MemoryStream(aMessage)));
			if (socket == null) return;
		}
		if (room != null && Time.time >= fNextSerialize) {
			fNextSerialize = Time.time + 1f / sendRate;
			serializeViews();
		}
	}

	static void lost() {
		socket = null;
		room = null;
		aRooms = new RoomInfo[0];
		aInput.Clear();
		state = ConnectionState.Disconnected;
		bDisconnectPending = true;
	}

	static void receive(BinaryReader r) {
		switch ((PhotonOp)r.ReadByte()) {
		case PhotonOp.Welcome:
			state = ConnectionState.Connected;
			// OnConnectedToMaster goes out whatever autoJoinLobby holds, and this stub joins no
			// lobby until JoinLobby is called. In PUN, with autoJoinLobby true, the client joins
			// the default lobby by itself, and OnJoinedLobby comes instead of OnConnectedToMaster.
			Engine.sendToAll("OnConnectedToMaster");
			break;
		case PhotonOp.JoinedLobby:
			Engine.sendToAll("OnJoinedLobby");
			break;
		case PhotonOp.RoomList:
			aRooms = new RoomInfo[r.ReadInt32()];
			for (int i = 0; i < aRooms.Length; i++) aRooms[i] = new RoomInfo { name = r.ReadString(), playerCount = r.ReadInt32() };
			Engine.sendToAll("OnReceivedRoomListUpdate");
			break;
		case PhotonOp.JoinedRoom:
			room = new Room { name = r.ReadString() };
			iLocalId = r.ReadInt32();
			room.playerCount = r.ReadInt32();
			if (iLocalId == 1) Engine.sendToAll("OnCreatedRoom");
			Engine.sendToAll("OnJoinedRoom");
			break;
		case PhotonOp.PlayerCount:
			if (room != null) room.playerCount = r.ReadInt32();
			break;
		case PhotonOp.Failed:
			Debug.Log("Photon: " + r.ReadString());
			break;
		case PhotonOp.Event:
			receiveEvent(r.ReadInt32(), r);
			break;
		}
	}

	static void receiveEvent(int iSender, BinaryReader r) {
		EventKind kind = (EventKind)r.ReadByte();
		if (kind == EventKind.Instantiate) {
			string sPrefab = r.ReadString();
			Vector3 v3Pos = (Vector3)readValue(r);
			Quaternion qRot = (Quaternion)readValue(r);
			spawn(sPrefab, v3Pos, qRot, r.ReadInt32(), iSender);
			return;
		}
		if (!dictViews.TryGetValue(r.ReadInt32(), out PhotonView view) || !view) return;
		if (kind == EventKind.Rpc) {
			string sMethod = r.ReadString();
			object[] aArgs = new object[r.ReadInt32()];
			for (int i = 0; i < aArgs.Length; i++) aArgs[i] = readValue(r);
			execute(view, sMethod, aArgs);
		} else {
			List<object> aValues = new List<object>();
			for (int i = r.ReadInt32(); i > 0; i--) aValues.Add(readValue(r));
			observe(view, new PhotonStream(false, aValues));
		}
	}

	// About ten times a second the views this client owns write their observed components.
	static void serializeViews() {
		foreach (PhotonView view in new List<PhotonView>(dictViews.Values)) {
			if (!view || !view.isMine) continue;
			List<object> aValues = new List<object>();
			observe(view, new PhotonStream(true, aValues));
			if (aValues.Count == 0) continue;
			sendEvent(ReceiverGroup.Others, false, EventKind.Serialize, w => {
				w.Write(view.viewID); w.Write(aValues.Count);
				foreach (object o in aValues) writeValue(w, o);
			});
		}
	}

	static void observe(PhotonView view, PhotonStream stream) {
		foreach (Component c in view.ObservedComponents) {
			if (c is UnityEngine.MonoBehaviour mb) Engine.call(mb, "OnPhotonSerializeView", stream, new PhotonMessageInfo());
		}
	}

	static void sendEvent(ReceiverGroup group, bool bBuffered, EventKind kind, System.Action<BinaryWriter> write) {
		send(PhotonOp.Event, w => { w.Write((byte)group); w.Write(bBuffered); w.Write((byte)kind); write(w); });
	}

	static void send(PhotonOp op, System.Action<BinaryWriter> write) {
		if (socket == null) throw new System.InvalidOperationException("Photon: not connected");
		MemoryStream ms = new MemoryStream();
		BinaryWriter w = new BinaryWriter(ms);
		w.Write(0);
		w.Write((byte)op);
		write(w);
		w.Seek(0, SeekOrigin.Begin);
		w.Write((int)ms.Length - 4);
		socket.Send(ms.ToArray());
	}

	static void writeValue(BinaryWriter w, object o) {
		switch (o) {
		case int i: w.Write((byte)1); w.Write(i); break;
		case float f: w.Write((byte)2); w.Write(f); break;
		case string s: w.Write((byte)3); w.Write(s); break;
		case bool b: w.Write((byte)4); w.Write(b); break;
		case Vector3 v: w.Write((byte)5); w.Write(v.x); w.Write(v.y); w.Write(v.z); break;
		case Quaternion q: w.Write((byte)6); w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w); break;
		default: throw new System.ArgumentException("Photon cannot send " + o);
		}
	}

	static object readValue(BinaryReader r) {
		switch (r.ReadByte()) {
		case 1: return r.ReadInt32();
		case 2: return r.ReadSingle();
		case 3: return r.ReadString();
		case 4: return r.ReadBoolean();
		case 5: return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
		default: return new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
		}
	}
}
