/*
 * Builds a flight of stairs by cloning a template step, turns it to face one of CPlatform's four
 * directions, and animates the steps dropping into place. generate moves the template to the first
 * step position and adds _iSize × 8 − 1 clones going up or down. The clones are lifted 8 units,
 * and Update lowers them 1 unit per frame as a countdown runs out.
 */
using System.Collections.Generic;
using UnityEngine;

public class CStairs : MonoBehaviour {
	
	private const int iINIT_APPEAR = 8;
	private const int iINIT_APPEAR_SPEED_Y = -1;
	private const int iSTEPS_PER_SIZE = 8;
	
	public Transform step;
	public List<Transform> aSteps;

	private Vector3 v3Size;
	private int iInitAppear;
	
	// Use this for initialization
	void Start() {
		
	}

	void Update() {
		if(iInitAppear > 0) {
			// Step i moves while iInitAppear - 8 <= i < iInitAppear, which is 8 frames in all; on
			// the first frame the range is empty.
			for(int i = Mathf.Max(0, iInitAppear - iINIT_APPEAR); 
					i < Mathf.Min(aSteps.Count, iInitAppear - Mathf.Max(0, iInitAppear - aSteps.Count)); i++) {
				Vector3 v3Pos = aSteps[i].transform.position;
				v3Pos.y += iINIT_APPEAR_SPEED_Y;
				aSteps[i].transform.position = v3Pos;
			}
			iInitAppear--;
		}
	}
	
	public void generate(int _iSize, int _iDirection, bool _bUp) {
		aSteps = new List<Transform>();
		Vector3 v3Pos = step.localPosition;
		v3Pos.z = step.localScale.z;
		v3Pos.y = step.localScale.y;
		step.localPosition = v3Pos;
		// Starts at 2 because the template itself now sits at position 1; size 1 therefore makes 7
		// clones.
		for(int i = 2; i <= _iSize*iSTEPS_PER_SIZE; i++) {
			Transform newStep = Instantiate(step);
			newStep.parent = transform;
			newStep.transform.Rotate(0, 90, 0);
			v3Pos = step.localPosition;
			v3Pos.z = i * newStep.localScale.z;
			if(_bUp) {
				v3Pos.y = i * newStep.localScale.y;
			} else {
				v3Pos.y = -i * newStep.localScale.y + 0.875f;
			}
			v3Pos.y -= iINIT_APPEAR * iINIT_APPEAR_SPEED_Y;
			
			newStep.localPosition = v3Pos;
			aSteps.Add(newStep);
		}
		iInitAppear = iINIT_APPEAR + aSteps.Count;
		switch(_iDirection) {
		case CPlatform.iFRONT:
			transform.Rotate(0, 270, 0);
			break;
		case CPlatform.iLEFT:
			transform.Rotate(0, 180, 0);
			break;
		case CPlatform.iRIGHT:
			transform.Rotate(0, 0, 0);
			break;
		case CPlatform.iBACK:
			transform.Rotate(0, 90, 0);
			break;
		}
		// Covers all _iSize × 8 step positions; for example, size 1 is 8 steps deep and 8 steps
		// high.
		v3Size = new Vector3(step.localScale.x, step.localScale.y*_iSize*iSTEPS_PER_SIZE, step.localScale.z*_iSize*iSTEPS_PER_SIZE);
	}
	
	public Vector3 getSize() {
		return v3Size;
	}
}
