/// <summary>
/// Three server kinds with explicit values: master 0, game 1, name 2.
/// </summary>
public enum ServerConnection
{
    
    MasterServer = 0,

    
    GameServer = 1,

    
    
    
    
    NameServer = 2,
}
