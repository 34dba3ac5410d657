/*
 * Five states, Idle 0 to Jumping 4, with the same values as CharacterState.
 */
using UnityEngine;

public enum PickupCharacterState {
    Idle = 0,
    Walking = 1,
    Trotting = 2,
    Running = 3,
    Jumping = 4,
}
