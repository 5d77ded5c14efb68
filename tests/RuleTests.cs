/*
 * Each test checks one rule of the game. Most start from a fresh world through Play.Start, then
 * call into the shared singletons such as DataManager, StageManager, PlayerButtonManager,
 * SceneCreator and MainCameraSetting. They advance frames with the same tap and wait commands a
 * user would give. The tests change static state such as StageKey, Application.dataPath and
 * App.confPath, which is safe only because parallel runs are disabled for the assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using VelriNex;
using Xunit;

/// <summary>The rules and branches the jobs rest on.</summary>
public class RuleTests {
	/// <summary>
	/// Going by the assertions below, an active Filter child means the stage button is still
	/// locked.
	/// </summary>
	static GameObject Filter(string stage) { return Play.Find(stage).transform.Find("Filter").gameObject; }

	[Fact]
	public void CsvSkipsTheHeaderPadsShortRowsKeepsFirstDuplicateDropsEmptyKeysAndBreaksAtBackslash() {
		Play.Start();
		// With skip 1 the header row goes. The backslash in "1\2" becomes a line break, and row A
		// is padded to four cells. The blank line and ",9" (empty key) are dropped, "A,dup" loses
		// to the first A, and B keeps all five cells.
		Dictionary<string, string[]> t = Play.DM.GetParseCheckedCSV("key,a,b\nA,1\\2\n\n,9\nA,dup\nB,1,2,3,4", 1, 4);
		Assert.Equal(new[] { "A", "B" }, t.Keys);
		Assert.Equal(new[] { "A", "1\n2", "", "" }, t["A"]);
		Assert.Equal(new[] { "B", "1", "2", "3", "4" }, t["B"]);
		// With skip 0 the header row stays as a key of its own.
		Assert.Equal(new[] { "key", "A" }, Play.DM.GetParseCheckedCSV("key,a\nA,1", 0, 2).Keys);
	}

	[Fact]
	public void StageOpensByColumnTwoThenWhenClearedFirstOrAfterAClearedStage() {
		Play.Start();
		// isLoadedAll stays false across the tap and turns true afterwards, so the loop below can
		// stop on the first frame that has Stage1.
		Play.DM.isLoadedAll = false;
		Play.Run("tap 240 500", "wait 5");
		Play.DM.isLoadedAll = true;
		// The frame the buttons are built, before Update applies the clear status.
		for (int i = 0; i < 30 && Play.Find("Stage1") == null; i++) Play.Run("wait 1");
		Assert.False(Filter("Stage1").activeSelf);
		Assert.True(Filter("Stage2").activeSelf);
		Play.Run("wait 5", "tap 50 35", "wait 5");
		Dictionary<string, string> status = Play.DM.StageStatus;
		status["Stage1"] = string.Empty;
		status["Stage2"] = "1";
		status["Stage4"] = "1";
		// Tapping the title again rebuilds the list from the edited StageStatus. Stage1 opens as
		// the first stage, and 3 and 5 open because 2 and 4 are cleared. Stage6 follows the
		// uncleared Stage5, so it stays locked.
		Play.Run("tap 240 500", "wait 5");
		Assert.False(Filter("Stage1").activeSelf);
		Assert.False(Filter("Stage2").activeSelf);
		Assert.False(Filter("Stage3").activeSelf);
		Assert.False(Filter("Stage4").activeSelf);
		Assert.False(Filter("Stage5").activeSelf);
		Assert.True(Filter("Stage6").activeSelf);
	}

	[Fact]
	public void PlayerJumpsAtMostTwiceUntilTheFloorAndBothButtonsStopOnlyWhereColumnThreeSaysSo() {
		Play.Start();
		Play.EnterStage(0, false);
		Play.Run("tap 240 400", "wait 20");
		PlayerButtonManager pm = PlayerButtonManager.Instance;
		Player player = Play.Player.GetComponent<Player>();
		// The first press records the lift of one jump.
		pm.OnJumpButton();
		Play.Run("wait 1");
		float one = player.rigidbody2D.velocity.y;
		pm.OnJumpButton();
		pm.OnJumpButton();
		Play.Run("wait 1");
		// The third press still counts, but the velocity stays within 0.5 of two single lifts, so
		// it adds no more.
		Assert.Equal(3, player.jumpCount);
		Assert.InRange(player.rigidbody2D.velocity.y, 2f * one - 0.5f, 2f * one);
		Play.Run("wait 120");
		// By 120 frames the player has landed, and landing resets the count.
		Assert.Equal(0, player.jumpCount);

		pm.OnLeftButton();
		pm.OnRightButton();
		// In Stage1, pressing left then right keeps the left speed.
		Assert.Equal(-Play.DM.speed, player.rigidbody2D.velocity.x);
		// Changing StageKey switches which row the buttons read, and in that row both presses stop
		// the player.
		Play.DM.StageKey = "Stage2";
		pm.OnLeftButton();
		pm.OnRightButton();
		Assert.Equal(0f, player.rigidbody2D.velocity.x);
	}

	[Theory]
	[InlineData("GameScene/Block/Piece")]
	[InlineData("GameScene/Block/Explosion")]
	public void APieceOrAnExplosionTouchingThePlayerKillsIt(string template) {
		Play.Start();
		Play.EnterStage();
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(template), Play.Player.transform.position, Quaternion.identity);
		go.transform.parent = Play.SM.transform;
		Play.Run("wait 3");
		Assert.True(Play.SM.isDead);
	}

	[Fact]
	public void MainCameraStaysBetweenItsLimits() {
		Play.Start();
		MainCameraSetting cam = MainCameraSetting.Instance;
		cam.ChangeLimitBottom(-400f);
		// A large slide can push the camera no further than the bottom limit: -400 ends at y -4.
		cam.OnSlide(5000f);
		Play.Run("wait 60");
		Assert.Equal(-4f, cam.transform.position.y, 4);
		// A large slide the other way stops at the top limit, y 0.
		cam.OnSlide(-9000f);
		Play.Run("wait 60");
		Assert.Equal(0f, cam.transform.position.y, 4);
	}

	[Fact]
	public void SceneCreatorModesKeepCacheOrDestroyTheFormerSceneAndMakeFolderObjects() {
		Play.Start();
		SceneCreator sc = SceneCreator.Instance;
		// Mode 0 leaves the former scene in place.
		sc.CreateDirectories("SelectScene", 0);
		Assert.NotNull(Play.Find("TitleScene"));
		// Mode 2 destroys the former scene and builds GameScene with 16 Block children.
		sc.CreateDirectories("GameScene", 2);
		Play.Run("wait 1");
		Assert.Null(Play.Find("SelectScene"));
		Assert.Equal(16, Play.Find("GameScene").transform.Find("Block").childCount);
		GameObject game = Play.Find("GameScene");
		// Mode 1 with the current name keeps the cached instance.
		sc.CreateDirectories("GameScene", 1);
		Assert.Same(game, sc.nowScene);
		// Mode 1 with a new name destroys the current scene.
		sc.CreateDirectories("SelectScene", 1);
		Assert.Null(Play.Find("GameScene"));

		// A prefab two folders below the scene root loads from the whole path.
		string data = Path.Combine(Play.SaveDir, "data");
		Directory.CreateDirectory(Path.Combine(data, "Resources/Nest/A/B"));
		File.WriteAllText(Path.Combine(data, "Resources/Nest/A/B/Deep.prefab"), "- Deep\n");
		string dataPath = Application.dataPath;
		Application.dataPath = data;
		// The list names each folder before the prefab inside it.
		sc.dirList = new TextAsset { text = "Nest/A\nNest/A/B\nNest/A/B/Deep.prefab\n" };
		try {
			sc.CreateDirectories("Nest", 0);
		} finally {
			// The static constructor sets dataPath only once, so it is restored here for the tests
			// that follow.
			Application.dataPath = dataPath;
		}
		Assert.NotNull(Play.Find("Deep"));
	}

	[Fact]
	public void PowSquaresAndStopsAtItsCap() {
		Assert.Equal(1024m, VelriNex.Math.Pow(2m, 10));
		Assert.Equal(1m, VelriNex.Math.Pow(7m, 0));
		// 10^20 stops at the cap, and so does 10^64.
		Assert.Equal(999999999999999999m, VelriNex.Math.Pow(10m, 20));
		Assert.Equal(999999999999999999m, VelriNex.Math.Pow(10m, 64));
	}

	[Fact]
	public void UserAndServerFilesKeepTheFirstOfDuplicatesAndSkipShortLines() {
		Play.Start();
		// "b" has no value and ",3" has no key, so both are skipped. The second "a" is ignored,
		// and "c,4,5" keeps only 4.
		File.WriteAllText(User.confPath, "a,1\nb\na,2\n,3\nc,4,5\n");
		User.Load();
		Assert.Equal("1", User.GetData("a"));
		Assert.Equal("4", User.GetData("c"));
		Assert.False(User.HasKey("b"));
		Assert.Equal(string.Empty, User.GetData("b"));
		User.SetData("d", "6");
		User.Save();
		// The save writes one key,value line per entry, in insertion order.
		Assert.Equal("a,1\nc,4\nd,6\n", File.ReadAllText(User.confPath));

		App.confPath = Path.Combine(Play.SaveDir, "conf.txt");
		File.WriteAllText(App.confPath, "x,1\nx,2\ny\n");
		Server.SetBind();
		Assert.Equal("1", Server.GetBind("x"));
		Assert.Equal(string.Empty, Server.GetBind("y"));
	}

	[Fact]
	public void SetConfigPicksTheTestOrTheReleasePaths() {
		// The first argument alone chooses between the Test and Release path.
		Global.SetConfig(true, true, false);
		Assert.Equal("http://api.example/spapp_gp/develop/Test/Common", Global.SC);
		Assert.Equal("http://api.example/spapp_gp/develop/Test/Android", Global.SP);
		Global.SetConfig(false, true, false);
		Assert.Equal("http://api.example/spapp_gp/develop/Release/Common", Global.SC);
		Assert.Equal("http://api.example/spapp_gp/develop/Release/Android", Global.SP);
	}

	[Fact]
	public void EncryptRJ256DecryptsWithA256BitRijndaelBlock() {
		string key = "0123456789abcdef0123456789abcdef", iv = "fedcba9876543210fedcba9876543210";
		byte[] data = Convert.FromBase64String(ServerManager.EncryptRJ256(key, iv, "device-id"));
		// Nine bytes of text pad to one 32-byte block.
		Assert.Equal(32, data.Length);
		RijndaelManaged r = new RijndaelManaged { KeySize = 256, BlockSize = 256, Mode = CipherMode.CBC, Padding = PaddingMode.PKCS7 };
		byte[] plain = r.CreateDecryptor(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(iv)).TransformFinalBlock(data, 0, data.Length);
		Assert.Equal("device-id", Encoding.UTF8.GetString(plain));
	}

	[Fact]
	public void GetSpriteLoadsFromTheSaveFolderAndAMissingFileReturnsToTitleUnless999() {
		Play.Start();
		File.Copy(Path.Combine(Application.dataPath, "Resources/GameScene/Block/block.png"), Path.Combine(Play.SaveDir, "b.png"));
		Sprite s = Util.GetSprite("b.png", Util.center);
		Assert.Equal(40f, s.rect.width);
		// A missing file whose name holds 999 returns null but keeps CommonScene.
		Assert.Null(Util.GetSprite("icon999.png", Util.center));
		Assert.NotNull(Play.Find("CommonScene"));
		// Passing false likewise keeps the scene.
		Assert.Null(Util.GetSprite("none.png", Util.center, false));
		Assert.NotNull(Play.Find("CommonScene"));
		// With the default argument, a missing file also removes CommonScene.
		Assert.Null(Util.GetSprite("none.png", Util.center));
		Assert.Null(Play.Find("CommonScene"));
	}
}
