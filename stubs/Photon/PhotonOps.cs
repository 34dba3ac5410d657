// Stand-in for Photon's wire: the operation codes that the PUN client stand-in and the relay
// server (stubs/PhotonServer) exchange, each message an Int32 length and then its bytes.
public enum PhotonOp : byte
{
	// client to server
	Hello = 1, JoinLobby, CreateRoom, JoinRoom, Event,
	// server to client
	Welcome = 20, JoinedLobby, RoomList, JoinedRoom, Failed, PlayerCount
}
