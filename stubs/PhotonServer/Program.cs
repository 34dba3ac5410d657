// Stand-in for Photon's cloud: a small relay server on loopback. It keeps each lobby's rooms
// (lobbies are apart by game version), each room's players (the first to enter is 1 and the master
// client) and its buffered messages, which players who join later get first. It forwards each event
// to the players it names and understands nothing of what they carry.
// Port: the first argument, else the port of PHOTON_SERVER ("host:port"), else 5055.
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public class CRelay {

	class CPeer {
		public BinaryWriter writer;
		public string sVersion = string.Empty, sLobby;
		public CRoom room;
		public int iId;
	}

	class CRoom {
		public string sName, sLobby;
		public int iMaxPlayers, iNextId = 1;
		public List<CPeer> aPeers = new List<CPeer>();
		public List<(ReceiverGroup, int, byte[])> aBuffered = new List<(ReceiverGroup, int, byte[])>();
	}

	static readonly object oLock = new object();
	static List<CPeer> aPeers = new List<CPeer>();
	static Dictionary<string, CRoom> dictRooms = new Dictionary<string, CRoom>();

	public static void Main(string[] asArgs) {
		string sAddress = System.Environment.GetEnvironmentVariable("PHOTON_SERVER") ?? "localhost:5055";
		int iPort = int.Parse(asArgs.Length > 0 ? asArgs[0] : sAddress.Substring(sAddress.LastIndexOf(':') + 1));
		TcpListener listener = new TcpListener(IPAddress.Loopback, iPort);
		listener.Start();
		System.Console.WriteLine("relay listening on port " + iPort);
		while (true) {
			TcpClient client = listener.AcceptTcpClient();
			client.NoDelay = true;
			new Thread(() => serve(client)) { IsBackground = true }.Start();
		}
	}

	static void serve(TcpClient client) {
		CPeer peer = new CPeer { writer = new BinaryWriter(client.GetStream()) };
		BinaryReader reader = new BinaryReader(client.GetStream());
		lock (oLock) aPeers.Add(peer);
		try {
			while (true) {
				byte[] aMessage = reader.ReadBytes(reader.ReadInt32());
				lock (oLock) handle(peer, new BinaryReader(new MemoryStream(aMessage)));
			}
		} catch (IOException) {
			// The player has gone.
		}
		lock (oLock) {
			aPeers.Remove(peer);
			leave(peer);
		}
		client.Close();
	}

	static void handle(CPeer peer, BinaryReader r) {
		switch ((PhotonOp)r.ReadByte()) {
		case PhotonOp.Hello:
			peer.sVersion = r.ReadString();
			send(peer, PhotonOp.Welcome, w => { });
			break;
		case PhotonOp.JoinLobby:
			peer.sLobby = peer.sVersion + "/" + r.ReadString();
			send(peer, PhotonOp.JoinedLobby, w => { });
			sendRoomList(peer);
			break;
		case PhotonOp.CreateRoom: {
			string sName = r.ReadString();
			int iMax = r.ReadByte();
			string sLobby = peer.sVersion + "/" + r.ReadString();
			if (peer.room != null || dictRooms.ContainsKey(sName)) {
				send(peer, PhotonOp.Failed, w => w.Write("cannot create room " + sName));
				break;
			}
			dictRooms[sName] = new CRoom { sName = sName, sLobby = sLobby, iMaxPlayers = iMax };
			enter(peer, dictRooms[sName]);
			break;
		}
		case PhotonOp.JoinRoom: {
			string sName = r.ReadString();
			if (peer.room != null || !dictRooms.TryGetValue(sName, out CRoom room) || (room.iMaxPlayers > 0 && room.aPeers.Count >= room.iMaxPlayers)) {
				send(peer, PhotonOp.Failed, w => w.Write("cannot join room " + sName));
				break;
			}
			enter(peer, room);
			break;
		}
		case PhotonOp.Event: {
			ReceiverGroup group = (ReceiverGroup)r.ReadByte();
			bool bBuffered = r.ReadBoolean();
			byte[] aData = r.ReadBytes((int)(r.BaseStream.Length - r.BaseStream.Position));
			if (peer.room == null) break;
			// Buffered messages stay with the room even after their sender leaves. In PUN, with
			// RoomOptions.cleanupCacheOnLeave at its default of true, the server drops a leaving
			// player's buffered events.
			if (bBuffered) peer.room.aBuffered.Add((group, peer.iId, aData));
			foreach (CPeer target in peer.room.aPeers) {
				bool bMaster = target == peer.room.aPeers[0];
				if ((group == ReceiverGroup.All || (group == ReceiverGroup.Others && target != peer) || (group == ReceiverGroup.MasterClient && bMaster))) {
					sendEvent(target, peer.iId, aData);
				}
			}
			break;
		}
		}
	}

	// A player entering gets its number, then the room's buffered messages in their order.
	static void enter(CPeer peer, CRoom room) {
		peer.room = room;
		peer.iId = room.iNextId++;
		room.aPeers.Add(peer);
		send(peer, PhotonOp.JoinedRoom, w => { w.Write(room.sName); w.Write(peer.iId); w.Write(room.aPeers.Count); });
		foreach ((ReceiverGroup group, int iSender, byte[] aData) in room.aBuffered) {
			if (group != ReceiverGroup.MasterClient) sendEvent(peer, iSender, aData);
		}
		roomChanged(room);
	}

	static void leave(CPeer peer) {
		CRoom room = peer.room;
		if (room == null) return;
		room.aPeers.Remove(peer);
		if (room.aPeers.Count == 0) dictRooms.Remove(room.sName);
		roomChanged(room);
	}

	static void roomChanged(CRoom room) {
		foreach (CPeer other in room.aPeers) send(other, PhotonOp.PlayerCount, w => w.Write(room.aPeers.Count));
		foreach (CPeer other in aPeers) {
			if (other.sLobby == room.sLobby) sendRoomList(other);
		}
	}

	static void sendRoomList(CPeer peer) {
		List<CRoom> aRooms = new List<CRoom>(dictRooms.Values).FindAll(room => room.sLobby == peer.sLobby);
		send(peer, PhotonOp.RoomList, w => {
			w.Write(aRooms.Count);
			foreach (CRoom room in aRooms) { w.Write(room.sName); w.Write(room.aPeers.Count); }
		});
	}

	static void sendEvent(CPeer peer, int iSender, byte[] aData) {
		send(peer, PhotonOp.Event, w => { w.Write(iSender); w.Write(aData); });
	}

	static void send(CPeer peer, PhotonOp op, System.Action<BinaryWriter> write) {
		MemoryStream ms = new MemoryStream();
		BinaryWriter w = new BinaryWriter(ms);
		w.Write((byte)op);
		write(w);
		try {
			peer.writer.Write((int)ms.Length);
			peer.writer.Write(ms.ToArray());
			peer.writer.Flush();
		} catch (IOException) {
			// The reader's loop of that peer notices it has gone.
		}
	}
}
