/// <summary>
/// Byte-backed authentication provider codes; None is 255, outside the 0–2 range.
/// </summary>
public enum CustomAuthenticationType : byte
{
    Custom = 0,
    
    Steam = 1,
    
    Facebook = 2,
    
    None = 255
}
