/*
 * Serializable record of a grid cell's stair size, origin, position and revealed flag.
 */
using UnityEngine;
[System.Serializable]
public struct SGridPlatform {
	public int iStairSize;
	public int iOrigin;
	public bool bFromDown;
	public Vector3 v3Position;
	public bool bRevealed;
}
