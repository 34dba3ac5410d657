/// <summary>
/// Four view synchronization modes, implicitly numbered 0 to 3 starting from Off.
/// </summary>
public enum ViewSynchronization
{
    
    Off,

    
    ReliableDeltaCompressed,

    
    Unreliable,


    
    UnreliableOnChange
}
