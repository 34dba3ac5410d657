/// <summary>
/// Four byte-backed join modes: Default is 0, then 1, 2 and 3 in order.
/// </summary>
public enum JoinMode : byte
{
    Default = 0,
    
    CreateIfNotExists,
    
    JoinOrRejoin,
    
    RejoinOnly
}
