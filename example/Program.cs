/*
 * Plays the game as a text console. The constructor builds the scene with CScene.build and runs
 * one frame. Main prints the screen, then echoes each input line after "> " and prints what run
 * returns for it. run treats the first word as a command and acts through the scene's buttons,
 * GUI.sPressed, the player's transforms or Input, stepping frames with Engine.frame. It ends by
 * calling screen, which reads the scene's state back as text.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start program: does the engine's part. It builds the scene, runs frames, takes the player's
/// input as typed commands (one a line, from the keyboard or piped in) and prints what the screen
/// shows after each.
/// </summary>
public class CConsole {

	public CScene scene;

	public static void Main(string[] asArgs) {
		// Floats joined into strings, such as the fov in screen, are formatted with the current
		// culture; the invariant culture keeps a point as the decimal separator on any locale.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		CConsole console = new CConsole();
		System.Console.Write(console.screen());
		string sLine;
		// Stops when input runs out, as at the end of a piped file, or once a command has set
		// bQuitting; the flag is tested first, so no line is read after a quit.
		while (!Application.bQuitting && (sLine = System.Console.ReadLine()) != null) {
			System.Console.WriteLine("> " + sLine);
			System.Console.Write(console.run(sLine));
		}
		if (Application.bQuitting) System.Console.WriteLine("quit");
		if (PhotonNetwork.connectionStateDetailed != ConnectionState.Disconnected) PhotonNetwork.Disconnect();
	}

	public CConsole() {
		scene = CScene.build();
		Engine.frame();
	}

	/// <summary>
	/// The player this program steers: its own networked player, else the solo one.
	/// </summary>
	public GameObject localPlayer() {
		CGame game = scene.game;
		// Tried as playerGO, then playerGO2, then player; a null result makes move and look answer
		// "no player".
		if (game.playerGO) return game.playerGO;
		if (game.playerGO2) return game.playerGO2;
		return game.player ? game.player.gameObject : null;
	}

	static float number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	/// <summary>
	/// Runs one command and returns what the screen shows after it.
	/// </summary>
	public string run(string sLine) {
		string[] asWords = sLine.Trim().Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
		// The rest keeps its inner spaces, so "button play again" gives "play again"; with only
		// one word it is empty.
		string sRest = asWords.Length > 1 ? sLine.Trim().Substring(asWords[0].Length).Trim() : string.Empty;
		GameObject goPlayer = localPlayer();
		string sNote = string.Empty;
		switch (asWords.Length > 0 ? asWords[0] : string.Empty) {
		case "frames":
			for (int i = int.Parse(asWords[1]); i > 0 && !Application.bQuitting; i--) Engine.frame();
			break;
		case "button":
			System.Action action = null;
			foreach ((RectTransform panel, string sLabel, System.Action a) in scene.aButtons) {
				// Labels such as "quit", "back" and "leave" stand on several panels. Only those on
				// a panel active in the hierarchy count, and of several such matches the last in
				// the list wins.
				if (sLabel == sRest && panel.gameObject.activeInHierarchy) action = a;
			}
			if (action == null) return "no button \"" + sRest + "\" on a showing panel\n";
			action();
			Engine.frame();
			break;
		case "gui":
			GUI.sPressed = sRest;
			Engine.frame();
			// A label still set after the frame counts as no such button drawn, and the note then
			// goes ahead of the screen.
			if (GUI.sPressed != null) sNote = "no gui button \"" + sRest + "\"\n";
			GUI.sPressed = null;
			break;
		case "move":
			if (!goPlayer) return "no player\n";
			// A walk takes a frame on the way, so what the player leaves it stops touching.
			Engine.frame();
			goPlayer.transform.position = new Vector3(number(asWords[1]), number(asWords[2]), number(asWords[3]));
			Engine.frame();
			break;
		case "look":
			if (!goPlayer) return "no player\n";
			// Both rotations are set, not added: "look 30 90" gives the camera a pitch of 30 and
			// the body a yaw of 90 whatever came before, and no frame runs.
			goPlayer.transform.localRotation = Quaternion.Euler(0, number(asWords[2]), 0);
			goPlayer.GetComponent<CPlayer>().getCamera().transform.localRotation = Quaternion.Euler(number(asWords[1]), 0, 0);
			break;
		case "click":
			// The button is down for one frame; the release gets no frame of its own, so the next
			// frame that any command runs sees it up.
			Input.setMouseButton(0, true);
			Engine.frame();
			Input.setMouseButton(0, false);
			break;
		default:
			return "commands: frames N | button NAME | gui LABEL | move X Y Z | look PITCH YAW | click\n";
		}
		return sNote + screen();
	}

	/// <summary>
	/// Only these exact values match, except yellow, which takes red 1 with green above 0.9 and
	/// blue below 0.1, as (1, 0.92, 0.016) does; every other colour prints as white.
	/// </summary>
	static string colorName(Color c) {
		if (c.r == 1 && c.g == 0 && c.b == 0) return "red";
		if (c.r == 0 && c.g == 1 && c.b == 0) return "green";
		if (c.r == 1 && c.g > 0.9f && c.b < 0.1f) return "yellow";
		if (c.r == 0.9f && c.g == 0.2f && c.b == 0.9f) return "purple";
		return "white";
	}

	/// <summary>
	/// What the screen shows: panels and their buttons, the HUD, what OnGUI drew, the camera, the
	/// players and the level.
	/// </summary>
	public string screen() {
		StringBuilder sb = new StringBuilder();
		List<string> asPanels = new List<string>(), asButtons = new List<string>();
		for (int i = 0; i < scene.menu.transform.childCount; i++) {
			Transform panel = scene.menu.transform.GetChild(i);
			if (panel.gameObject.activeInHierarchy) asPanels.Add(panel.name);
		}
		foreach ((RectTransform panel, string sLabel, System.Action a) in scene.aButtons) {
			// Each label prints once, though "quit" stands on two panels.
			if (panel.gameObject.activeInHierarchy && !asButtons.Contains(sLabel)) asButtons.Add(sLabel);
		}
		sb.Append("panels: " + string.Join(", ", asPanels) + " | buttons: " + string.Join(", ", asButtons) + "\n");
		CHud hud = scene.hud;
		sb.Append("hud: timer " + hud.txtTimer.text + " | mcguffins " + hud.txtMcGuffin.text + " | score " + hud.txtScore.text.Replace("\n", "; ") + "\n");
		Text txtWaiting = scene.networkManager.txtWaitingRooms;
		if (txtWaiting.gameObject.activeInHierarchy && txtWaiting.enabled) sb.Append("text: " + txtWaiting.text + "\n");
		if (GUI.aDrawn.Count > 0) sb.Append("gui: " + string.Join(" | ", GUI.aDrawn) + "\n");
		Camera cam = Camera.current;
		if (cam) sb.Append("camera: " + cam.name + " at " + cam.transform.position + " looking " + cam.transform.forward + " fov " + cam.fieldOfView + "\n");
		sb.Append("cursor: " + (Cursor.visible ? "free" : "locked") + "\n");
		foreach (CPlayer player in Object.FindObjectsOfType<CPlayer>()) {
			PhotonView view = player.getPhotonView();
			sb.Append((player.gameObject == localPlayer() ? "player: " : "other player: ") + player.transform.position
				+ " owner " + view.ownerId + " " + colorName(player.playerObject.GetComponent<Renderer>().material.color) + "\n");
		}
		CLevel level = Object.FindObjectOfType<CLevel>();
		if (level) {
			List<string> asPlatforms = new List<string>();
			foreach (CPlatform platform in level.platforms) {
				if (platform) asPlatforms.Add(platform.iId + "@" + platform.transform.position + (platform.prefabDigCube.gameObject.activeSelf ? "" : " building"));
			}
			sb.Append("platforms: " + string.Join(", ", asPlatforms) + "\n");
			List<string> asStairs = new List<string>();
			// The integer addition comes before the concatenation, so 3 entries in aSteps print as
			// "4 steps".
			foreach (CStairs stairs in Object.FindObjectsOfType<CStairs>()) asStairs.Add(stairs.aSteps.Count + 1 + " steps at " + stairs.transform.position);
			if (asStairs.Count > 0) sb.Append("stairs: " + string.Join(", ", asStairs) + "\n");
			if (level.mcGuffin) sb.Append("mcguffin: " + level.mcGuffin.transform.position + "\n");
		}
		int iFalling = 0, iPool = 0, iExplosions = 0;
		foreach (GameObject go in Engine.sceneObjects(true)) {
			// Unity names instantiated copies with "(Clone)" after the source name; Cube copies
			// count as shown while active in the hierarchy and as inactive otherwise.
			if (go.name == "Cube(Clone)") {
				if (go.activeInHierarchy) iFalling++; else iPool++;
			}
			if (go.name == "teleportExplosion(Clone)") iExplosions++;
		}
		sb.Append("blocks: " + iFalling + " shown, " + iPool + " inactive | explosions: " + iExplosions + "\n");
		return sb.ToString();
	}
}
