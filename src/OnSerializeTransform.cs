/// <summary>
/// Five choices of which transform parts to serialize, from position only to all.
/// </summary>
public enum OnSerializeTransform
{
    
    OnlyPosition,
    
    
    OnlyRotation,
    
    
    OnlyScale,

    
    PositionAndRotation,

    
    All,
}
