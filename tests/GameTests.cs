/*
 * Drives the game end to end under xUnit. Each test gives Launch a fresh temporary folder seeded
 * with saved preferences and builds the scene there. It then steps the scene with text commands
 * through Run or MainScene.Wait, and checks the status strings, scene objects, saved preferences
 * and cloud values that result. Run fails a test as soon as any status contains "error", so tests
 * that expect a rejection call MainScene.Command directly. Under, Items, Place and CarOnRunnerSide
 * find and move track items relative to the runner through PlayerController.instance, so they only
 * work after Launch has built a scene.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one scene per process.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

// Each test builds MainScene through the example and plays it with the example's commands.
public class GameTests
{
	/// <summary>
	/// Each read goes back to the singleton, so after a second Launch it gives the newly built
	/// scene's runner.
	/// </summary>
	static PlayerController Player { get { return PlayerController.instance; } }
	/// <summary>
	/// The tests expect 1 while a run is under way and -1 once it has ended.
	/// </summary>
	static int Running { get { return MainController.instance.gameIsRunning; } }

	// A new install whose saved values are mPrefs ("key=value").
	static string Launch (params string[] mPrefs)
	{
		// A new GUID folder for each launch keeps saved files from one test out of the next.
		string tempDir = Path.Combine (Path.GetTempPath (), "game-tests", Guid.NewGuid ().ToString ("N"));
		Directory.CreateDirectory (tempDir);
		// The prefs file holds one tab-separated pair per line, so "World=0" becomes "World\t0".
		// Every '=' is replaced, so a value cannot itself contain '='.
		File.WriteAllLines (Path.Combine (tempDir, "PlayerPrefs.txt"), mPrefs.Select (tempPref => tempPref.Replace ('=', '\t')));
		// Cleared before Build, so the new scene sees no ready video or banner left by an earlier
		// test; tests that need a ready video set it after Launch.
		Ads.videoReady = Ads.bannerShown = false;
		MainScene.Build (tempDir);
		// Lets the scene's start-up run before the first command.
		MainScene.Wait (0.1f);
		return tempDir;
	}

	static string Run (params string[] mCommands)
	{
		// Stays null if no commands are given; otherwise it ends as the last command's status.
		string tempStatus = null;
		foreach (string tempCommand in mCommands) {
			tempStatus = MainScene.Command (tempCommand);
			// Every intermediate status is checked, not only the last one.
			Assert.DoesNotContain ("error", tempStatus);
		}
		return tempStatus;
	}

	static List<Transform> Under (Transform mParent)
	{
		List<Transform> tempList = new List<Transform> ();
		// Depth-first: each child is followed by all of its descendants before its next sibling.
		foreach (Transform tempChild in Enumerable.Range (0, mParent.childCount).Select (mParent.GetChild)) {
			tempList.Add (tempChild);
			tempList.AddRange (Under (tempChild));
		}
		return tempList;
	}

	static List<BlockManager> Items (string mTag)
	{
		return Under (Player.groundParent.transform).Where (tempItem => tempItem.tag == mTag).Select (tempItem => tempItem.GetComponent<BlockManager> ()).ToList ();
	}

	// Puts the item beside the runner, on its side (1) or the other (-1), and plays one frame.
	static void Place (BlockManager mItem, int mSide)
	{
		Transform tempStick = Player.stickObject.transform;
		mItem.transform.SetParent (tempStick.parent, false);
		// The runner's y sign gives its side, and mSide keeps or flips it. For example, with the
		// runner at y -0.05, a Stone with mSide 1 goes to -0.5 and with -1 to +0.5; other items
		// sit 0.05 from the axis.
		float tempY = Math.Sign (tempStick.localPosition.y) * mSide * (mItem.tag == "Stone" ? 0.5f : 0.05f);
		// Same parent and z as the runner, so the two overlap along the track during the frame
		// played next.
		mItem.transform.localPosition = new Vector3 (0, tempY, tempStick.localPosition.z);
		MainScene.Wait (MainScene.frameTime);
	}

	static BlockManager CarOnRunnerSide ()
	{
		// First throws if no car shares the sign of the runner's y.
		return Items ("Car").First (tempCar => Math.Sign (tempCar.transform.localPosition.y) == Math.Sign (Player.stickObject.transform.localPosition.y));
	}

	[Fact]
	public void LaunchSetsUpTheFirstPlayOnce ()
	{
		Launch ();
		GlobalGameHelper tempHelper = GlobalGameHelper.instance;
		Assert.Equal (1, PlayerPrefs.GetInt ("World"));
		Assert.Equal (1, PlayerPrefs.GetInt ("WorldMax"));
		Assert.Equal (tempHelper.colors [GlobalGameHelper.colorId], Player.bgPanel0.GetComponent<UnityEngine.UI.Image> ().color);
		// 1920 / 1080 * 1024 is about 1820.44, compared to two decimals.
		Assert.Equal (1920f / 1080 * 1024, GlobalGameHelper._uiHeight, 2);
		// Angles are compared as F2 strings, so float error below 0.005 does not matter.
		Assert.Equal (new Vector3 (30, 180, 0).ToString (), Camera.main.transform.localEulerAngles.ToString ());
		// Puts the camera off its set angle to check that SetCamera restores 30, 180, 0.
		Camera.main.transform.localEulerAngles = new Vector3 (10, 0, 0);
		GlobalGameHelper.SetCamera ();
		Assert.Equal (new Vector3 (30, 180, 0).ToString (), Camera.main.transform.localEulerAngles.ToString ());

		Launch ();
		// A second launch keeps the same helper instance.
		Assert.Same (tempHelper, GlobalGameHelper.instance);
		Assert.True (Player);
	}

	[Fact]
	public void EndlessRunCountsUpAndEndsOutOfBounds ()
	{
		Launch ("PlayTimes=1", "World=0");
		Run ("start", "tap", "wait 0.1", "powerup", "wait 1", "tap", "wait 4");
		Assert.True (ScoreManager.instance.Score > 0);
		Assert.Equal (ScoreManager.instance.Score.ToString (), Player.scoreTxt.text);
		// The run has ended with the runner fallen below z -15, out of bounds.
		Assert.Equal (-1, Running);
		Assert.True (Player.stickObject.transform.localPosition.z < -15);
	}

	[Fact]
	public void LevelRunLaysOutItsSeedAndEndsAtTheCliff ()
	{
		Launch ();
		Run ("start", "wait 0.1");
		Assert.Equal ("01-01", Player.levelTxt.text);
		// The text counts stones left: 10 on the upper side plus 11 on the lower side makes 21.
		Assert.Equal ("21", Player.scoreTxt.text);
		List<BlockManager> tempStones = Items ("Stone");
		Assert.Equal (10, tempStones.Count (tempStone => tempStone.transform.localPosition.y > 0));
		Assert.Equal (11, tempStones.Count (tempStone => tempStone.transform.localPosition.y < 0));
		// Names plus world positions of the whole track; a second launch must match them exactly,
		// so the layout is fixed for the level.
		string tempTrack = string.Join (";", Under (Player.groundParent.transform).Select (tempItem => tempItem.name + tempItem.position));

		Launch ();
		Run ("start", "wait 0.1");
		Assert.Equal (tempTrack, string.Join (";", Under (Player.groundParent.transform).Select (tempItem => tempItem.name + tempItem.position)));

		HashSet<BlockManager> tempCars = new HashSet<BlockManager> (Items ("Car"));
		Run ("tap", "wait 0.1", "powerup");
		HashSet<Transform> tempSegments = new HashSet<Transform> ();
		// At most 600 frames; the loop stops early once the run is no longer 1.
		for (int i = 0; i < 600 && Running == 1; i ++) {
			tempSegments.Add (Player.stickObject.transform.parent);
			// Lower-side cars stream in at the first segment's rear edge.
			foreach (BlockManager tempCar in Items ("Car").Where (tempItem => tempCars.Add (tempItem) && tempItem.transform.localPosition.y < 0)) {
				Assert.True (Math.Abs (tempCar.transform.localPosition.z + tempCar.transform.parent.Find ("Floor").localScale.z / 2) < 1);
			}
			Vector3 tempStick = Player.stickObject.transform.position, tempCamera = Camera.main.transform.position;
			// The camera trails the runner by 10.6 along z, to three decimals.
			Assert.Equal (tempStick.z - 10.6f, tempCamera.z, 3);
			MainScene.Wait (MainScene.frameTime);
		}
		Assert.Equal (-1, Running);
		Assert.True (tempSegments.Count > 1);
		// Among the segment's cliffs, the end one is picked by its material's blue channel being
		// 1.
		Transform tempCliff = Under (Player.stickObject.transform.parent).First (tempItem => tempItem.name == "Cliff(Clone)" && tempItem.GetComponent<MeshRenderer> ().material.color.b == 1);
		Assert.True (Player.stickObject.transform.localPosition.z >= tempCliff.localPosition.z);

		// Level 3's first segment is shorter than the stones' lead, so they start 12 units along
		// the track, in the second segment.
		Launch ("LevelData_1=3,3,0");
		Run ("start", "wait 0.1");
		Transform tempFirst = Player.groundParent.transform.GetChild (0), tempSecond = Player.groundParent.transform.GetChild (1);
		// A segment's local z is measured from its centre. With a first floor 8 long and a second
		// 10 long, 12 - 8 - 5 = -1: 4 units past the second segment's rear edge at -5.
		float tempStart = 12 - tempFirst.Find ("Floor").localScale.z - tempSecond.Find ("Floor").localScale.z / 2;
		Assert.Equal (tempStart, Items ("Stone").Where (tempStone => tempStone.transform.parent == tempSecond).Min (tempStone => tempStone.transform.localPosition.z), 3);
	}

	[Fact]
	public void FirstTapLeavesTheReadyStateAndEveryTapFlips ()
	{
		Launch ();
		// The trailing space ends the value, so "pages=2 " cannot match "pages=2,7 ".
		Assert.Contains ("running=2 ", Run ("start"));
		string tempStatus = Run ("tap");
		Assert.Contains ("running=1 ", tempStatus);
		Assert.Contains ("pages=2 ", tempStatus);
		Assert.Contains (" under ", tempStatus);
		Assert.Contains ("trigger=Run music=gameMusic", tempStatus);
		// The second tap moves the runner to the top side.
		Assert.Contains ("top", Run ("tap"));
	}

	[Fact]
	public void StoneOnTheRunnersSideScoresAndGoes ()
	{
		Launch ();
		Run ("start", "tap", "wait 0.1");
		List<BlockManager> tempStones = Items ("Stone");
		int tempScore = ScoreManager.instance.Score;
		// A stone on the side away from the runner neither scores nor goes.
		Place (tempStones [0], -1);
		Assert.Equal (tempScore, ScoreManager.instance.Score);
		Place (tempStones [1], 1);
		Assert.Equal (tempScore + 1, ScoreManager.instance.Score);
		Assert.Equal ((20 - tempScore).ToString (), Player.scoreTxt.text);
		// The scored stone is destroyed, so it tests false, while the other one still exists.
		Assert.False (tempStones [1]);
		Assert.True (tempStones [0]);
	}

	[Fact]
	public void LevelWonSavesTheNextLevelAndBacksUp ()
	{
		Launch ();
		Run ("start", "tap", "wait 0.1");
		// One point short of the 21 stones, so the next stone wins level 1.
		ScoreManager.instance.Score = 20;
		Place (Items ("Stone") [0], 1);
		Assert.Equal (-1, Running);
		Assert.Equal (new int[] { 2, 2, 0 }, GlobalHelper.LevelDataRead (1));
		Assert.Equal (1, PlayerPrefs.GetInt ("TotalLevel"));
		Assert.Equal (1, GlobalGameHelper.submitLevel);
		Assert.Equal (1, Leaderboards.best ["u1.2"]);
		Assert.Equal ("1,2,", CloudStore.GetString ("WorldLevelData"));
		Assert.Equal ("gameOverSuccess", SoundManager.instance.soundSource.lastOneShot.name);
	}

	[Fact]
	public void CarOnTheRunnersSideEndsTheRun ()
	{
		string tempDir = Launch ("PlayTimes=50", "World=1");
		Run ("start", "tap", "wait 0.1");
		// Writes a saved run so the check below can show that losing empties it.
		File.WriteAllText (Path.Combine (tempDir, "LevelWorld_1.txt"), "saved run");
		Place (CarOnRunnerSide (), 1);
		Assert.Equal (-1, Running);
		Assert.Equal ("gameOver", SoundManager.instance.soundSource.lastOneShot.name);
		Assert.Equal (string.Empty, File.ReadAllText (Path.Combine (tempDir, "LevelWorld_1.txt")));
		// 1.5 s after the hit, the status shows the Hit trigger, with music and the banner off.
		Assert.Contains ("trigger=Hit music=none banner=off", Run ("wait 1.5"));
		Assert.Contains ("pages=1 ", Run ("wait 0.1"));
		// Each play adds one to PlayTimes.
		Assert.Equal (51, PlayerPrefs.GetInt ("PlayTimes"));
		Assert.Contains ("banner=on", Run ("start"));
	}

	[Fact]
	public void ShieldLetsCarsPassForTenSeconds ()
	{
		Launch ();
		// "hint 3" stores 3 in HintTotal, and the powerup swaps the hint button's image to
		// SpeedFast.
		Run ("start", "tap", "wait 0.1", "hint 3", "powerup");
		Assert.Equal ("SpeedFast", Player.hintBtn.transform.Find ("Image").GetComponent<UnityEngine.UI.Image> ().sprite.name);
		Assert.Equal (3, PlayerPrefs.GetInt ("HintTotal"));
		Place (CarOnRunnerSide (), 1);
		Assert.Equal (1, Running);
		// A second powerup is rejected while the first is active.
		Assert.StartsWith ("error", MainScene.Command ("powerup"));
		// After ten seconds the effect is gone: item status 0, the status icon is hidden and the
		// hint button is enabled again.
		MainScene.Wait (10);
		Assert.Equal (0, Player.stickObject.GetComponent<BlockManager> ().itemStatus);
		Assert.False (Player.stickObject.transform.Find ("Status").GetChild (0).gameObject.activeSelf);
		Assert.True (Player.hintBtn.enabled);
	}

	[Fact]
	public void ContinueOfferedAfterALossResumesTheRun ()
	{
		Launch ("PlayTimes=6", "World=0");
		Ads.videoReady = true;
		Run ("start", "tap", "wait 0.2");
		// Continue is rejected before any loss.
		Assert.StartsWith ("error", MainScene.Command ("continue"));
		ScoreManager.instance.Score = 10;
		BlockManager tempCar = CarOnRunnerSide ();
		Place (tempCar, 1);
		// 1.1 s after the hit, page 3 shows the continue offer.
		Assert.Contains ("pages=3 ", Run ("wait 1.1"));
		Assert.Contains ("running=3 ", Run ("continue"));
		// The car that was hit is marked -1, and the runner restarts at z -5 on the upper side.
		Assert.Equal (-1, tempCar.itemStatus);
		Assert.Equal (new Vector3 (0, 0.05f, -5).ToString (), Player.stickObject.transform.localPosition.ToString ());
		Assert.Contains ("running=1 ", Run ("tap"));
		Assert.True (SoundManager.instance.IsMusicOn ());
	}

	[Fact]
	public void HelpShowsForTheFirstPlays ()
	{
		Launch ("PlayTimes=5", "World=1");
		// Five earlier plays still show help page 7 next to page 2; six do not.
		Assert.Contains ("pages=2,7 ", Run ("start"));
		Launch ("PlayTimes=6", "World=1");
		Assert.Contains ("pages=2 ", Run ("start"));
	}

	[Fact]
	public void RunnerIsTheChosenOrARandomUnlockedCharacter ()
	{
		Launch ("PlayTimes=1", "World=1", "StickId=3");
		Run ("start");
		Assert.Equal ("Stick_3(Clone)", Player.stickObject.transform.Find ("Body").GetChild (0).name);

		// StickId -1 takes its body from the unlocked list; the three starts are expected to give
		// each of its three bodies.
		Launch ("PlayTimes=1", "World=1", "StickId=-1", "StickUnlocked=,0,4,5,");
		HashSet<string> tempBodies = new HashSet<string> ();
		for (int i = 0; i < 3; i ++) {
			Run ("start");
			tempBodies.Add (Player.stickObject.transform.Find ("Body").GetChild (0).name);
			// Ends each run directly through the GameOver coroutine, then waits 2 s so the next
			// start is accepted.
			Player.StartCoroutine (Player.GameOver ());
			MainScene.Wait (2);
		}
		Assert.Equal (new HashSet<string> { "Stick_0(Clone)", "Stick_4(Clone)", "Stick_5(Clone)" }, tempBodies);
	}

	[Fact]
	public void MatchPlaysAgainstAPeerOverUdp ()
	{
		Launch ("PlayTimes=1", "World=1");
		// Port 0 lets the system pick a free loopback port; the 5000 ms timeout fails a missing
		// message instead of hanging.
		using (UdpClient tempPeer = new UdpClient (new IPEndPoint (IPAddress.Loopback, 0))) {
			tempPeer.Client.ReceiveTimeout = 5000;
			IPEndPoint tempGame = null;
			// These messages are ASCII, so the character count equals the UTF-8 byte count.
			void Send (string mMessage) => tempPeer.Send (Encoding.UTF8.GetBytes (mMessage), mMessage.Length, tempGame);
			string Receive (string mKind)
			{
				string tempMessage;
				do {
					// Receive fills tempGame with the game's endpoint, so Send works only after a
					// first Receive.
					tempMessage = Encoding.UTF8.GetString (tempPeer.Receive (ref tempGame));
				} while (!tempMessage.StartsWith (mKind));
				return tempMessage;
			}

			Run ("match 0 127.0.0.1 " + ((IPEndPoint)tempPeer.Client.LocalEndPoint).Port, "wait 0.1");
			Receive ("hello ");
			Send ("hello 7");
			Assert.Contains ("running=1 score=0 level=- ", Run ("wait 0.1", "powerup"));
			Assert.Equal (1, PlayerP2PNet.gameStatus);

			List<BlockManager> tempStones = Items ("Stone");
			// The peer reports its score of 4 along with a stone's tag, and the game removes that
			// stone locally.
			Send ("score 4 " + tempStones [0].itemTag);
			Assert.Contains ("peerScore=4", Run ("wait 0.1"));
			Assert.False (tempStones [0]);
			Place (tempStones [1], 1);
			// Scoring a stone locally sends this player's score and the stone's tag.
			Assert.Equal ("score 1 " + tempStones [1].itemTag, Receive ("score"));

			Send ("over");
			Assert.Contains ("running=-1 ", Run ("wait 0.1"));
			// 1.6 s after the peer's "over", the match result shows this side as the winner.
			Assert.Contains ("match=0 won=1", Run ("wait 1.6"));
			Assert.Equal ("gameOverSuccess", SoundManager.instance.soundSource.lastOneShot.name);
		}
	}

	[Fact]
	public void RestoreMergesTheCloudIntoLocalProgress ()
	{
		Launch ("PlayTimes=1", "WorldMax=1", "StickUnlocked=,0,2,", "LevelData_0=1,3,0", "LevelData_1=4,4,0");
		CloudStore.SetString ("StickUnlocked", ",0,5,12,");
		CloudStore.SetString ("WorldMax", "2");
		CloudStore.SetString ("WorldLevelData", "2,2,6,9,");
		GlobalGameHelper.GameDataBackUpRestore ();
		// Local entries come first, then cloud entries not yet present.
		Assert.Equal (",0,2,5,12,", PlayerPrefs.GetString ("StickUnlocked"));
		// The cloud's 2 is kept over the local 1.
		Assert.Equal (2, PlayerPrefs.GetInt ("WorldMax"));
		Assert.Equal (new int[] { 1, 3, 0 }, GlobalHelper.LevelDataRead (0));
		Assert.Equal (new int[] { 4, 4, 0 }, GlobalHelper.LevelDataRead (1));
		Assert.Equal (new int[] { 1, 6, 0 }, GlobalHelper.LevelDataRead (2));
		// The test expects 10 in TotalLevel.
		Assert.Equal (2 + 3 + 5, PlayerPrefs.GetInt ("TotalLevel"));

		PlayerPrefs.SetString ("StickUnlocked", ",0,7,");
		PlayerPrefs.SetInt ("WorldMax", 1);
		GlobalGameHelper.GameDataBackUp (0);
		GlobalGameHelper.GameDataBackUp (1);
		// The backup keeps local ",0,7," and adds the cloud's 5 and 12 after it.
		Assert.Equal (",0,7,5,12,", CloudStore.GetString ("StickUnlocked"));
		// A lower local WorldMax leaves the cloud's 2 alone; the higher 3 below replaces it.
		Assert.Equal ("2", CloudStore.GetString ("WorldMax"));
		PlayerPrefs.SetInt ("WorldMax", 3);
		GlobalGameHelper.GameDataBackUp (1);
		Assert.Equal ("3", CloudStore.GetString ("WorldMax"));
	}

	[Fact]
	public void LevelDataDefaultsAndRoundTrip ()
	{
		Launch ();
		// A level with no saved data reads as 1, 1, 0.
		Assert.Equal (new int[] { 1, 1, 0 }, GlobalHelper.LevelDataRead (5));
		GlobalHelper.LevelDataSet (5, 3, 7, 2, true);
		Assert.Equal (new int[] { 3, 7, 2 }, GlobalHelper.LevelDataRead (5));
	}

	[Fact]
	public void MarketAndTextureRules ()
	{
		Application.platform = RuntimePlatform.Android;
		Assert.Contains ("play.google.com", GlobalGameHelper.MarketUrl (0));
		Application.platform = RuntimePlatform.IPhonePlayer;
		Assert.Contains ("itunes.apple.com", GlobalGameHelper.MarketUrl (0));
		Application.platform = RuntimePlatform.LinuxPlayer;
		// Each input maps to the texture type at the same position in the expected array.
		Assert.Equal (new int[] { 0, 1, 2, 3, 1, 3, 0 }, new int[] { 0, 5, -1, 11, 12, 1, 13 }.Select (GlobalGameHelper.blockTextureType));

		Launch ();
		Run ("start");
		// A second start is rejected while the first is in progress.
		Assert.StartsWith ("error", MainScene.Command ("start"));
		MainScene.Wait (5 * MainScene.frameTime);
		// Five frames later, the button click flag is back to 0.
		Assert.Equal (0, GlobalGameHelper.btnClicked);
	}

	[Fact]
	public void IconRunsAtSpeedFive ()
	{
		Launch ();
		GameObject tempIcon = new GameObject ("Icon");
		tempIcon.AddComponent<Animator> ();
		tempIcon.AddComponent<IconController> ();
		// One frame lets IconController run on the bare object, which sets the Animator's Speed_f
		// to 5.
		MainScene.Wait (MainScene.frameTime);
		Assert.Equal (5f, tempIcon.GetComponent<Animator> ().GetFloat ("Speed_f"));
	}
}
