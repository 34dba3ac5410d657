/// <summary>
/// Byte lobby codes: Default 0, SqlLobby 2, AsyncRandomLobby 3; no member takes 1.
/// </summary>
public enum LobbyType : byte
{
    Default = 0,
    
    SqlLobby = 2, 
    
    AsyncRandomLobby = 3, 
}
