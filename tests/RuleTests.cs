/*
 * Exercises the grid platform graph, the falling-block build of a platform and the HUD score text,
 * each test with its own console. Most platform tests start from grownRoot, which starts a round
 * and spreads a root with id 100 ten times. They then check that graph's links, reveal flags,
 * serialization and McGuffin walk. The build helper generates a real platform and steps single
 * frames until its dig cube appears. It reports the frame count and the final block heights.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the jobs rest on: the platform graph, the grouping of falling blocks, the score lines.
/// </summary>
public class RuleTests {

	readonly CConsole console = new CConsole();
	CGame game { get { return console.scene.game; } }

	/// <summary>
	/// Play runs first so that the game passed to spread exists.
	/// </summary>
	CGridPlatform grownRoot() {
		console.run("button play");
		CGridPlatform root = new CGridPlatform(100);
		for (int i = 0; i < 10; i++) root.spread(game, 0);
		return root;
	}

	[Fact]
	public void gridLinksAreHeldUnderDAndThreeMinusDAtTheirOffsets() {
		CGridPlatform root = grownRoot();
		// Every neighbour in the root's dictionary must also come back as a link.
		Assert.Equal(root.dictGridPlatform.Count, root.getLinkedPlatforms().Count);
		foreach (KeyValuePair<int, CGridPlatform> kv in root.dictGridPlatform) {
			CGridPlatform child = kv.Value;
			// Keys 0 and 3, and 1 and 2, are opposite directions, so a child stores the root under
			// 3 minus its own key and takes that key as its origin.
			Assert.Same(root, child.dictGridPlatform[3 - kv.Key]);
			Assert.Equal(3 - kv.Key, child.iOrigin);
			Assert.Empty(child.getLinkedPlatforms());
			// Worked case: stair size 2 gives fRun 8, so key 0 expects (0, 0, -19) plus a rise of
			// 3.5, up when bFromDown and down otherwise.
			float fRun = child.iStairSize * 4;
			Vector3[] av3Offsets = { new Vector3(0, 0, -11 - fRun), new Vector3(-9 - fRun, 0, 0), new Vector3(9 + fRun, 0, 0), new Vector3(0, 0, 11 + fRun) };
			Vector3 v3Expected = av3Offsets[kv.Key] + new Vector3(0, (child.bFromDown ? 1 : -1) * (child.iStairSize * 2 - 0.5f), 0);
			// Vectors are compared as strings, so ToString rounding absorbs float noise.
			Assert.Equal(v3Expected.ToString(), (child.v3Position - root.v3Position).ToString());
		}
	}

	[Fact]
	public void mcGuffinWalkNeverStepsBackAndGrowsDeadEnds() {
		// A growth that only draws linked directions adds nothing; this seed's growth adds links.
		Random.InitState(3);
		CGridPlatform root = grownRoot();
		Assert.Same(root, root.getMcGuffinPos(0, game));
		// Step 0 is the root itself, and step 2 ends two hops out with each origin leading
		// straight back, so the walk never steps back; the middle platform has links grown by the
		// walk.
		CGridPlatform far = root.getMcGuffinPos(2, game);
		CGridPlatform middle = far.dictGridPlatform[far.iOrigin];
		Assert.Same(root, middle.dictGridPlatform[middle.iOrigin]);
		Assert.NotEmpty(middle.getLinkedPlatforms());
	}

	[Fact]
	public void serializedPlatformParsesBackWithoutLinks() {
		CGridPlatform child = new List<CGridPlatform>(grownRoot().dictGridPlatform.Values)[0];
		child.getRevealed();
		// The copy is rebuilt from the string alone, so its id, position and revealed flag survive
		// but its links do not.
		CGridPlatform copy = new CGridPlatform(child.serialize());
		Assert.Equal(child.serialize(), copy.serialize());
		Assert.Equal(child.iPlatformId, copy.iPlatformId);
		Assert.Equal(child.v3Position.ToString(), copy.v3Position.ToString());
		// getRevealed returns the old flag and then sets it, so this reads the flag the copy was
		// parsed with.
		Assert.True(copy.getRevealed());
		Assert.Empty(copy.getLinkedPlatforms());
		// With no links the copy is a dead end and can hide again.
		copy.unReveal();
		Assert.False(copy.getRevealed());
	}

	[Fact]
	public void revealIsTestAndSetAndOnlyDeadEndsHideAgain() {
		CGridPlatform root = grownRoot();
		CGridPlatform leaf = root.dictGridPlatform[new List<int>(root.dictGridPlatform.Keys)[0]];
		// The first call returns false and reveals; the second sees the flag already set.
		Assert.False(leaf.getRevealed());
		Assert.True(leaf.getRevealed());
		leaf.unReveal();
		Assert.False(leaf.getRevealed());
		root.spread(game, 0);
		root.getRevealed();
		root.unReveal();
		// After unReveal, the root still reports revealed only when it has more than one link.
		Assert.Equal(root.dictGridPlatform.Count > 1, root.getRevealed());
	}

	// Counts the frames until the dig cube shows, and the height the taken blocks end at.
	(int, List<float>) build(int iX, int iY) {
		CPlatform platform = Object.Instantiate(game.level.prefabPlatform);
		platform.game = game;
		platform.gridPlatform = new CGridPlatform(200) { v3Position = new Vector3(50, 10, 50) };
		platform.generate(iX, iY, false, 0);
		// The blocks sitting at y 34 right after generate are taken as the ones this build placed;
		// their heights are read again after the loop.
		List<Transform> aTaken = Engine.sceneObjects(true).FindAll(go => go.name == "Cube(Clone)" && go.transform.position.y == 34).ConvertAll(go => go.transform);
		int iFrames = 0;
		// Steps one frame at a time until the dig cube is active, so the count is exact.
		while (!platform.prefabDigCube.gameObject.activeSelf) {
			console.run("frames 1");
			iFrames++;
		}
		return (iFrames, aTaken.ConvertAll(t => t.position.y));
	}

	[Fact]
	public void blocksFallInGroupsOfThreeWithATrailingGroupWhenTheyDivide() {
		console.run("button play");
		console.run("frames 45");
		(int iFrames, List<float> afHeights) = build(9, 11);
		// 99 blocks: 33 groups and an empty one, then 8 frames of fall and the hand-back.
		Assert.Equal(42, iFrames);
		Assert.Equal(99, afHeights.Count);
		Assert.All(afHeights, fY => Assert.Equal(10, fY));
		(iFrames, afHeights) = build(2, 2);
		// Four blocks make a group of three and a trailing group of one, then the 8 frames of fall
		// and hand-back: 2 + 8 = 10.
		Assert.Equal(10, iFrames);
		Assert.Equal(4, afHeights.Count);
	}

	[Fact]
	public void scoreLinesFollowOwnersHeardWithTheirLatestScore() {
		CHud hud = console.scene.hud;
		// Each update is owner:score. Owners 1 to 4 show as Green, Yellow, Purple and Red, listed
		// in owner order with their latest score, and owner 5 adds no line.
		hud.updateScore("2:3");
		Assert.Equal("Yellow: 3\n", hud.txtScore.text);
		hud.updateScore("1:0");
		hud.updateScore("2:1");
		Assert.Equal("Green: 0\nYellow: 1\n", hud.txtScore.text);
		hud.updateScore("5:9");
		Assert.Equal("Green: 0\nYellow: 1\n", hud.txtScore.text);
		hud.updateScore("4:2");
		hud.updateScore("3:-2");
		hud.updateScore("1:-1");
		Assert.Equal("Green: -1\nYellow: 1\nPurple: -2\nRed: 2\n", hud.txtScore.text);
	}
}
