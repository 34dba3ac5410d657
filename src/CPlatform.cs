/*
 * Builds a platform out of blocks borrowed from CGame and attaches stairs toward neighbouring grid
 * cells. generate places the blocks 24 units above their slots, shuffles them into groups of three
 * and starts a countdown. Update then drops the groups one after another. On the final tick it
 * hands every group back to the game and shows the dig cube. The stair methods and destroy use the
 * stairs list, which is created in Start, so they depend on Start having run.
 */
using System.Collections.Generic;
using UnityEngine;

public class CPlatform : MonoBehaviour {
	
	public const int iSizeX = 9;
	public const int iSizeY = 11;
	
	/// <summary>
	/// Direction codes: they are the keys returned by getLinkedPlatforms and are passed to
	/// CStairs.generate to choose its rotation.
	/// </summary>
	public const int iBACK 	= 0;
	public const int iLEFT 	= 1;
	public const int iRIGHT = 2;
	public const int iFRONT = 3;
	
	private const int iINIT_APPEAR = 8;
	private const int iINIT_APPEAR_SPEED_Y = -3;
	private const int iINIT_NUMBER_APPEAR = 3;
	
	public CDigCube prefabDigCube;
	
	public CGame game;
	public int iId;
	public CGridPlatform gridPlatform;
	
	public CMcGuffin mcGuffin;
	
	public CStairs prefabStairs;
	public List<CStairs> stairs;
	
	/// <summary>
	/// Frame countdown for the drop-in: generate sets it to 8 plus the group count, and the blocks
	/// are returned on the tick where it equals 1.
	/// </summary>
	private int iInitAppear;
	private List<List<Transform>> aBlocks;
	private int iX;
	private int iY;
	private int iDirection;
	
	// Use this for initialization
	void Start() {
		stairs = new List<CStairs>();			
	}
	
	// Update is called once per frame
	void Update() {
		if(iInitAppear > 0) {
			if(iInitAppear> 1) {
				// Group i falls 3 units per frame while i < iInitAppear - 1 <= i + 8, so the last
				// group starts first and the first still falls 8 times before the last tick.
				for(int i = Mathf.Max(0, iInitAppear - 1 - iINIT_APPEAR); 
						i < Mathf.Min(aBlocks.Count, iInitAppear - 1 - Mathf.Max(0, iInitAppear - 1 - aBlocks.Count)); i++) {
					for(int j = 0; j < aBlocks[i].Count; j++) {
						aBlocks[i][j].gameObject.SetActive(true);	
						Vector3 v3Pos = aBlocks[i][j].transform.position;
						v3Pos.y += iINIT_APPEAR_SPEED_Y;
						aBlocks[i][j].transform.position = v3Pos;
					}
				}
			} else {
				// On the last tick the blocks go back to the game group by group, including any
				// empty final group.
				prefabDigCube.gameObject.SetActive(true);
				for(int i = 0; i < aBlocks.Count; i++) {
					game.giveBlocks(aBlocks[i]);
				}
			}
			iInitAppear--;
		}
	}

	public void OnTriggerEnter(Collider _coll)	{
		if(_coll.tag == "Player" && !gridPlatform.getRevealed()) {
			game.addPlatform();
			game.level.walkOnPlatform(iId);
		}
	}
	
	public void generate(int _iX, int _iY, bool _bStairs, int _iDirection) {
		transform.localScale = new Vector3(_iX, 1, _iY);
		transform.position = gridPlatform.v3Position;
		prefabDigCube.gameObject.SetActive(false);		
		// A freshly instantiated platform may have no game yet, and takeBlock below needs one.
		if(!game) game = FindObjectOfType<CGame>();
		List<Transform> aShuffledBlocks = new List<Transform>();
		int iCountBlocks = 0;
		Vector3 v3Pos;
		Transform block;
		for(int i = 0; i < _iX; i++) {
			for(int j = 0; j < _iY; j++) {
				block = game.takeBlock();
				if(block != null) {
					v3Pos = transform.position;		
					// Centres the grid on the platform: with _iX = 9, i = 0 gives offset -4 and i
					// = 8 gives +4.
					v3Pos.x += i - (_iX+1) / 2.0f + 1.0f;
					v3Pos.z += j - (_iY+1) / 2.0f + 1.0f;
					// Lifts each block by 8 × 3 = 24 units, the same distance Update drops it over
					// its 8 falling frames.
					v3Pos.y -= iINIT_APPEAR * iINIT_APPEAR_SPEED_Y;
					block.transform.position = v3Pos;
					// Inserting at a random index in 0..Count shuffles the order in which blocks
					// fall.
					aShuffledBlocks.Insert(Random.Range(0, aShuffledBlocks.Count + 1), block);
				} else {
					// Ends only the inner j loop; the outer loop goes on and calls takeBlock again
					// for the next i.
					break;
				}
			}
		}
		
		aBlocks = new List<List<Transform>>();
		// Initialization
		
		aBlocks.Add(new List<Transform>());
		for(int i = 0; i < aShuffledBlocks.Count; i++) {
			aBlocks[iCountBlocks].Add(aShuffledBlocks[i]);
			// A new list opens as soon as one fills, so a multiple of three leaves an empty last
			// group; for example, 6 blocks give groups of 3, 3 and 0.
			if(aBlocks[iCountBlocks].Count >= iINIT_NUMBER_APPEAR) {
				iCountBlocks++;
				aBlocks.Add(new List<Transform>());
			}
		}
		// Example: 7 blocks make groups of 3, 3 and 1, so this is 11. The last group starts
		// falling on the first frame, and group 0 makes its final move when the value is 2.
		iInitAppear = iINIT_APPEAR + aBlocks.Count;
	}
	
	public Dictionary<int, CGridPlatform> addGridStairs() {
		Dictionary<int, CGridPlatform> addedDir = gridPlatform.getLinkedPlatforms(-1);
		List<int> addedKeys = new List<int>(addedDir.Keys);
		float fStairPerc = prefabStairs.step.transform.localScale.z / 4.0f;
		for(int i = 0; i < addedKeys.Count; i++) {
			CStairs  newStairs = Instantiate(prefabStairs);
			newStairs.transform.parent = transform.parent;
			newStairs.generate(addedDir[addedKeys[i]].iStairSize, addedKeys[i], addedDir[addedKeys[i]].bFromDown);
			Vector3 v3Pos = transform.position;
			// The offset is 3.75 units on x or 4.75 units on z; any other key leaves the stairs at
			// the platform centre.
			switch(addedKeys[i]) {
			case iLEFT:
				v3Pos.x -= 3.75f;
				break;
			case iRIGHT:
				v3Pos.x += 3.75f;
				break;
			case iFRONT:
				v3Pos.z += 4.75f;
				break;
			case iBACK:
				v3Pos.z -= 4.75f;
				break;
			}
			newStairs.transform.position = v3Pos;
			stairs.Add(newStairs);
			Debug.Log("addGridStairs Platform: " + iId + " / " + addedKeys[i] + " / " + addedDir[addedKeys[i]].iPlatformId);
			// The level also generates a platform for each linked cell, after that cell's stairs
			// are placed.
			game.level.generateNewPlatform(addedDir[addedKeys[i]]);
		}	
		
		return addedDir;
	}
	
	/// <summary>
	/// Uses the same placement as addGridStairs, but for one direction and without asking the level
	/// for a new platform.
	/// </summary>
	public void addStairs(int _iStairSize, int _iDirection, bool _bFromDown) {
		Debug.Log("addStairs: " + _iDirection);
		CStairs  newStairs = Instantiate(prefabStairs);
		newStairs.transform.parent = transform.parent;
		newStairs.generate(_iStairSize, _iDirection, _bFromDown);
		Vector3 v3Pos = transform.position;
		switch(_iDirection) {
		case iLEFT:
			v3Pos.x -= 3.75f;
			break;
		case iRIGHT:
			v3Pos.x += 3.75f;
			break;
		case iFRONT:
			v3Pos.z += 4.75f;
			break;
		case iBACK:
			v3Pos.z -= 4.75f;
			break;
		}
		
		newStairs.transform.position = v3Pos;
		stairs.Add(newStairs);
	}
	
	public void unWalk() {
		if(gridPlatform != null) {
			gridPlatform.unReveal();
		}
	}
	
	public void destroy() {
		// The stairs are parented to the platform's parent rather than to the platform, so they
		// must be destroyed separately.
		for(int i = 0; i < stairs.Count; i++) {
			Destroy(stairs[i].gameObject);
		}
		Destroy(gameObject);
	}
}
