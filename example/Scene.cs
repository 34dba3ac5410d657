/*
 * Builds the scene in code for the console. build resets the engine, makes the prefabs and
 * registers them with Resources. It then makes the live game, the menu with its five panels, the
 * HUD and the network manager, links their fields both ways and lists the menu buttons with their
 * actions. Each prefab is made before the one that holds it: stairs before platform, platform
 * before level, and level, HUD and player before the game. The returned CScene keeps the handles
 * that CConsole reads and presses.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Characters.FirstPerson;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// What the engine would load: the scene's objects and the prefabs, made of the game's own classes
/// and wired as their fields expect. Art is left out: boxes and colours only.
/// </summary>
public class CScene {

	public CGame game;
	public CMenuManager menu;
	public CHud hud;
	public CNetworkManager networkManager;
	public Camera gameCamera;
	// The menu's buttons: the panel each stands on, its label and what the scene wires it to.
	public List<(RectTransform, string, System.Action)> aButtons = new List<(RectTransform, string, System.Action)>();

	/// <summary>
	/// The child is made at its parent's origin with no local turn, so callers set only what
	/// differs.
	/// </summary>
	static GameObject child(GameObject goParent, string sName, params System.Type[] aTypes) {
		GameObject go = new GameObject(sName, aTypes);
		go.transform.parent = goParent.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		return go;
	}

	/// <summary>
	/// T must already be on the object, as with box&lt;CPlatform&gt; on an object made with
	/// CPlatform; box&lt;Transform&gt; just hands back the object, as for the McGuffin.
	/// </summary>
	static T box<T>(GameObject go, Vector3 v3Center, Vector3 v3Size, bool bTrigger = false) where T : Component {
		Collider coll = go.AddComponent<Collider>();
		coll.center = v3Center;
		coll.size = v3Size;
		coll.isTrigger = bTrigger;
		return go.GetComponent<T>();
	}

	public static CScene build() {
		Engine.reset();
		CScene scene = new CScene();

		// Prefabs, registered as Resources where the scripts load them by path or by name.
		Resources.add("Cube", new GameObject("Cube", typeof(Collider), typeof(Renderer)));
		// A trigger box one unit wide, centred on the prefab's origin.
		Resources.add("Prefabs/McGuffin", box<Transform>(new GameObject("McGuffin", typeof(CMcGuffin), typeof(Renderer)), Vector3.zero, Vector3.one, true).gameObject);
		Resources.add("Prefabs/teleportExplosion", new GameObject("teleportExplosion", typeof(CExplode)));

		CStairs stairs = new GameObject("Stairs", typeof(CStairs)).GetComponent<CStairs>();
		// Turned a quarter so that each direction's extra turn in CStairs.generate points the run
		// at its platform.
		stairs.transform.localRotation = Quaternion.Euler(0, 90, 0);
		stairs.step = child(stairs.gameObject, "Step", typeof(Collider), typeof(Renderer)).transform;
		stairs.step.localScale = new Vector3(1, 0.25f, 0.5f);
		Engine.makeAsset(stairs.gameObject);

		// A trigger box 1 wide, 2 high and 1 deep, centred 1.5 up, so it spans heights 0.5 to 2.5
		// above the platform's origin.
		CPlatform platform = box<CPlatform>(new GameObject("Platform", typeof(CPlatform)), new Vector3(0, 1.5f, 0), new Vector3(1, 2, 1), true);
		GameObject goDigCube = child(platform.gameObject, "DigCube", typeof(CDigCube), typeof(Collider), typeof(Renderer));
		goDigCube.tag = "Platform";
		// CConsole's screen marks a platform as building while this child is inactive.
		platform.prefabDigCube = goDigCube.GetComponent<CDigCube>();
		platform.prefabStairs = stairs;
		Engine.makeAsset(platform.gameObject);

		// Level, HudManager and Player carry a PhotonView. For any prefab made through
		// PhotonNetwork.Instantiate, spawn reads that view and sets its id and owner.
		CLevel level = new GameObject("Level", typeof(CLevel), typeof(PhotonView)).GetComponent<CLevel>();
		level.prefabPlatform = platform;
		level.endGameCamera = child(level.gameObject, "EndGameCamera", typeof(Camera)).GetComponent<Camera>();
		Resources.add("Level", level.gameObject);

		CHudManager hudManager = new GameObject("HudManager", typeof(CHudManager), typeof(PhotonView)).GetComponent<CHudManager>();
		// The serialize pass calls OnPhotonSerializeView only on the MonoBehaviours in
		// ObservedComponents: the HUD manager observes itself, and the player observes its
		// CFPSPhoton.
		hudManager.GetComponent<PhotonView>().ObservedComponents = new List<Component> { hudManager };
		Resources.add("HudManager", hudManager.gameObject);

		CPlayer player = box<CPlayer>(new GameObject("Player", typeof(FirstPersonController), typeof(CPlayer), typeof(CFPSPhoton), typeof(PhotonView)), Vector3.zero, new Vector3(1, 2, 1));
		player.tag = "Player";
		player.GetComponent<PhotonView>().ObservedComponents = new List<Component> { player.GetComponent<CFPSPhoton>() };
		// The camera sits 0.8 above the player's origin, inside the 2-high collider centred there.
		player.playerCamera = child(player.gameObject, "PlayerCamera", typeof(Camera), typeof(CameraMotionBlur), typeof(Twirl)).GetComponent<Camera>();
		player.playerCamera.transform.localPosition = new Vector3(0, 0.8f, 0);
		player.playerObject = child(player.gameObject, "Model", typeof(Renderer));
		Resources.add("Player", player.gameObject);

		// The scene.
		scene.game = new GameObject("Game", typeof(CGame)).GetComponent<CGame>();
		scene.gameCamera = child(scene.game.gameObject, "GameCamera", typeof(Camera)).GetComponent<Camera>();
		// Makes the game camera Camera.current, which screen prints.
		Camera.SetupCurrent(scene.gameCamera);
		scene.game.fpsPrefab = player.GetComponent<FirstPersonController>();
		scene.game.levelPrefab = level;
		scene.game.hudPrefab = hudManager;

		scene.menu = new GameObject("Menu", typeof(CMenuManager)).GetComponent<CMenuManager>();
		scene.menu.game = scene.game;
		scene.game.menu = scene.menu;
		// The names and array slots run together: 0 Start, 1 End, 2 HighScores, 3 Multiplayer, 4
		// Background. The button list below uses the same slots, and Background gets no buttons.
		RectTransform[] aPanels = new RectTransform[5];
		string[] asPanels = { "Start", "End", "HighScores", "Multiplayer", "Background" };
		for (int i = 0; i < aPanels.Length; i++) {
			aPanels[i] = (RectTransform)child(scene.menu.gameObject, asPanels[i], typeof(RectTransform)).transform;
		}
		scene.menu.pnlStartGame = aPanels[0];
		scene.menu.pnlEndGame = aPanels[1];
		scene.menu.pnHSGame = aPanels[2];
		scene.menu.pnlMutliGame = aPanels[3];
		scene.menu.pnlBackground = aPanels[4];

		scene.hud = new GameObject("Hud", typeof(CHud)).GetComponent<CHud>();
		scene.hud.txtTimer = child(scene.hud.gameObject, "Timer", typeof(Text)).GetComponent<Text>();
		scene.hud.txtMcGuffin = child(scene.hud.gameObject, "McGuffins", typeof(Text)).GetComponent<Text>();
		scene.hud.txtScore = child(scene.hud.gameObject, "Score", typeof(Text)).GetComponent<Text>();
		scene.game.hudDisplay = scene.hud;

		scene.networkManager = new GameObject("NetworkManager", typeof(CNetworkManager)).GetComponent<CNetworkManager>();
		// Placed under the Multiplayer panel, so screen prints it only while that panel is active.
		scene.networkManager.txtWaitingRooms = child(aPanels[3].gameObject, "WaitingRooms", typeof(Text)).GetComponent<Text>();
		scene.networkManager.txtWaitingRooms.text = "Waiting for rooms...";
		scene.networkManager.game = scene.game;
		scene.game.networkManager = scene.networkManager;

		CMenuManager menu = scene.menu;
		CGame game = scene.game;
		// Shared by End and Multiplayer: it closes the network first, then shows the main menu.
		System.Action leave = () => { scene.networkManager.endNetwork(); menu.showMain(); };
		// The actions are bound to this game and menu now. "quit", "back" and "leave" each stand
		// on two panels, and CConsole picks among them by which panel is active.
		scene.aButtons.Add((aPanels[0], "play", game.startGame));
		scene.aButtons.Add((aPanels[0], "multiplayer", menu.showMP));
		scene.aButtons.Add((aPanels[0], "quit", game.gameQuit));
		scene.aButtons.Add((aPanels[1], "play again", game.startGame));
		scene.aButtons.Add((aPanels[1], "high scores", menu.showHS));
		scene.aButtons.Add((aPanels[1], "main menu", menu.showMain));
		scene.aButtons.Add((aPanels[1], "leave", leave));
		scene.aButtons.Add((aPanels[1], "quit", game.gameQuit));
		scene.aButtons.Add((aPanels[2], "back", menu.hideHS));
		scene.aButtons.Add((aPanels[3], "back", menu.hideMP));
		scene.aButtons.Add((aPanels[3], "leave", leave));
		return scene;
	}
}
