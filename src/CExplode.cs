/*
 * Destroys its own GameObject once two seconds of level time have passed since Start.
 */
using UnityEngine;

public class CExplode : MonoBehaviour {
	private const float fDURATION = 2.0f;

	private float fTimeStart;

	void Start () {
		fTimeStart = Time.timeSinceLevelLoad;
	}
	
	void Update () {
		if ( (Time.timeSinceLevelLoad - fTimeStart ) >= fDURATION ) {
			Destroy( this.gameObject );
		}
	}
}
