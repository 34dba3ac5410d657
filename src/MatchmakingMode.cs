/// <summary>
/// Three byte-backed matchmaking modes, numbered 0, 1 and 2.
/// </summary>
public enum MatchmakingMode : byte
{
    
    FillRoom = 0,
    
    
    SerialMatching,
    
    
    RandomMatching
}
