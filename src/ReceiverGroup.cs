/// <summary>
/// Byte-backed, implicit values: Others 0, All 1, MasterClient 2.
/// </summary>
public enum ReceiverGroup : byte 
{
    Others,

    
    All,
    
    MasterClient
}
