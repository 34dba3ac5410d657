/*
 * Runs a session in offline or Photon mode. startGame destroys the previous level, HUD and player
 * and raises a flag, and the next Update builds new ones. In network mode the host alone spawns
 * the shared level, while each client spawns its own HUD and player. Score calls are routed to the
 * local or networked HUD, and a pool of inactive cubes is lent out and taken back.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityStandardAssets.Characters.FirstPerson;

public class CGame : MonoBehaviour {

	public CHudManager			hud;
	public GameObject 			hudGO;

	public CMenuManager			menu;
	public CHud			hudDisplay;

	public CLevel				level;
	public GameObject 			levelGO;

	private bool 				bTryStartLevel;
	public Camera				playerCamera;
	public Camera				endGameCamera;

	private List<Transform>		aBlocks;

	public FirstPersonController 	fpsPrefab;
	public CLevel					levelPrefab;
	public CHudManager				hudPrefab;

	public FirstPersonController 	player;
	public GameObject 				playerGO;
	public GameObject 				playerGO2;
	public CNetworkManager			networkManager;

	private PhotonView				photonView;
	public string				sDebugMsg;

	void Start () {
		sDebugMsg = string.Empty;
		bTryStartLevel = false;
		aBlocks = new List<Transform>();
		// Prefills a pool of 297 inactive cubes from the Resources "Cube" asset.
		for ( int i = 0; i < 297; i++ ) {
			Transform	cube = Instantiate ( Resources.Load<Transform>("Cube") );
			cube.gameObject.SetActive( false );
			aBlocks.Add( cube );
		}
		endGameCamera = GetComponentInChildren< Camera >();
	}

	void Update () {
		// Offline, this waits until the destroyed old level compares as null under Unity's
		// overloaded equality, so the rebuild lands on a later frame.
		if ( bTryStartLevel ) {
			if ( networkManager.getIsActive() || level == null ) {
				// Cleared first so that each startGame call builds only one set of objects.
				bTryStartLevel = false;
				if ( networkManager.getIsActive() ) {
					if (networkManager.getIsHost() ) {
						levelGO = PhotonNetwork.Instantiate( levelPrefab.name, Vector3.up*5f, Quaternion.identity, 0 );
						levelGO.GetComponent< CLevel >().game = this;
						levelGO.GetComponent< CLevel >().reset (true);
					}

					hudGO = PhotonNetwork.Instantiate ( hudPrefab.name, Vector3.up*5f, Quaternion.identity, 0 );
					hudGO.GetComponent< CHudManager>().game = this;
					hudGO.GetComponent< CHudManager>().hud = hudDisplay;
					hudGO.GetComponent< CHudManager>().startGame( Time.timeSinceLevelLoad );
					
					if (networkManager.getIsHost() ) {
						playerGO = PhotonNetwork.Instantiate ( fpsPrefab.name, Vector3.up*5f, Quaternion.identity, 0 );
						// Host and guest spawn points differ by one unit on x and z.
						playerGO.transform.position = new Vector3 (-.03f,11.432f,.04f);
						playerCamera = playerGO.GetComponent< CPlayer >().getCamera();
						playerGO.gameObject.SetActive( true );
					} else {
						playerGO2 = PhotonNetwork.Instantiate ( fpsPrefab.name, Vector3.up*5f, Quaternion.identity, 0 );
						playerGO2.transform.position = new Vector3 (-1.03f,11.432f,1.04f);
						playerCamera = playerGO2.GetComponent< CPlayer >().getCamera();
						playerGO2.gameObject.SetActive( true );
					}
				} else {
				
					hud = Instantiate( hudPrefab );
					hud.game = this;
					hud.hud = hudDisplay;
					hud.startGame( Time.timeSinceLevelLoad );
				
					level = Instantiate(levelPrefab);
					level.game = this;
					level.reset(true);
				
					player = Instantiate(fpsPrefab);
					player.transform.position = new Vector3(-0.03f, 11.432f, 0.04f);

					playerCamera = player.GetComponent< CPlayer >().getCamera();
					player.gameObject.SetActive(true);
				
				
					if ( level.endGameCamera != null ) {
						level.endGameCamera.gameObject.SetActive( false );
					}
				}
				// Whichever branch ran, the new player's camera becomes active and current.
				playerCamera.gameObject.SetActive(true);
				Camera.SetupCurrent(playerCamera);
			}
		}
	}

	/// <summary>
	/// Networked games update the spawned HUD object, and offline games update the local hud
	/// instance.
	/// </summary>
	public void addFall() {
		if ( networkManager.getIsActive() ) {
			hudGO.GetComponent< CHudManager>().addFall();
		} else {
			hud.addFall();
		}
	}

	public void addPlatform() {
		if ( networkManager.getIsActive() ) {
			hudGO.GetComponent< CHudManager>().addPlatform();
		} else {
			hud.addPlatform();
		}
	}

	/// <summary>
	/// The index returned by the HUD identifies the new McGuffin placed by the level. The overload
	/// below passes a null platform.
	/// </summary>
	public void addMcGuffin ( CGridPlatform _gridPlatform ) {
		int iIndex = 0;
		if ( networkManager.getIsActive() ) {
			iIndex = hudGO.GetComponent< CHudManager>().addMcGuffin();
		} else {
			iIndex = hud.addMcGuffin();
		}
		level.newMcGuffin( iIndex, _gridPlatform );
	}

	public void addMcGuffin () {
		int iIndex = 0;
		if ( networkManager.getIsActive() ) {
			iIndex = hudGO.GetComponent< CHudManager>().addMcGuffin();
		} else {
			iIndex = hud.addMcGuffin();
		}
		level.newMcGuffin( iIndex, null);
	}

	public void startGame() {
		Debug.Log ("startGame");
		if ( level ) {
			// Guests never destroy the objects here; only offline play or the host does.
			if ( networkManager.getIsActive() == false  || networkManager.getIsHost() ) { 
				level.reset ( false );
				Destroy ( level.gameObject );
				Destroy ( hud.gameObject );
				Destroy ( player.gameObject );
			}
		}
		if ( levelGO ) {
			if ( networkManager.getIsHost() == true) { 
				levelGO.GetComponent< CLevel >().reset ( false );
				Destroy ( levelGO);
				Destroy ( hudGO );
				Destroy ( playerGO );
			}
		}


		// The flag defers construction to Update. The cursor is locked and hidden for first-person
		// play.
		bTryStartLevel = true;
		Cursor.lockState = CursorLockMode.Locked;
		Cursor.visible=false;
		menu.startGame();
	}


	/// <summary>
	/// Swaps to the level's end camera, disables the player, and shows the end menu with an empty
	/// data dictionary.
	/// </summary>
	public void endGame() {
		level.setEndGameCamera();

		level.endGameCamera.gameObject.SetActive( true );
		player.gameObject.SetActive( false );
		player.enabled = false;  
		Camera.SetupCurrent( level.endGameCamera );
		playerCamera.gameObject.SetActive( false );
		Dictionary<string, int> playerData = new Dictionary<string,int>() ;
		menu.showEndGame( playerData );
	}

	public void gameQuit() {
		Application.Quit();
	}
	/// <summary>
	/// Takes cubes from the front of the pool and deactivates them. When the pool is empty, a fresh
	/// cube is instantiated instead.
	/// </summary>
	public Transform takeBlock() {
		Transform cube = null;
		if ( aBlocks.Count > 0 ) {
			cube = aBlocks[ 0 ];
			cube.gameObject.SetActive( false );
			aBlocks.RemoveAt( 0 );
		} else {
			cube = Instantiate( Resources.Load<Transform>("Cube") );
		}
		return cube;
	}
	/// <summary>
	/// Returned cubes are deactivated and appended, so the pool can grow beyond its initial 297.
	/// </summary>
	public void giveBlocks ( List<Transform> _aBlocks ) {
		for ( int i = 0; i < _aBlocks.Count; i++ ) {
			_aBlocks[i].gameObject.SetActive( false );
		}
		aBlocks.AddRange ( _aBlocks );
	}
	public bool isNetworkGame( PhotonView _photonView ) {
		// Besides answering, this stores the caller's view, which OnGUI checks.
		photonView = _photonView;
		return networkManager.getIsActive();
	}
	public void OnGUI() {
		if ( photonView ) {
		}
	}

	public int nextPlatformId() {
		// -1 is overwritten in both branches: the local level offline, the networked level object
		// online.
		int iNextIndex = -1;
		if ( networkManager.getIsActive() == false ) {
			iNextIndex = level.nextPlatformId ();			
		} else {
			iNextIndex = levelGO.GetComponent< CLevel >().nextPlatformId ();
		}
		return iNextIndex;
	}
}
