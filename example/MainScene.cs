// The host's part of the game: builds MainScene in code, with the objects, prefabs and inspector
// values that the scene file would hold (blank placeholders for all art), plays its frames at a
// fixed frame time and carries out the typed commands, one status line after each.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class MainScene
{
	/// <summary>
	/// Length of every frame the host plays, in seconds; Wait counts spans of time in these frames.
	/// </summary>
	public const float frameTime = 1f / 60;
	/// <summary>
	/// Inactive holder for the prefabs: the stub's frame loop skips objects not active in
	/// hierarchy, so nothing under it gets Start, Update or trigger calls, while Instantiate's
	/// clones go to the root and come out active.
	/// </summary>
	private static GameObject prefabs;

	// DATA_DIR is persistentDataPath; the cloud folder is GAME_CLOUD_DIR, else DATA_DIR/cloud.
	public static void Build (string mDataDir)
	{
		// Makes float.Parse in the wait command and the numbers of the status line use a dot as
		// the decimal sign, whatever the machine's locale.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Directory.CreateDirectory (mDataDir);
		// Must come before any script touches PlayerPrefs, which reloads from this folder whenever
		// the path changes and drops values not yet saved.
		Application.persistentDataPath = mDataDir;
		CloudStore.folder = Environment.GetEnvironmentVariable ("GAME_CLOUD_DIR") ?? Path.Combine (mDataDir, "cloud");
		// Here the load destroys at once every root object not kept across loads, so it has to
		// come before the objects below are built, or it would wipe them.
		SceneManager.LoadScene ("MainScene");

		prefabs = new GameObject ("Prefabs");
		prefabs.SetActive (false);

		// AddComponent on an active object runs a MonoBehaviour's Awake at once, before the fields
		// set below; Start waits for the first RunFrame, when every field is filled.
		GlobalGameHelper tempHelper = new GameObject ("GlobalGameHelper").AddComponent<GlobalGameHelper> ();
		tempHelper.colors = new Color[] { new Color (0.16f, 0.5f, 0.73f), new Color (0.9f, 0.49f, 0.13f) };

		GameObject tempCamera = new GameObject ("Main Camera");
		tempCamera.tag = "MainCamera";

		PlayerController tempPlayer = new GameObject ("PlayerController").AddComponent<PlayerController> ();
		tempPlayer.gameCameraMain = tempCamera.AddComponent<Camera> ();
		tempPlayer.scoreTxt = Ui<Text> ("Score");
		tempPlayer.levelTxt = Ui<Text> ("Level");
		tempPlayer.hintTotalText = Ui<Text> ("HintTotal");
		tempPlayer.helpText = Ui<Text> ("HelpText");
		tempPlayer.hintStorePanel = new GameObject ("HintStorePanel");
		tempPlayer.hintCoinBar = Ui<Image> ("HintCoinBar");
		tempPlayer.hintVideoBar = Ui<Image> ("HintVideoBar");
		tempPlayer.hintStoreBar = Ui<Image> ("HintStoreBar");
		tempPlayer.helpFinger = Ui<Image> ("HelpFinger");
		tempPlayer.bgPanel0 = Ui<Image> ("BgPanel0").gameObject;
		tempPlayer.bgPanel1 = new GameObject ("BgPanel1");
		tempPlayer.hintBtn = Ui<Button> ("HintBtn");
		// Button.image reads the button's own Image, which would be null without this line.
		tempPlayer.hintBtn.gameObject.AddComponent<Image> ();
		Child (tempPlayer.hintBtn.gameObject, "Image").AddComponent<Image> ();
		tempPlayer.groundParent = new GameObject ("Ground");
		tempPlayer.gameStartTrees = new GameObject[0];
		tempPlayer.levelTreesPrefab = new GameObject[0];
		tempPlayer.blockColors = new Color[0];

		// The runner and car models stand above their pivot and are turned upside down on the
		// underside, so their triggers touch only what is on their own side of the track.
		tempPlayer.stickPrefab = Prefab ("Stick", "Player", 0.5f, 0.4f);
		// Status reads the Animator of this child's first child, so the name Body has to stay.
		Child (tempPlayer.stickPrefab, "Body");
		GameObject tempShield = Child (Child (tempPlayer.stickPrefab, "Status"), "Shield");
		tempShield.AddComponent<MeshRenderer> ();
		tempShield.SetActive (false);
		tempPlayer.planetPrefab = Prefab ("Area");
		Child (tempPlayer.planetPrefab, "Floor");
		tempPlayer.planetPrefab2 = Prefab ("Cliff");
		tempPlayer.planetPrefab2.AddComponent<MeshRenderer> ();
		// With the runner and a stone at one unturned pivot, the trigger centres are 0.5 apart and
		// the radii add to 0.7, so they touch.
		tempPlayer.stonePrefab = Prefab ("Stone", "Stone", 0f, 0.3f);
		// Tagged Car rather than Stone, so BlockManager's touch rule ends a running game on
		// contact unless the runner's itemStatus is 1. Both triggers sit 0.5 up with radius 0.4,
		// so pivots at one height meet when closer than 0.8.
		tempPlayer.blockPrefab = Prefab ("Car", "Car", 0.5f, 0.4f);
		tempPlayer.carPrefabs = new GameObject[] { Prefab ("Car_0"), Prefab ("Car_1"), Prefab ("Car_2") };
		tempPlayer.stoneEffectPrefab = Prefab ("StoneEffect").AddComponent<ParticleSystem> ();

		MainController tempMain = new GameObject ("MainController").AddComponent<MainController> ();
		// Twelve pages, Page0 to Page11, so every page id up to 11 that MainController uses has an
		// object; all start active until MainController's Start hides them.
		tempMain.gamePages = Enumerable.Range (0, 12).Select (i => new GameObject ("Page" + i)).ToArray ();
		new GameObject ("ScoreManager").AddComponent<ScoreManager> ();
		SoundManager tempSound = new GameObject ("SoundManager").AddComponent<SoundManager> ();
		tempSound.tapAudio = new AudioClip { name = "tap" };
		tempSound.gameOver = new AudioClip { name = "gameOver" };
		tempSound.gameOverSuccess = new AudioClip { name = "gameOverSuccess" };
		tempSound.beginMusic = new AudioClip { name = "beginMusic" };
		tempSound.gameMusic = new AudioClip { name = "gameMusic" };
		new GameObject ("PlayerP2PNet").AddComponent<PlayerP2PNet> ();
		GameObject tempIcon = new GameObject ("Icon");
		tempIcon.AddComponent<Animator> ();
		tempIcon.AddComponent<IconController> ();

		// One frame runs every script's Start, MainController's included, which hides all pages
		// and shows page 1, before the first status line is printed.
		Host.RunFrame (frameTime);
	}

	private static T Ui<T> (string mName) where T : Component, new()
	{
		return new GameObject (mName).AddComponent<T> ();
	}

	private static GameObject Child (GameObject mParent, string mName)
	{
		GameObject tempChild = new GameObject (mName);
		tempChild.transform.SetParent (mParent.transform, false);
		return tempChild;
	}

	// Prefabs wait under an inactive holder, out of the running scene.
	private static GameObject Prefab (string mName, string mTag = null, float mTriggerY = 0f, float mTriggerRadius = 0f)
	{
		GameObject tempPrefab = Child (prefabs, mName);
		// Only a tagged prefab gets BlockManager and a sphere trigger; mTriggerY lifts the
		// trigger's centre above the pivot.
		if (mTag != null) {
			tempPrefab.tag = mTag;
			tempPrefab.AddComponent<BlockManager> ();
			SphereCollider tempTrigger = tempPrefab.AddComponent<SphereCollider> ();
			tempTrigger.center = new Vector3 (0, mTriggerY, 0);
			tempTrigger.radius = mTriggerRadius;
		}
		return tempPrefab;
	}

	public static void Wait (float mSeconds)
	{
		// Frames are rounded to the nearest count: 0.5 s gives 30 frames, 0.005 s rounds 0.3 down
		// to none, and a negative span plays nothing.
		for (int i = (int)Math.Round (mSeconds / frameTime); i > 0; i --) {
			Host.RunFrame (frameTime);
		}
	}

	public static string Command (string mLine)
	{
		// A blank line gives no arguments and falls to the default case, which returns the error
		// line.
		string[] tempArgs = mLine.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		PlayerController tempPlayer = PlayerController.instance;
		// The three button commands are refused while GlobalGameHelper.btnClicked is above 0,
		// before any of them runs.
		bool tempIsButton = tempArgs.Length > 0 && (tempArgs [0] == "start" || tempArgs [0] == "continue" || tempArgs [0] == "powerup");
		if (tempIsButton && GlobalGameHelper.btnClicked > 0) {
			return "error: the buttons are cooling down";
		}
		try {
			switch (tempArgs.Length > 0 ? tempArgs [0] : string.Empty) {
			case "start":
				// Outside a match, start sets gameMode to 0; while a match runs, it keeps the mode
				// that the match set.
				if (PlayerP2PNet.gameStatus == 0) {
					tempPlayer.gameMode = 0;
				}
				tempPlayer.GameStart ();
				break;
			case "tap":
				tempPlayer.GameOneTap ();
				break;
			case "wait":
				Wait (float.Parse (tempArgs [1]));
				break;
			case "continue":
				if (!MainController.instance.gamePages [3].activeSelf) {
					return "error: no continue is offered";
				}
				tempPlayer.GameRestart ();
				break;
			case "powerup":
				if (MainController.instance.gameIsRunning < 1 || !tempPlayer.hintBtn.enabled) {
					return "error: the power-up button is not ready";
				}
				tempPlayer.StartCoroutine (tempPlayer.GamePowerUp ());
				break;
			case "hint":
				tempPlayer.AddHint (int.Parse (tempArgs [1]));
				break;
			case "match":
				PlayerP2PNet.instance.GameMatch (int.Parse (tempArgs [1]), tempArgs [2], int.Parse (tempArgs [3]));
				break;
			default:
				return "error: unknown command '" + mLine.Trim () + "' (start, tap, wait S, continue, powerup, hint N, match LOCALPORT PEERHOST PEERPORT)";
			}
		} catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is SocketException || e is OverflowException) {
			return "error: " + e.Message;
		}
		return Status ();
	}

	public static string Status ()
	{
		PlayerController tempPlayer = PlayerController.instance;
		GameObject tempStick = tempPlayer.stickObject;
		string tempRunner = "none", tempTrigger = "none";
		if (tempStick) {
			// The runner counts as on top when its local y is above 0, else as under the track.
			tempRunner = tempStick.transform.position + (tempStick.transform.localPosition.y > 0 ? " top" : " under");
			tempTrigger = tempStick.transform.Find ("Body").GetChild (0).GetComponent<Animator> ().lastTrigger;
		}
		GameObject[] tempPages = MainController.instance.gamePages;
		// Level shows - when its text is blank, pages lists the indices of the active pages joined
		// by commas, and music names the clip only while it plays.
		string tempLine = string.Format ("t={0:F2} running={1} score={2} level={3} runner={4} pages={5} trigger={6} music={7} banner={8}",
			Time.time, MainController.instance.gameIsRunning, tempPlayer.scoreTxt.text, tempPlayer.levelTxt.text.Trim () == string.Empty ? "-" : tempPlayer.levelTxt.text,
			tempRunner, string.Join (",", Enumerable.Range (0, tempPages.Length).Where (i => tempPages [i].activeSelf)),
			tempTrigger == string.Empty ? "none" : tempTrigger, SoundManager.instance.IsMusicOn () ? SoundManager.instance.musicSource.clip.name : "none",
			Ads.bannerShown ? "on" : "off");
		if (tempPlayer.gameMode > 0) {
			tempLine += string.Format (" match={0} won={1} peerScore={2}", PlayerP2PNet.gameStatus, PlayerP2PNet.instance.gameOverType, PlayerP2PNet.instance.peerScore);
		}
		return tempLine;
	}
}
