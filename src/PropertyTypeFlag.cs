/*
 * Bit flags over a byte, where GameAndActor is Game | Actor, value 3.
 */
using System;

[Flags]
public enum PropertyTypeFlag : byte
{
    None = 0,
    
    
    Game = 1,
    
    
    Actor = 2,
    
    
    GameAndActor = Game | Actor,
}
