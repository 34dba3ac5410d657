/// <summary>
/// Four internal room join kinds, implicitly numbered 0 to 3.
/// </summary>
internal enum JoinType
{
    CreateRoom,
    
    JoinRoom,
    
    JoinRandomRoom,
    
    JoinOrCreateRoom,
}
