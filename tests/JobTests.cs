/*
 * Drives the game as a player would, through Play.Run commands such as tap x y, hold, key, wait n,
 * quit and pause, then checks the scene objects, sprite names, TextMesh texts, log and save file
 * that result. Each test first calls Play.Start or Play.StartWithServer, and most end with
 * Play.Clean. NextBlock polls one wait 1 at a time for a new block among Play.SM's children, and
 * DieUnderBlock builds on it. UnlockAll writes a save that a later Play.Start(Play.SaveDir) reads.
 * The speed checks treat each wait 1 as 1/30 s.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using VelriNex;
using Xunit;

/// <summary>One short test a job of GAME.md, driven by the commands a user types.</summary>
public class JobTests {
	static GameObject Child(string parent, string child) { return Play.Find(parent).transform.Find(child).gameObject; }
	static string Text(string name) { return Play.Find(name).GetComponent<TextMesh>().text; }
	/// <summary>
	/// Gives null when the renderer has no sprite, so a test can assert that a renderer is empty,
	/// as Job03 does for PreStageBG.
	/// </summary>
	static string SpriteOf(GameObject go) { Sprite s = go.GetComponent<SpriteRenderer>().sprite; return s == null ? null : s.name; }

	/// <summary>Waits for the next block the round makes (of the given type when named).</summary>
	static BlockManager NextBlock(string type = null) {
		// The children present now are recorded, so only a block created after the call counts.
		// The search gives up after 600 waits, and the extra wait 1 after a match lets the new
		// block run one frame before it is returned.
		List<Transform> before = Play.SM.transform.Cast<Transform>().ToList();
		for (int i = 0; i < 600; i++) {
			foreach (Transform t in Play.SM.transform) {
				BlockManager b = t.GetComponent<BlockManager>();
				if (b != null && !before.Contains(t) && (type == null || b.blockType == type)) {
					Play.Run("wait 1");
					return b;
				}
			}
			Play.Run("wait 1");
		}
		throw new Xunit.Sdk.XunitException("no block");
	}

	/// <summary>Puts the player under the next block and waits for the hit.</summary>
	static BlockManager DieUnderBlock() {
		BlockManager b = NextBlock();
		// Only x moves to the block's x, with the player's own height kept, so a block falling
		// straight down reaches the player.
		Play.Player.transform.position = new Vector3(b.transform.position.x, Play.Player.transform.position.y, -5.1f);
		Play.Run("wait 90");
		// An immortal player survives the hit, so this check passes either way, and callers such
		// as Job08 test isDead themselves.
		Assert.True(Play.SM.isDead || Global.immortal);
		return b;
	}

	static void UnlockAll() {
		Directory.CreateDirectory(Play.SaveDir);
		// Writes ten lines, Stage1StageStatus,1 through Stage10StageStatus,1, in the same line
		// format Job13 finds in the save after a clear; Stage11 gets no line.
		File.WriteAllText(Path.Combine(Play.SaveDir, "savedata.txt"), string.Concat(Enumerable.Range(1, 10).Select(i => "Stage" + i + "StageStatus,1\n")));
	}

	[Fact]
	public void Job01_StartDownloadsAndAppliesConfigThenInitBuildsTheTitle() {
		// The server body is expected on disk unchanged, with is_muteki,1 showing up as
		// Global.immortal and interstitial_cnt,3 as App.interstitialCnt 3.
		Play.StartWithServer("interstitial_cnt,3\nis_muteki,1\n");
		Assert.Contains("Download Success : " + App.confFileName, Play.Log.ToString());
		Assert.Equal("interstitial_cnt,3\nis_muteki,1\n", File.ReadAllText(Path.Combine(Play.SaveDir, App.confFileName)));
		Assert.True(Global.immortal);
		Assert.Equal(3, App.interstitialCnt);
		Assert.NotNull(Play.Find("AdBanner"));
		Assert.NotNull(Play.Find("TitleScene"));
		Assert.NotNull(Play.Find("CommonScene"));
		Play.Clean();
	}

	[Fact]
	public void Job01_WithoutTheServerTheErrorPathStillStartsTheGame() {
		// With no server the download fails and no AdBanner is made, yet the title is still built.
		Play.Start();
		Assert.DoesNotContain("Download Success", Play.Log.ToString());
		Assert.Null(Play.Find("AdBanner"));
		Assert.NotNull(Play.Find("TitleScene"));
		Play.Clean();
	}

	[Fact]
	public void Job02_StartButtonOpensTheSelectSceneOnceTheDataHasLoaded() {
		Play.Start(null, null, false);
		// As if the data were still loading when StartButton starts.
		Play.DM.isLoadedAll = false;
		// The tap made while nothing has loaded must neither open the select scene nor start the
		// title music. Only after isLoadedAll turns true does bgm_title play, and the second tap
		// then opens the select scene.
		Play.Run("wait 5", "tap 240 500", "wait 5");
		Assert.Null(Play.Find("SelectScene"));
		Assert.DoesNotContain("bgm_title", Play.Log.ToString());
		Play.DM.isLoadedAll = true;
		Play.Run("wait 5");
		Assert.Contains("Play loop bgm_title", Play.Log.ToString());
		Play.Run("tap 240 500", "wait 5");
		Assert.NotNull(Play.Find("SelectScene"));
		Assert.Null(Play.Find("TitleScene"));
		Assert.Equal(-400f, MainCameraSetting.Instance.limitBottomY);
	}

	[Fact]
	public void Job03_SelectListsTheStagesLocksThemScrollsAndGoesBack() {
		Play.Start();
		Play.Run("tap 240 500", "wait 5");
		for (int i = 1; i <= 11; i++) Assert.Equal("ステージ" + i, Child("Stage" + i, "Text").GetComponent<TextMesh>().text);
		// On a fresh save Stage1's lock filter is hidden and Stage2's is shown, so only Stage1 can
		// be entered.
		Assert.False(Child("Stage1", "Filter").activeSelf);
		Assert.True(Child("Stage2", "Filter").activeSelf);
		// A touch on empty space, where the raycast hits nothing.
		GameObject board = Play.Find("WhiteBoard");
		board.SetActive(false);
		Play.Run("tap 20 780");
		board.SetActive(true);
		Vector3 arrow = Play.Find("ScrollAllow").transform.localScale;
		// The drag has to move the camera into y -4 to -1 and change the ScrollAllow arrow's
		// scale.
		Play.Run("hold 450 750 30 450 100", "wait 30");
		Assert.InRange(Camera.main.transform.position.y, -4f, -1f);
		Assert.NotEqual(arrow, Play.Find("ScrollAllow").transform.localScale);
		Play.Run("tap 420 35");
		Assert.Null(SpriteOf(Play.Find("PreStageBG")));
		Play.Run("tap 50 35", "wait 5");
		Assert.NotNull(Play.Find("TitleScene"));
		Assert.Null(Play.Find("SelectScene"));
		Assert.Equal(0f, MainCameraSetting.Instance.limitBottomY);
		Play.Clean();
	}

	[Fact]
	public void Job04_UnlockedStageButtonOpensGameSceneAndItIsReusedLater() {
		Play.Start();
		// The tap at 240 200 opens no game and leaves StageKey empty, while the tap at 240 100
		// enters Stage1.
		Play.Run("tap 240 500", "wait 5", "tap 240 200", "wait 5");
		Assert.Null(Play.Find("GameScene"));
		Assert.Equal(string.Empty, Play.DM.StageKey);
		Play.Run("tap 240 100", "wait 5");
		GameObject game = Play.Find("GameScene");
		Assert.Equal("Stage1", Play.DM.StageKey);
		Assert.NotNull(Play.Find("Popup"));
		// Leaves to the title and enters Stage1 again. The same GameScene object must come back,
		// with one StageManager child and a player, so a second entry builds no duplicates.
		Play.Run("tap 440 40", "tap 240 400", "wait 5", "tap 240 500", "wait 5", "tap 240 100", "wait 5");
		Assert.Same(game, Play.Find("GameScene"));
		Assert.Equal(1, game.transform.Find("StageManager").childCount);
		Assert.NotNull(Play.Find("player"));
		Play.Clean();
	}

	[Fact]
	public void Job05_ExplainPopupClosesOnTapAndTheCountdownStartsTheRound() {
		Play.Start();
		Play.EnterStage(0, false);
		Assert.Equal("ステージ1", Text("Title"));
		Assert.Equal("上から落ちてくるブロックを\nよけよう！", Text("Explain"));
		Assert.Equal("left0", SpriteOf(Play.Find("Icon")));
		Assert.Equal("bg_explain_1", SpriteOf(Play.Find("BackGround")));
		Assert.Equal("bg_explain_1", SpriteOf(Play.Find("ExplainBG")));
		Assert.Null(Play.Find("BackTitleButton"));
		// The tap closes the explain popup, and the countdown shows 3 one frame later.
		Play.Run("tap 240 400", "wait 1");
		Assert.Null(Play.Find("Popup"));
		Assert.Equal("3", Text("counter"));
		// At 1/30 s per frame, 1 + 40 waits is about 1.4 s, so the counter reads 2 and the round
		// timer still holds 10. After 60 more waits, about 3.4 s in all, the counter is gone and
		// the timer has run for roughly 0.4 s, which falls within 9 to 9.9.
		Play.Run("wait 40");
		Assert.Equal("2", Text("counter"));
		Assert.Equal(10f, Play.DM.time);
		Play.Run("wait 60");
		Assert.Null(Play.Find("counter"));
		Assert.InRange(Play.DM.time, 9f, 9.9f);
		Play.Clean();
	}

	[Fact]
	public void Job06_PlayerWalksJumpsAndWrapsAtTheEdges() {
		Play.Start();
		Global.immortal = true;
		Play.EnterStage(0, false);
		Play.Run("tap 240 400", "wait 20");
		float x = Play.Player.transform.position.x;
		// A hold on the lower left of the screen and the key s move the player in opposite
		// directions, each by more than 0.5, and swap the sprite between left and right frames.
		Play.Run("hold 70 730 10");
		Assert.True(Play.Player.transform.position.x < x - 0.5f);
		Assert.StartsWith("left", SpriteOf(Play.Player));
		x = Play.Player.transform.position.x;
		Play.Run("key s 10");
		Assert.True(Play.Player.transform.position.x > x + 0.5f);
		Assert.StartsWith("right", SpriteOf(Play.Player));
		Play.Run("wait 30");
		float y = Play.Player.transform.position.y;
		Play.Run("tap 400 730", "wait 3");
		Assert.True(Play.Player.transform.position.y > y + 0.2f);
		Assert.StartsWith("jump", SpriteOf(Play.Player));
		Play.Run("wait 60");
		y = Play.Player.transform.position.y;
		// The key z jumps as the tap at 400 730 does, and the test expects jumpCount to read 1
		// after it.
		Play.Run("key z 1", "wait 2");
		Assert.True(Play.Player.transform.position.y > y + 0.2f);
		Assert.Equal(1, Play.Player.GetComponent<Player>().jumpCount);
		Play.Run("wait 30");
		// Multiplying x by dir lets one check catch the wrap both ways. With key a (dir 1), x
		// jumps from below -2.2 to above 2.2. With key s (dir -1), the negated values show x
		// jumping from above 2.2 to below -2.2.
		foreach (int dir in new[] { 1, -1 }) {
			List<float> xs = new List<float>();
			for (int i = 0; i < 60; i++) {
				Play.Run(dir > 0 ? "key a 1" : "key s 1");
				xs.Add(dir * Play.Player.transform.position.x);
			}
			Assert.Contains(Enumerable.Range(1, 59), i => xs[i - 1] < -2.2f && xs[i] > 2.2f);
		}
		Play.Clean();
	}

	[Theory]
	[InlineData("Stage1", null)]
	[InlineData("Stage2", "2A")]
	[InlineData("Stage3", null)]
	[InlineData("Stage4", null)]
	[InlineData("Stage5", "5A")]
	[InlineData("Stage6", null)]
	[InlineData("Stage7", null)]
	[InlineData("Stage8", null)]
	[InlineData("Stage9", "9A")]
	[InlineData("Stage10", null)]
	[InlineData("Stage11", null)]
	public void Job07_BlocksMoveAsTheirStageSays(string stage, string type) {
		Play.Start();
		Global.immortal = true;
		Play.EnterStage();
		// StageKey is set by hand and the stage and player are rebuilt, so any of the eleven
		// stages is tested without going through the select scene.
		Play.DM.StageKey = stage;
		Play.SM.InitStage(true);
		Play.SM.InitPlayer();
		Play.Run("wait 92");
		BlockManager b = NextBlock(type);
		if (stage == "Stage9") Play.Player.transform.position = new Vector3(b.transform.position.x, Play.Player.transform.position.y, -5.1f);
		int pieces = 0, explosions = 0;
		// Records the block's position each frame for up to 200 frames, or until the block is
		// destroyed, when m tests false. pieces keeps only the last frame's count, while
		// explosions adds up over all frames.
		List<Vector3> Track(BlockManager m) {
			List<Vector3> path = new List<Vector3>();
			for (int i = 0; i < 200 && m; i++) {
				path.Add(m.transform.position);
				Play.Run("wait 1");
				pieces = Play.SM.transform.Cast<Transform>().Count(t => t.name == "piece" && t.GetComponent<PieceManager>() != null);
				explosions += Play.SM.transform.Cast<Transform>().Count(t => t.name == "explosion");
			}
			return path;
		}
		List<Vector3> p = Track(b);
		// One frame at scale 1. Stage1 expects a fall of 3 per second, -0.1 per frame; Stage10
		// expects 4 per second, about -0.1333; Stage11 expects blockSpeed. Stage4 expects a
		// diagonal step of (1/30, -0.1, 0).
		float step = 1f / 30f;
		switch (stage) {
		case "Stage1": Assert.Equal(-3f * step, p[2].y - p[1].y, 4); break;
		case "Stage10": Assert.Equal(-4f * step, p[2].y - p[1].y, 4); break;
		case "Stage11": Assert.Equal(-Play.DM.blockSpeed * step, p[2].y - p[1].y, 4); break;
		case "Stage4": Assert.Equal(new Vector3(step, -3f * step, 0f), p[2] - p[1]); break;
		// The step at frame 10 has to be more than 0.01 steeper than the one at frame 2, which
		// shows the fall speeding up.
		case "Stage3": Assert.True(p[10].y - p[9].y < p[2].y - p[1].y - 0.01f); break;
		case "Stage2":
			Assert.All(p, v => Assert.InRange(v.x, -2.09f, 2.09f));
			Assert.All(p, v => Assert.InRange(v.y, 4f - 5.77f, 4f - 0.31f));
			// Two consecutive y steps with a negative product mean one went up and the other down,
			// so the block reverses at least once inside the checked box.
			Assert.Contains(Enumerable.Range(2, p.Count - 2), i => (p[i].y - p[i - 1].y) * (p[i - 1].y - p[i - 2].y) < 0f);
			break;
		case "Stage5":
			// The 5A block has to drift about 0.8 to the left over its life, and the next 5B block
			// about 0.8 to the right, both checked to one decimal.
			Assert.Equal(-0.8f, p[p.Count - 1].x - p[0].x, 1);
			p = Track(NextBlock("5B"));
			Assert.Equal(0.8f, p[p.Count - 1].x - p[0].x, 1);
			break;
		// The last frame's count of children named piece with a PieceManager has to be 6 for
		// Stage6 and 5 for Stage7.
		case "Stage6": case "Stage7": Assert.Equal(stage == "Stage6" ? 6 : 5, pieces); break;
		case "Stage8":
			// The Stage8 block must move over 0.5 vertically, end more than 0.5 left of where it
			// started, and show an explosion on at least one frame.
			Assert.True(p.Max(v => v.y) > p.Min(v => v.y) + 0.5f);
			Assert.True(p[p.Count - 1].x < p[0].x - 0.5f);
			Assert.NotEqual(0, explosions);
			break;
		case "Stage9":
			Assert.Equal(4, b.pattern);
			Assert.Equal(-1.5f, p.Min(v => v.y), 3);
			break;
		}
		if (stage == "Stage1") {
			// A destroyed block tests false, so a Stage1 block is gone by the end of tracking and
			// has played se_block.
			Assert.False(b);
			Assert.Contains("PlayOneShot se_block", Play.Log.ToString());
		}
		Play.Clean();
	}

	[Fact]
	public void Job08_ABlockOnThePlayerEndsTheRoundUnlessImmortal() {
		Play.Start();
		Play.EnterStage();
		// The tap at 50 90 toggles immortality. The first tap turns it on, so the hit leaves the
		// player alive; the second turns it off, so the next hit kills.
		Play.Run("tap 50 90");
		Assert.True(Global.immortal);
		DieUnderBlock();
		Assert.False(Play.SM.isDead);
		Play.Run("tap 50 90");
		BlockManager b = DieUnderBlock();
		Assert.True(Play.SM.isDead);
		Assert.True(Play.Find("RetryButton").activeSelf);
		Assert.Equal("bg_dead1", SpriteOf(Play.Find("BackGround")));
		Assert.Contains("PlayOneShot se_dead", Play.Log.ToString());
		Vector3 at = b.transform.position;
		// After death the block must stay where it was for the next 10 frames.
		Play.Run("wait 10");
		Assert.Equal(at, b.transform.position);
		Play.Clean();
	}

	[Fact]
	public void Job09_DeadPopupRetriesOpensTheStoreAndReturnsToTheTitle() {
		Play.Start();
		Play.EnterStage();
		GameObject first = Play.Player;
		DieUnderBlock();
		// On the dead popup, the tap at 240 600 logs an OpenURL call, the one at 340 520 retries,
		// and the one at 140 520 returns to the title.
		Play.Run("tap 240 600");
		Assert.Contains("OpenURL: market://search?q=pub:sample-studio", Play.Log.ToString());
		Play.Run("tap 340 520", "wait 2");
		Assert.False(Play.SM.isDead);
		Assert.Null(Play.Find("Popup"));
		Assert.NotNull(Play.Find("counter"));
		// A retry makes a new player object, shows the countdown again and clears isDead.
		Assert.NotSame(first, Play.Player);
		Play.Run("wait 90");
		DieUnderBlock();
		Play.Run("tap 140 520", "wait 2");
		Assert.NotNull(Play.Find("TitleScene"));
		Assert.Null(Play.Find("GameScene"));
		Play.Clean();
	}

	[Fact]
	public void Job10_SurvivingClearsTheStageAndTheLastOneShowsTheEnding() {
		Play.Start();
		Global.immortal = true;
		Play.EnterStage();
		Play.Run("wait 310");
		Assert.Equal("1", Play.DM.StageStatus["Stage1"]);
		Assert.Equal("bg_clear1", SpriteOf(Play.Find("BackGround")));
		// Back in the select scene after the clear, Stage2 has unlocked and Stage3 is still
		// locked.
		Play.Run("tap 190 520", "wait 5", "tap 240 500", "wait 5");
		Assert.False(Child("Stage2", "Filter").activeSelf);
		Assert.True(Child("Stage3", "Filter").activeSelf);

		Play.Start();
		UnlockAll();
		// The save is written between the two starts, so the second start reads all ten stages as
		// cleared and Stage11 as unlocked.
		Play.Start(Play.SaveDir);
		Play.Run("tap 240 500", "wait 5", "hold 450 750 30 450 100", "wait 30", "hold 450 750 30 450 100", "wait 30");
		// After the two drags the tap at 240 700 enters Stage11, as the StageKey check shows, and
		// the tap at 50 40 is the debug clear tested in Job12.
		Play.Run("tap 240 700", "wait 5", "tap 240 400", "wait 95", "tap 50 40", "wait 2");
		Assert.Equal("Stage11", Play.DM.StageKey);
		Assert.NotNull(Play.Find("PopupClear(Clone)"));
		Play.Run("tap 240 600", "wait 2");
		Assert.Null(Play.Find("PopupClear(Clone)"));
		// Closing the last stage's clear popup and tapping once more must reach the title, with no
		// GameScene or EndingScreen clone left behind.
		Play.Run("tap 240 400", "wait 2");
		Assert.NotNull(Play.Find("TitleScene"));
		Assert.Null(Play.Find("GameScene"));
		Assert.Null(Play.Find("EndingScreen(Clone)"));
		Play.Clean();
	}

	[Fact]
	public void Job11_StopButtonFreezesTheRoundAndItsBackButtonReturnsToTheTitle() {
		Play.Start();
		Play.EnterStage(0, false);
		// The counter still reads 3 after 30 waits because timeScale 0 makes World.Frame's delta
		// time 0, so nothing counts down.
		Play.Run("tap 240 400", "wait 10", "tap 440 40", "wait 30");
		Assert.Equal(0f, Time.timeScale);
		Assert.NotNull(Play.Find("Filter(Clone)"));
		Assert.Equal("3", Text("counter"));
		Play.Run("tap 440 40");
		Assert.Equal(1f, Time.timeScale);
		Assert.Null(Play.Find("Filter(Clone)"));
		Assert.Null(Play.Find("BackButton(Clone)"));
		// Pausing again and tapping the back button has to return to the title with timeScale back
		// at 1.
		Play.Run("tap 440 40", "tap 240 400", "wait 2");
		Assert.Equal(1f, Time.timeScale);
		Assert.NotNull(Play.Find("TitleScene"));
		Play.Clean();
	}

	[Fact]
	public void Job12_TimerShowsTheTimeLeftAndDebugButtonClears() {
		Play.Start();
		Play.EnterStage();
		Play.Run("wait 10");
		// The format F gives two decimals, so a time of 9.6666 has to show as 9.67.
		Assert.Equal(Play.DM.time.ToString("F"), Text("Timer"));
		Play.Run("tap 50 40", "wait 2");
		Assert.True(Play.SM.isClear);
		Assert.Equal("CLEAR!", Text("Explain"));
		Play.Clean();
	}

	[Fact]
	public void Job13_ClearStatusIsSavedOnQuitAndPauseAndReadAtTheNextStart() {
		Play.Start();
		Play.EnterStage();
		// Quit is expected to write the save. Further on, pause has to write Stage2's status to
		// the same file as well.
		Play.Run("tap 50 40", "wait 2", "quit");
		string save = Path.Combine(Play.SaveDir, "savedata.txt");
		Assert.Contains("Stage1StageStatus,1\n", File.ReadAllText(save));
		Play.Start(Play.SaveDir);
		Play.Run("tap 240 500", "wait 5");
		Assert.False(Child("Stage2", "Filter").activeSelf);
		Assert.True(Child("Stage3", "Filter").activeSelf);
		Play.Run("tap 240 200", "wait 5", "tap 240 400", "wait 95", "tap 50 40", "wait 2", "pause");
		Assert.Contains("Stage2StageStatus,1\n", File.ReadAllText(save));

		// With is_clearstage,1 from the server, Stage11 is unlocked even though no save marks it
		// cleared.
		Play.StartWithServer("is_clearstage,1\n");
		Play.Run("tap 240 500", "wait 5");
		Assert.False(Child("Stage11", "Filter").activeSelf);
		Play.Clean();
	}

	[Fact]
	public void Job14_LibraryCallsSetUpCamerasPositionsAndSingletons() {
		Play.Start();
		Assert.Equal(new Vector3(0f, 0f, 100f), Play.Find("SubCamera").transform.position);
		Assert.Null(Play.Find("SubCamera").GetComponent<SubCameraSetting>());
		Assert.Equal(4f, Camera.main.orthographicSize);
		Assert.Equal(new Vector3(0f, -1f, 0f), Play.Find("StartButton").transform.position);
		GameObject go = new GameObject("Trigger");
		go.AddComponent<BoxCollider2D>();
		CommonSetting cs = go.AddComponent<CommonSetting>();
		// The flags are set before the wait 1 frame runs, and after that frame the test expects
		// the existing BoxCollider2D to be a trigger.
		cs.isAutoAddCollision = true;
		cs.isAutoAddOnlyTrigger = true;
		Play.Run("wait 1");
		Assert.True(go.GetComponent<BoxCollider2D>().isTrigger);
		Play.Clean();
	}
}
