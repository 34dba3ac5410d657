/*
 * Drives the single-player game end to end through console commands, such as menu buttons, frame
 * steps, moves, looks and clicks. After each command it reads panels, cubes, explosions and HUD
 * text from the live scene. Each test gets a fresh console, and the helpers chain the usual setup.
 * playAndBuild starts a round and waits for the root to settle, walkOnRoot then steps onto it, and
 * endRound plays out the whole timer. Parallel runs are turned off for the assembly because these
 * tests share process-wide state such as the cursor, the quitting flag and the network server
 * address.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityStandardAssets.Characters.FirstPerson;
using UnityStandardAssets.ImageEffects;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The single-player game, driven through the start program's commands on its scene.
/// </summary>
public class SoloJobTests {

	readonly CConsole console = new CConsole();
	CScene scene { get { return console.scene; } }
	CGame game { get { return scene.game; } }
	/// <summary>
	/// Looked up on each access, so after play again it returns the new level, not the destroyed
	/// one.
	/// </summary>
	CLevel level { get { return Object.FindObjectOfType<CLevel>(); } }
	GameObject player { get { return console.localPlayer(); } }

	/// <summary>
	/// Inactive objects are included, so pooled hidden cubes count too; bShown picks the shown or
	/// the hidden ones.
	/// </summary>
	static List<GameObject> cubes(bool bShown) {
		return Engine.sceneObjects(true).FindAll(go => go.name == "Cube(Clone)" && go.activeInHierarchy == bShown);
	}
	static int explosions() { return Object.FindObjectsOfType<CExplode>().Count; }
	static List<CExplode> explosionsAt(Vector3 v3) {
		return Object.FindObjectsOfType<CExplode>().FindAll(e => (e.transform.position - v3).magnitude < 0.01f);
	}
	/// <summary>
	/// Invariant culture keeps a dot as the decimal mark, so these strings both compare positions
	/// and feed move commands.
	/// </summary>
	static string at(Vector3 v3) { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1} {2}", v3.x, v3.y, v3.z); }

	void playAndBuild() {
		console.run("button play");
		// 45 frames are enough for the root's blocks to finish falling, as the root platform test
		// checks.
		console.run("frames 45");
	}

	// Walks onto the root platform, which grows its stairs and platforms.
	CPlatform walkOnRoot() {
		playAndBuild();
		// Standing 1.5 above the origin puts the player on the root platform, which makes it grow.
		console.run("move 0 1.5 0");
		return level.platforms[0];
	}

	void endRound() {
		console.run("button play");
		// The timer starts at 60 and drops by one every 60 frames, so 3605 frames run just past
		// the 3600 that end the round.
		console.run("frames 3605");
	}

	[Fact]
	public void launchShowsStartPanelsAndFillsThePool() {
		console.run("frames 1");
		CMenuManager menu = scene.menu;
		Assert.True(menu.pnlStartGame.gameObject.activeSelf && menu.pnlBackground.gameObject.activeSelf);
		Assert.False(menu.pnlEndGame.gameObject.activeSelf || menu.pnHSGame.gameObject.activeSelf || menu.pnlMutliGame.gameObject.activeSelf);
		Assert.Equal(297, cubes(false).Count);
		Assert.Empty(cubes(true));
	}

	[Fact]
	public void menuButtonsSwitchPanelsAndQuit() {
		// Port 0 takes a free loopback port. Nothing ever answers on the listener, so the
		// multiplayer button stays at Connecting without reaching an outside server.
		System.Net.Sockets.TcpListener silent = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		silent.Start();
		PhotonNetwork.sServerAddress = "localhost:" + ((System.Net.IPEndPoint)silent.LocalEndpoint).Port;
		try {
			// The menu checks start from the end panel shown after a finished round.
			endRound();
			CMenuManager menu = scene.menu;
			console.run("button high scores");
			Assert.True(menu.pnHSGame.gameObject.activeSelf);
			Assert.False(menu.pnlEndGame.gameObject.activeSelf);
			console.run("button back");
			Assert.True(menu.pnlEndGame.gameObject.activeSelf);
			Assert.False(menu.pnHSGame.gameObject.activeSelf);
			console.run("button main menu");
			Assert.True(menu.pnlStartGame.gameObject.activeSelf && menu.pnlBackground.gameObject.activeSelf);
			Assert.False(menu.pnlEndGame.gameObject.activeSelf);
			Assert.Contains("gui: Connecting", console.run("button multiplayer"));
			Assert.True(menu.pnlMutliGame.gameObject.activeSelf);
			Assert.False(menu.pnlStartGame.gameObject.activeSelf);
			console.run("button back");
			Assert.True(menu.pnlStartGame.gameObject.activeSelf);
			Assert.False(menu.pnlMutliGame.gameObject.activeSelf || Application.bQuitting);
			console.run("button quit");
			Assert.True(Application.bQuitting);
		} finally {
			// Disconnecting and stopping the listener in finally means a failed assertion cannot
			// leave a pending connection for later tests.
			PhotonNetwork.Disconnect();
			silent.Stop();
		}
	}

	[Fact]
	public void playStartsARoundWithHudAndPlayer() {
		console.run("button play");
		CMenuManager menu = scene.menu;
		Assert.False(menu.pnlStartGame.gameObject.activeSelf || menu.pnlBackground.gameObject.activeSelf);
		// Play locks and hides the cursor for first-person control.
		Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
		Assert.False(Cursor.visible);
		Assert.True(Object.FindObjectOfType<CHudManager>() && level);
		Assert.Equal("-0.03 11.432 0.04", at(player.transform.position));
		Assert.Same(player.GetComponent<CPlayer>().playerCamera, Camera.current);
		console.run("frames 1");
		// The HUD texts fill in on the first frame, and 60 more frames take the timer from 60 to
		// 59.
		Assert.Equal("0", scene.hud.txtMcGuffin.text);
		Assert.Equal("60", scene.hud.txtTimer.text);
		console.run("frames 60");
		Assert.Equal("59", scene.hud.txtTimer.text);
	}

	[Fact]
	public void rootPlatformFallsIntoPlaceInGroupsOfThree() {
		console.run("button play");
		CGridPlatform root = level.platforms[0].gridPlatform;
		Assert.NotEmpty(root.getLinkedPlatforms());
		List<int> aShown = new List<int>();
		// Samples the shown cube count on each frame of the 45-frame fall. Each sample must be a
		// multiple of three because blocks drop in threes, and afterwards all 297 cubes are back
		// in the pool.
		for (int i = 0; i < 45; i++) {
			console.run("frames 1");
			aShown.Add(cubes(true).Count);
		}
		Assert.All(aShown, iCount => Assert.Equal(0, iCount % 3));
		Assert.Equal(99, aShown.Max());
		Assert.Empty(cubes(true));
		Assert.Equal(297, cubes(false).Count);
		Assert.True(level.platforms[0].prefabDigCube.gameObject.activeSelf);
		Vector3 v3McGuffin = level.mcGuffin.transform.position;
		// The McGuffin sits 1.5 above one of the root's linked platforms.
		Assert.Contains(root.getLinkedPlatforms().Values, g => at(g.v3Position + new Vector3(0, 1.5f, 0)) == at(v3McGuffin));
	}

	[Fact]
	public void walkingOnAPlatformGrowsStairsAndPlatformsOnce() {
		CPlatform root = walkOnRoot();
		Dictionary<int, CGridPlatform> dictLinks = root.gridPlatform.getLinkedPlatforms();
		// One stair and one new platform per link, created once.
		Assert.Equal(dictLinks.Count, root.stairs.Count);
		Assert.Equal(1 + dictLinks.Count, level.platforms.Count);
		CStairs stairs = root.stairs[0];
		// Some linked platform's stair size matches this stair: size times 8 equals the steps plus
		// one, so size 2 gives 15 steps.
		Assert.Contains(dictLinks.Values, g => g.iStairSize * 8 == stairs.aSteps.Count + 1);
		float fLifted = stairs.aSteps[0].position.y;
		// The steps start lifted and sink 8 units within 40 frames.
		console.run("frames 40");
		Assert.Equal(fLifted - 8, stairs.aSteps[0].position.y, 3);
		// Leaving and stepping back on must not grow a second set.
		console.run("move 30 30 30");
		console.run("move 0 1.5 0");
		Assert.Equal(dictLinks.Count, root.stairs.Count);
		Assert.Equal(1 + dictLinks.Count, level.platforms.Count);
	}

	[Fact]
	public void touchingTheMcGuffinCountsAndMovesIt() {
		walkOnRoot();
		// A leaf platform walked on, at a corner away from the McGuffin.
		CPlatform leaf = level.platforms[1];
		// Walking on the leaf reveals it, since getRevealed is test-and-set.
		console.run("move " + at(leaf.transform.position + new Vector3(3, 1.5f, 3)));
		Vector3 v3Old = level.mcGuffin.transform.position;
		console.run("move " + at(v3Old));
		Assert.Equal("1", scene.hud.txtMcGuffin.text);
		Assert.Single(explosionsAt(v3Old));
		Assert.NotEqual(at(v3Old), at(level.mcGuffin.transform.position));
		// False here means the leaf was hidden again once the McGuffin was taken; the call itself
		// reveals it once more.
		Assert.False(leaf.gridPlatform.getRevealed());
		// The McGuffin's new spot must also count, which takes the count to 2.
		console.run("move " + at(level.mcGuffin.transform.position));
		Assert.Equal("2", scene.hud.txtMcGuffin.text);
	}

	[Fact]
	public void fallingBelowTheWorldPutsThePlayerBackAndCountsAFall() {
		playAndBuild();
		int iExplosions = explosions();
		// Moving to y -81 must put the player back at (1, 1, 1), add one explosion and count one
		// fall.
		console.run("move 0 -81 0");
		Assert.Equal("1 1 1", at(player.transform.position));
		Assert.Equal(iExplosions + 1, explosions());
		// The fall count is a private field of the HUD manager, so it is read by reflection.
		object iFall = typeof(CHudManager).GetField("iFall", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(game.hud);
		Assert.Equal(1, iFall);
	}

	[Fact]
	public void teleportMovesToAimedPlatformElseOnlyExplodes() {
		CPlatform root = walkOnRoot();
		// The extra frames let the new stairs finish sinking before the player aims.
		console.run("frames 45");
		Camera cam = player.GetComponent<CPlayer>().playerCamera;
		// Looking 40 down aims from the root at a platform, and the click takes control from the
		// first-person controller for the teleport.
		console.run("look 40 0");
		console.run("click");
		Assert.False(player.GetComponent<FirstPersonController>().enabled);
		console.run("frames 1");
		// One frame in, the field of view widens to 63. After 30 frames the player has landed at y
		// 0.5 with the controller back, the effects off, an explosion one unit above and the field
		// of view back at 60.
		Assert.Equal(63, cam.fieldOfView);
		console.run("frames 30");
		Assert.Equal(0.5f, player.transform.position.y, 3);
		Assert.True(player.GetComponent<FirstPersonController>().enabled);
		Assert.False(player.GetComponentInChildren<CameraMotionBlur>().enabled || player.GetComponentInChildren<Twirl>().enabled);
		Assert.Single(explosionsAt(player.transform.position + new Vector3(0, 1, 0)));
		Assert.Equal(60, cam.fieldOfView);

		// Aiming straight down at the last step of a stair run: an explosion, no move.
		Vector3 v3Step = root.stairs[0].aSteps.Last().position;
		console.run("move " + at(v3Step + new Vector3(0, 4, 0)));
		console.run("look 90 0");
		console.run("click");
		console.run("frames 30");
		// Only x and z are compared, because y is zeroed by the scale.
		Assert.Contains(Object.FindObjectsOfType<CExplode>(), e => Vector3.Scale(e.transform.position - v3Step, new Vector3(1, 0, 1)).magnitude < 0.01f);
		Assert.Equal(at(v3Step + new Vector3(0, 4, 0)), at(player.transform.position));

		// Aiming at the sky: nothing.
		int iExplosions = explosions();
		// Aiming at the sky hits nothing, so no explosion is added and the controller stays
		// enabled.
		console.run("look -90 0");
		console.run("click");
		Assert.Equal(iExplosions, explosions());
		Assert.True(player.GetComponent<FirstPersonController>().enabled);
	}

	[Fact]
	public void timerEndLooksDownOnTheMcGuffinAndShowsTheEndPanel() {
		endRound();
		Camera cam = level.endGameCamera;
		Assert.Same(cam, Camera.current);
		// The end camera sits at (-6, 106, -6) from the McGuffin and looks almost straight down.
		Assert.Equal(at(level.mcGuffin.transform.position + new Vector3(-6, 106, -6)), at(cam.transform.position));
		Assert.True(cam.transform.forward.y < -0.99f);
		Assert.False(player.activeSelf);
		Assert.True(scene.menu.pnlEndGame.gameObject.activeSelf);
		Assert.True(Cursor.visible);
		Assert.Equal(CursorLockMode.None, Cursor.lockState);
	}

	[Fact]
	public void playAgainClearsTheOldLevelAndStartsANewRound() {
		endRound();
		List<CPlatform> aOld = new List<CPlatform>(level.platforms);
		CMcGuffin oldMcGuffin = level.mcGuffin;
		GameObject oldPlayer = player, oldHudManager = game.hud.gameObject;
		console.run("button play again");
		// Two frames let the old level, player, HUD manager and McGuffin be destroyed, after which
		// those engine objects compare equal to null.
		console.run("frames 2");
		Assert.Single(Object.FindObjectsOfType<CLevel>());
		Assert.Single(Engine.sceneObjects(true), go => go.name == "Level(Clone)");
		Assert.True(oldPlayer == null && oldHudManager == null);
		Assert.All(aOld, p => Assert.True(p == null));
		Assert.True(oldMcGuffin == null);
		// The new level holds only its root platform.
		Assert.Single(level.platforms);
		Assert.Equal("60", scene.hud.txtTimer.text);
		Assert.False(scene.menu.pnlEndGame.gameObject.activeSelf);
	}

	[Fact]
	public void explosionRemovesItselfAfterTwoSeconds() {
		playAndBuild();
		console.run("move 0 -81 0");
		CExplode explosion = Object.FindObjectsOfType<CExplode>().Last();
		// At 118 frames the explosion still exists; 3 more frames pass two seconds, which is 120
		// frames at 60 per second.
		console.run("frames 118");
		Assert.True(explosion);
		console.run("frames 3");
		Assert.False(explosion);
	}
}
