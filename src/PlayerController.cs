/*
 * Runs one round of a game in which the stick object slides along a floor strip, and each tap
 * flips it to the other face of the strip and reverses its direction along z. GameStart builds the
 * round. In endless mode it is one long strip whose cars and stones GameDrawMap spawns ahead. In
 * level mode it is a chain of angled areas that GameDrawArea lays out from keys built on
 * levelSeeds. Each frame, Update moves the stick and every car and stone, hands them between
 * neighbouring areas at their ends, and starts GameOver when the stick runs off the track.
 * GameOver either offers a continue, which GameRestart later resumes, or hands control back to
 * MainController; score changes arrive through ScoreManager.ScoreUpdated, which Start hooks to
 * GameScoreUpdated.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.SceneManagement;

using Random = UnityEngine.Random;
using UnityEngine.Events;

using DG.Tweening;

public class PlayerController : MonoBehaviour {
	/// <summary>
	/// Zero is the single-player game; any higher value takes the PlayerP2PNet paths, which use the
	/// single endless strip, gate taps and movement on PlayerP2PNet.gameStatus and report stone
	/// scores.
	/// </summary>
	public int gameMode = 0;
	private int gameDrawMapId = 0;
	public Text scoreTxt;  public Text levelTxt;
	public GameObject[] gameStartTrees;
	public GameObject[] levelTreesPrefab;

	public GameObject stickPrefab;
    public GameObject planetPrefab;
    public GameObject planetPrefab2;
	public GameObject stonePrefab;
	public GameObject blockPrefab;
	public GameObject[] carPrefabs;
    public GameObject planetParent;
	public Camera gameCameraMain;
    public ParticleSystem stoneEffectPrefab;
    /// <summary>
    /// Cars spawned this round; Update walks it backwards so RemoveAt never skips an entry, and
    /// itemTag holds each car's index at the moment it was added.
    /// </summary>
    private List<BlockManager> blockMangerList = new List<BlockManager> ();
	/// <summary>
	/// Order matters here: GameDrawDestoryStone addresses a stone by its position in this list.
	/// </summary>
	private List<BlockManager> stoneMangerList = new List<BlockManager> ();

	public GameObject stickObject;
	/// <summary>
	/// Index in gameDrawAreaList of the area the stick starts on in level mode, chosen in
	/// GameDrawArea; stickLevelMapNowId then follows the stick as it crosses into neighbouring
	/// areas.
	/// </summary>
	private int stickLevelZeroMapId = 0;
	private int stickLevelMapNowId = 0;

	private int stickSpeedDirection = -1; // 1 right; -1 down
	private float stickSpeed = 1;
	/// <summary>
	/// Endless start spot; the y value puts the stick above the floor while the direction is -1 and
	/// is mirrored to -0.05 when a tap flips the direction to 1.
	/// </summary>
	private Vector3 stickZeroPos = new Vector3 (0, 0.05f, -5);
	private Vector3 stickLevelZeroPos = new Vector3 (0, 0.05f, 0);

	private int gameDrawRestartType; // 0: retry   1: again; continue
	private int gameDrawLevel;
	/// <summary>
	/// Index 0 is the upper lane, where items spawn at growing z and move toward -z; index 1 is the
	/// mirrored lower lane. gameDrawLastZ holds each lane's next spawn z, and spawning continues
	/// until it reaches gameDrawMinZ.
	/// </summary>
	private float[] gameDrawLastZ = new float[] { 0, 0 };
	/// <summary>
	/// Besides limiting spawning, gameDrawMinZ [0] is where items moving toward +z are removed and
	/// gameDrawMinZ [1] is where items moving toward -z are removed.
	/// </summary>
	private float[] gameDrawMinZ = new float[] { 20, -18 };
	/// <summary>
	/// Endless-mode bounds on the stick: passing index 0 while moving toward +z, or index 1 while
	/// moving toward -z, ends the run. GameDrawArea also puts the single strip's two cliff markers
	/// at these values.
	/// </summary>
	private float[] gameDrawMaxZ = new float[] { 8, -15 };

	/// <summary>
	/// Counter appended to each car draw's key; GameStart zeroes it before GameDrawArea so a level
	/// is rebuilt from the same sequence of key strings.
	/// </summary>
	private int gameDrawCarsTotal;
	private float gameDrawLevelLengthTotal;
	private List<GameAreaInfo> gameDrawAreaList = new List<GameAreaInfo> ();

	private int stickAreaId;

	public Color[] blockColors;
	private Texture[] blockTexture = new Texture[5];
	private int blockTextureType = 0;

	public static int levelTarget = 0; // 0 endless else level way
	public static int level = 1;
    public static int levelMax = 0;
    public static int world = 0;
    /// <summary>
    /// Attempts on the highest reached level, read and written through GlobalHelper.LevelDataRead
    /// and LevelDataSet; GameStart grants extra continues from it.
    /// </summary>
    public static int levelMaxPlayTimes = 0;
    /// <summary>
    /// Key prefix for every layout draw: world, level and GlobalGameHelper.luckyHash in level mode,
    /// or a random decimal string in single-player endless mode. Changing its format changes every
    /// generated layout.
    /// </summary>
    public string levelSeeds = string.Empty;

    public static int hintPrice = 10;

	public int gameOverType = 0;

    /// <summary>
    /// Continues earned this round; GameOver offers one while this exceeds gameContinueTotalNow,
    /// the number already used, which GameRestart increments.
    /// </summary>
    public float gameContinueTotal { get; private set; }
    public float gameContinueTotalNow { get; private set; }
    /// <summary>
    /// Starts at -2 so the first GameStart always picks a stick, even in multiplayer, where later
    /// rounds keep the previous one.
    /// </summary>
    private int stickLastId = -2;
    /// <summary>
    /// Static so they survive between rounds: they count attempts on a level other than levelMax
    /// across consecutive GameStart calls.
    /// </summary>
    private static int gameContinueLastLevelPlayTimes = 0;
    private static int gameContinueLastLevel = -1;
    /// <summary>
    /// Comma-separated unlocked ids with a leading and a trailing comma (default ",0,"), so Split
    /// yields an empty part at each end and Length - 2 ids.
    /// </summary>
    private string stickUnlocked = string.Empty;
    /// <summary>
    /// Cursor into stickRandomArray; -1 makes the first random pick build the array.
    /// </summary>
    private int stickRandomId = -1;

	public Text hintTotalText;
	public GameObject hintStorePanel;
	public Image hintCoinBar;
	public Image hintVideoBar;
	public Image hintStoreBar;
	public Button hintBtn;

	private Vector2 hintBtnStartPos;
	public static int hintIsUsed = 0;
    /// <summary>
    /// Cap on gameContinueTotal, recomputed in GameStart from the level and the attempt count.
    /// </summary>
    private int gameContinueTotalMax = 1;
    /// <summary>
    /// Seconds the GamePowerUp shield lasts; it is also the length of the button drain and shield
    /// fade tweens.
    /// </summary>
    private float gamePowerUpMaxTime = 10;

	public GameObject bgPanel0;
	public GameObject bgPanel1;
	public GameObject groundParent;
	private float bgColorTime = 0;
    private bool helpIsShowing = false;
	public string gameMode0Hash = string.Empty;
    private int helpStep = 0;
    private float helpStepOneMover = 0;
	public Image helpFinger;
	public Text helpText;
    private GameObject helpStepMark;

	private string gameSaveDataPath;

	/// <summary>
	/// Saved choice from PlayerPrefs "StickId", where -1 means a random unlocked stick each round;
	/// stickNowId holds the stick actually drawn.
	/// </summary>
	private int stickId = 0;
	public int stickNowId = 0;
	private string[] stickIdArray;
	private int[] stickRandomArray;

	/// <summary>
	/// Singleton reference; Awake keeps the first instance and Update restores the reference if it
	/// has been cleared.
	/// </summary>
	public static PlayerController instance;

	void Awake () {
		// DestroyImmediate removes a later copy of this component's GameObject at once, so only
		// the first instance stays registered.
		if (instance) {
			DestroyImmediate (gameObject);
		} else {
			instance = this;
		}
	}

	void Start () {
		bgPanel0.GetComponent<Image> ().color = GlobalGameHelper.instance.colors [GlobalGameHelper.colorId];

		hintStorePanel.transform.localScale = new Vector3 (1, 1, 1);
		hintStorePanel.gameObject.SetActive (false);

		hintBtnStartPos = hintBtn.transform.localPosition;
        // With no recorded plays, world 1 is saved as both the current and the highest world
        // before GameGetLevelData reads "World"; without it, GetInt would return 0, the endless
        // world.
        if (GlobalHelper.GetPlayTimes () < 1) {
            PlayerPrefs.SetInt ("World", 1);
            PlayerPrefs.SetInt ("WorldMax", 1);
            PlayerPrefs.Save ();
        }

        GameGetLevelData ();

		// The world must be known first, which GameGetLevelData has just set; each world gets its
		// own file.
		gameSaveDataPath = Application.persistentDataPath + "/LevelWorld_" + world.ToString () + ".txt";

        stickUnlocked = PlayerPrefs.GetString ("StickUnlocked", ",0,");
        stickIdArray = stickUnlocked.Split (',');

        // From here on, every score change reaches GameScoreUpdated.
        ScoreManager.ScoreUpdated = GameScoreUpdated;
	}

    private void GameScoreUpdated(int mScore) {
        // The first continue is earned at 10 points. Because gameContinueTotal is set back to 1 on
        // every later update, the block below yields 1 + floor((score - 5) /
        // gameContinueTotalRate), capped at gameContinueTotalMax. For example, rate 23, max 2 and
        // score 28 give 1 + 1 = 2.
        if (mScore >= 10) {
            gameContinueTotal = 1;
        }
        if (scoreTxt) {
            if (levelTarget > 0) {
                // Level mode shows the points still needed rather than the points scored.
                scoreTxt.text = (levelTarget - ScoreManager.instance.Score).ToString ();
				if (gameContinueTotal >= 1) {
                    // With the default rate of 10000 set in GameStart, this is 0 for any score
                    // below 10005, so only a raised gameContinueTotalMax with its lower rate
                    // grants more.
                    int tempNum = Mathf.FloorToInt ((mScore - 5) / gameContinueTotalRate);
					if (tempNum > 0) {
						gameContinueTotal += tempNum;
					}
					if (gameContinueTotal > gameContinueTotalMax) {
						gameContinueTotal = gameContinueTotalMax;
					}
				}
            } else {
                scoreTxt.text = mScore.ToString ();
            }

			// Reaching the target wins the level; gameOverType 1 makes GameOver record the
			// progress.
			if (levelTarget > 0 && mScore >= levelTarget) {
				gameOverType = 1;
				StartCoroutine (GameOver ());
            }
        }
    }

	public void GameGetLevelData () {
        world = PlayerPrefs.GetInt ("World");

		// Holds the current level, the highest level and the attempts on the highest level, in
		// that order; level is raised to at least 1.
		int[] levelDataArray = GlobalHelper.LevelDataRead (world);
		level = levelDataArray [0];
		levelMax = levelDataArray [1];
		levelMaxPlayTimes = levelDataArray [2];

		if (level < 1) {
			level = 1;
		}
		// Rebuilt here so that a level's layout keys depend only on world, level and luckyHash.
		levelSeeds = string.Format ("world: {0}, level {1}, packId {2} ", world, level, GlobalGameHelper.luckyHash);
    }

    public bool GameContinueCanUseCoin() {
        // Length above 3 means at least two unlocked ids, because the split counts the two empty
        // ends; coins must also cover GlobalGameHelper.coinUnit.
        if (stickIdArray.Length > 3 && GlobalHelper.GetCoins () >= GlobalGameHelper.coinUnit()) {
            return true;
        }
        return false;
    }

	public int GameGetStickId () {
        stickId = PlayerPrefs.GetInt ("StickId", 0);
        // random
        if (stickId == -1) {
            if (stickUnlocked != string.Empty) {
                if (stickIdArray.Length < 3) {
					stickNowId = stickId = 0;
                    PlayerPrefs.SetInt("StickId", 0);
                    PlayerPrefs.Save();
                } else {
                    // The index array from GlobalHelper.RandomGetArray is rebuilt when the cursor
                    // sits at its final slot and is otherwise read one entry per call; each entry
                    // indexes stickIdArray, and int.Parse turns that part into the stick id.
                    if (stickRandomId < 0 || stickRandomId >= stickRandomArray.Length - 1) {
                        stickRandomArray = GlobalHelper.RandomGetArray(1, stickIdArray.Length - 2, stickIdArray.Length - 2);
                        stickRandomId = 0;
                    } else {
                        stickRandomId++;
                    }

					stickNowId = int.Parse (stickIdArray[stickRandomArray[stickRandomId]]);
				}
            }
        } else {
			stickNowId = stickId;
        }
		return stickNowId;
    }

	/// <summary>
	/// Builds the stick from stickPrefab plus a body loaded from Resources by stickNowId, so that
	/// id must be set first. The body goes under the prefab's first child, and root motion is off
	/// so only the position writes in Update move it.
	/// </summary>
	private GameObject GameDrawOneStick () {
		GameObject tempObject = Instantiate (stickPrefab) as GameObject;
		GameObject tempObjectBody = Instantiate (Resources.Load<GameObject> ("3rd/Stick/Stick_" + string.Format ("{0:D1}", stickNowId))) as GameObject;
		tempObjectBody.transform.SetParent (tempObject.transform.GetChild (0), false);
		tempObjectBody.GetComponent<Animator> ().applyRootMotion = false;

		tempObject.transform.SetParent (groundParent.transform, false);
		// GameDrawArea may reparent this object onto a level area, so it has to exist before that
		// call.
		stickObject = tempObject;
		stickObject.transform.localPosition = stickZeroPos;
		return tempObject;
	}

	/// <summary>
	/// Follows the stick at a fixed offset only for single-player level mode when asked; every
	/// other case puts the camera at (0, 4, 0) and keeps its rotation.
	/// </summary>
	private void GameDrawCameraPos (bool mIsUpdated = false) {
		Vector3 position = gameCameraMain.transform.position;
        if (mIsUpdated && world > 0 && gameMode == 0) {
			if (stickObject) {
				position.x = stickObject.transform.position.x - 0.15f;
				position.y = stickObject.transform.position.y + 5;
				position.z = stickObject.transform.position.z - 10.6f;
            }
        } else {
            position.x = 0;
            position.y = 4;
            position.z = 0;
        }

        gameCameraMain.transform.position = position;
    }

    public void GameDrawArea () {
        gameDrawAreaList.Clear ();
        // Endless or multiplayer: one 40-unit strip at angle 0, with cliff markers at the two
        // gameDrawMaxZ bounds.
        if (world == 0 || gameMode > 0) {
            GameDrawOneArea (0, 40, gameDrawMaxZ [1], gameDrawMaxZ [0]);
        } else {
            // random
            float tempMaxNum = 100000;
            int tempStickAreaId = 0;

            // area random setting
			float tempMarginStickEnd = 2f;
            // levelTarget is 20 + level, so level 5 gives 25 + 12 = 37 units of drawn path.
            float tempLevelLength = levelTarget + 12;
			gameDrawLevelLengthTotal = tempLevelLength;

            float tempRandMin = 4f;
            float tempRandMax = 12f;

            float tempRandLength = tempRandMax - tempRandMin;
            float tempLengthSum = 0;

            int tempAreaId = 0;

            Vector3 tempPreEndPos = Vector3.zero;
            Vector3 tempEndPos = Vector3.zero;

            float tempPreAngle = 0;

			float tempPreLengthSum = 0;

            // draw angle
			float tempFrontAngleLength = 4f;

			float tempRandAngleMin = 0;
			float tempRandAngleMax = 89f;
            float tempRandAngleLength = tempRandAngleMax - tempRandAngleMin;

            float tempLength;
			float tempAngle;
			float tempLengthRaw;
			float tempAngleRad;

            float tempEndStart;
            float tempEndEnd;

			// Adds areas until the summed drawn lengths reach the level length, so the last area
			// can overshoot. For a length of 37 with draws of 8, 9, 10 and 12, the loop stops
			// after the fourth, at 39.
			while (tempLengthSum < tempLevelLength) {
                // draw
				tempLength = ((long)GlobalHelper.RandomXXHashGetCode (levelSeeds + " GameDrawArea Length " + tempAreaId) % (int)((tempMaxNum * tempRandLength)) / tempMaxNum + tempRandMin);
                
                // The first area's angle spans 0 to under 89 degrees; later areas draw 0 to under
                // 59, which is then added to the previous angle.
                if (tempAreaId == 0) {
                    tempAngle = (long)GlobalHelper.RandomXXHashGetCode (levelSeeds + " GameDrawArea Angle " + tempAreaId) % (int)((tempMaxNum * tempRandAngleLength)) / tempMaxNum;
                } else {
                    tempAngle = (long)GlobalHelper.RandomXXHashGetCode (levelSeeds + " GameDrawArea Angle " + tempAreaId) % (int)((tempMaxNum * (tempRandAngleLength - 30))) / tempMaxNum;
                }
                
				// Kept before the first and last areas are lengthened, because the stick placement
				// and the progress sums use the drawn length.
				tempLengthRaw = tempLength;

                tempLengthSum += tempLength;

                // logic
                if (tempAreaId != 0) {
                    // Wraps into the 0 to 89 range by subtracting 89; for example, a previous 70
                    // plus 30 gives 100, which becomes 11.
                    tempAngle = tempAngle + tempPreAngle;
                    if (tempAngle > tempRandAngleMax) {
                        tempAngle = tempAngle - tempRandAngleLength;
                    } else if (tempAngle < tempRandAngleMin) {
                        tempAngle = tempAngle + tempRandAngleLength;
                    }
				}

				tempAngleRad = tempAngle * Mathf.Deg2Rad;

                // 1000 means no cliff marker; GameDrawOneArea and Update both test against it.
                tempEndStart = 1000;
				tempEndEnd = 1000;

                // The first area gets a start marker and the last area an end marker, placed from
                // the centre at 4 minus half the extended length. For example, a drawn length of 8
                // is extended to 12, and the start marker sits at 4 - 6 = -2.
                if (tempAreaId == 0) {
                    tempEndStart = tempFrontAngleLength - (tempLength + tempFrontAngleLength) / 2;
                    tempLength = tempLength + tempFrontAngleLength;
                } else if (tempLengthSum >= tempLevelLength) {
					tempEndEnd = (tempLength + tempFrontAngleLength) / 2 - tempFrontAngleLength;
					tempLength = tempLength + tempFrontAngleLength;
				}

				// Angle 0 heads along +z and 90 along +x.
				tempEndPos.x = tempPreEndPos.x + tempLength * Mathf.Sin (tempAngleRad);
				tempEndPos.z = tempPreEndPos.z + tempLength * Mathf.Cos (tempAngleRad);

                // The first area is centred on the origin: its end point is halved and its start
                // is set to the mirror of that end.
                if (tempAreaId == 0){
					tempEndPos = tempEndPos / 2;
                    tempPreEndPos = tempEndPos * (-1);
                }

                GameAreaInfo tempArea = GameDrawOneArea (tempAngle, tempLength, tempEndStart, tempEndEnd);
                // Each area's pivot sits at the midpoint of its start and end, so local z on an
                // area is measured from its centre.
                tempArea.floorParent.transform.localPosition = tempPreEndPos + (tempEndPos - tempPreEndPos) / 2;

                tempArea.lengthStart = tempPreLengthSum;

				// The stick starts on the first area whose drawn span passes half the level
				// length. For a length of 37 with draws of 8, 9 and 10, the sums 8 and 17 stay
				// under 18.5, so the third area, index 2, is chosen.
				if (tempStickAreaId == 0 && tempPreLengthSum + tempLengthRaw > tempLevelLength / 2) {
					tempStickAreaId = 1;
                    stickLevelZeroMapId = (gameDrawAreaList.Count - 1);

					stickObject.transform.SetParent (gameDrawAreaList [stickLevelZeroMapId].floorParent.transform, false);
					stickObject.transform.localPosition = stickLevelZeroPos;
				}

                tempPreEndPos = tempEndPos;
                tempPreAngle = tempAngle;

				tempPreLengthSum = tempLengthSum;

                tempAreaId ++;
            }

            // Update moves this index as the stick crosses areas; it starts on the area where the
            // stick was placed.
            stickLevelMapNowId = stickLevelZeroMapId;

            // Stones add up to levelTarget and are split over the two faces; for example, 25 gives
            // 12 on top (y 0.5) and 13 below (y -0.5).
            int[] tempStoneNumList = new int[2];
			tempStoneNumList [0] = Mathf.FloorToInt (levelTarget / 2.0f);
			tempStoneNumList [1] = levelTarget - tempStoneNumList [0];

			Vector3 tempStonePos;
            GameObject tempObject;

            for (int i_area = 0; i_area < 2; i_area ++) {
				tempAreaId = 0;

                // Both rows start 10 units (4 + 5 + 1) past the first area's -length2 end. While
                // that point lies beyond an area's length2, it is moved into the next area's
                // frame; the code treats local z on each area as running from -length2 to length2.
                tempLength = (-gameDrawAreaList [tempAreaId].length2) + tempFrontAngleLength + 5 + tempMarginStickEnd / 2;
                tempLengthSum = 0;
                while (tempLength > gameDrawAreaList [tempAreaId].length2) {
                    tempLength = tempLength - gameDrawAreaList [tempAreaId].length2 - gameDrawAreaList [tempAreaId + 1].length2;
                    tempAreaId ++;
                }

				tempStonePos = Vector3.zero;
                if (i_area == 0) {
                    tempStonePos.y = 0.5f;
                } else {
                    tempStonePos.y = -0.5f;
                }

                for (int i_stone = 0; i_stone < tempStoneNumList [i_area]; i_stone ++) {
                    // Stones are 2 units apart. A step past an area's far end is rebased into the
                    // next area by subtracting the old and the new length2; for example, z 7 on an
                    // area with length2 6 lands 1 past the next area's start.
                    tempLengthSum = tempLength + tempMarginStickEnd;
                    if (tempLengthSum > gameDrawAreaList [tempAreaId].length2) {
                        tempAreaId ++;
                        tempLengthSum = tempLengthSum - gameDrawAreaList [tempAreaId - 1].length2 - gameDrawAreaList [tempAreaId].length2;
                    }

                    tempStonePos.z = tempLengthSum;
                    StartCoroutine (GameDrawOneStone (tempStonePos, tempAreaId));
                    // The first and last stones of the lower row also get a yellow planetPrefab2
                    // marker at the same z.
                    if (i_area == 1 && (i_stone == 0 || i_stone == tempStoneNumList [i_area] - 1)) {
                        tempObject = Instantiate (planetPrefab2) as GameObject;
                        tempObject.transform.SetParent (gameDrawAreaList[tempAreaId].floorParent.transform, false);
                        tempObject.transform.localPosition = new Vector3 (0, 0, tempStonePos.z);
                        tempObject.GetComponent<MeshRenderer> ().material.color = Color.yellow;
                    }

                    tempLength = tempLengthSum;
                }
            }

            // In level mode the lane bounds are the outer ends of the last and first areas, each
            // in that area's own frame.
            gameDrawMinZ [0] = gameDrawAreaList [gameDrawAreaList.Count - 1].length2;
            gameDrawMinZ [1] = -gameDrawAreaList [0].length2;

            Vector3 tempCarPos = Vector3.zero;
            // Upper-lane cars are laid from the last area's far end back toward the first area and
            // skip spots within 8 of the stick. Each id draw reuses the counter value of the
            // spacing draw before it, so reordering these calls changes the layout.
            float tempDrawZ = gameDrawMinZ [0];
			int tempCarAreaId = gameDrawAreaList.Count - 1;

            tempCarPos.y = 0.05f;
			while (tempCarAreaId >= 0 || tempDrawZ > -gameDrawAreaList [0].length2) {
                tempCarPos.z = tempDrawZ;
                if (!GameDrawOneCarIsCloseStick (tempCarPos.z, tempCarAreaId)) {
                    StartCoroutine (GameDrawOneCar (tempCarPos, tempCarAreaId, GameDrawOneCarGetId()));
                }

				tempDrawZ = tempDrawZ - GameDrawOneCarGetRandZ ();
                // A z that falls past an area's near end is rebased into the previous area's
                // frame; once no area is left, the inner loop stops.
                while (tempDrawZ < -(gameDrawAreaList [tempCarAreaId].length2)) {
                    tempCarAreaId --;
                    if (tempCarAreaId < 0) {
                        break;
                    }

                    tempDrawZ = gameDrawAreaList [tempCarAreaId].length2 + tempDrawZ + gameDrawAreaList [tempCarAreaId + 1].length2;
                }
            }

			// The lower lane mirrors the upper one: y below the floor, starting at the first
			// area's start and moving forward area by area.
			tempCarPos.y = tempCarPos.y * -1;
			tempDrawZ = gameDrawMinZ [1];
			tempCarAreaId = 0;
            while (tempCarAreaId < gameDrawAreaList.Count || tempDrawZ < gameDrawAreaList [gameDrawAreaList.Count - 1].length2) {
                tempCarPos.z = tempDrawZ;
                if (!GameDrawOneCarIsCloseStick (tempCarPos.z, tempCarAreaId)) {
                    StartCoroutine (GameDrawOneCar (tempCarPos, tempCarAreaId, GameDrawOneCarGetId()));
                }

				tempDrawZ = tempDrawZ + GameDrawOneCarGetRandZ ();
                while (tempDrawZ > gameDrawAreaList [tempCarAreaId].length2) {
                    tempCarAreaId ++;
                    if (tempCarAreaId > gameDrawAreaList.Count - 1) {
                        break;
                    }

                    tempDrawZ = (-gameDrawAreaList [tempCarAreaId].length2) + tempDrawZ - gameDrawAreaList [tempCarAreaId - 1].length2;
                }
            }

			// Seeds the spawn countdowns that Update runs down in level mode, one spacing beyond
			// each lane's end.
			gameDrawLastZ [0] = gameDrawMinZ [0] + GameDrawOneCarGetRandZ ();
			gameDrawLastZ [1] = gameDrawMinZ [1] - GameDrawOneCarGetRandZ ();
        }
    }

    /// <summary>
    /// Compares distances along the path: the z plus its area's lengthStart and length2, against
    /// the stick area's lengthStart plus length2. Anything within 8 counts as close; GameDrawArea
    /// skips cars there and GameRestart clears them.
    /// </summary>
    private bool GameDrawOneCarIsCloseStick (float mPosZ, int mMapId) {
		if (Mathf.Abs (mPosZ + gameDrawAreaList [mMapId].lengthStart + gameDrawAreaList [mMapId].length2 - gameDrawAreaList [stickLevelMapNowId].lengthStart - gameDrawAreaList [stickLevelMapNowId].length2) < 8) {
            return true;
        }
        return false;
	}

	/// <summary>
	/// Spacing of 7 to just under 12. Each call advances gameDrawCarsTotal, so the order of calls
	/// fixes which key each draw uses.
	/// </summary>
	private float GameDrawOneCarGetRandZ () {
		float tempMaxNum = 100000;

		gameDrawCarsTotal ++;

		float tempRandMin = 7f;
		float tempRandMax = 12f;
		float tempRandLength = tempRandMax - tempRandMin;
        return (long)GlobalHelper.RandomXXHashGetCode (levelSeeds + " GameDrawCar " + gameDrawCarsTotal) % (int)(tempMaxNum * tempRandLength) / tempMaxNum + tempRandMin;
    }

    /// <summary>
    /// Picks an index into carPrefabs without advancing the counter; for example, with 3 prefabs a
    /// remainder of 254321 becomes 2.54321 and truncates to 2.
    /// </summary>
    private int GameDrawOneCarGetId () {
        float tempMaxNum = 100000;

        return (int)((long)GlobalHelper.RandomXXHashGetCode (levelSeeds + " GameDrawCar ID " + gameDrawCarsTotal) % (int)(tempMaxNum * carPrefabs.Length) / tempMaxNum);
    }

    IEnumerator GameDrawOneCar (Vector3 mPos, int mAreaId = 0, int mCarId = -1) {
        // Spawning waits one frame. The sign of y picks the lane: cars above the floor move toward
        // -z and cars below it toward +z. itemMapId ties the car to an area for Update's
        // hand-offs, and a negative id picks a random prefab.
        yield return null;

        int mDrawDirection = mPos.y > 0 ? 1 : -1;

        GameObject myBlock = Instantiate (blockPrefab) as GameObject;
        myBlock.transform.SetParent (gameDrawAreaList [mAreaId].floorParent.transform, false);

        BlockManager myBlockManger = myBlock.GetComponent<BlockManager> ();

        myBlockManger.itemTag = blockMangerList.Count;
        myBlockManger.itemActionDiretion = -mDrawDirection;
        myBlockManger.itemMapId = mAreaId;
        blockMangerList.Add (myBlockManger);

        myBlock.transform.localPosition = mPos;
        if (mDrawDirection > 0) {
            // Top-lane cars turn 180 about y to face -z; bottom-lane cars roll 180 about z so they
            // sit upside down on the underside.
            myBlock.transform.localEulerAngles = new Vector3 (0, 180, 0);
        } else {
            myBlock.transform.localEulerAngles = new Vector3 (0, 0, 180);
        }

        if (mCarId < 0) {
            mCarId = Random.Range (0, carPrefabs.Length);
        }

        GameObject myCar = Instantiate (carPrefabs [mCarId]) as GameObject;
        myCar.transform.SetParent (myBlock.transform, false);
        yield break;
    }

    private GameAreaInfo GameDrawOneArea (float mAngle, float mLength, float mEndStart = 1000, float mEndEnd = 1000) {
        // The area is added to gameDrawAreaList before its panel is built, so list order equals
        // creation order, which Update's ±1 neighbour steps rely on. The panel's first child is
        // scaled to mLength along z, and each end value below 1000 gets a planetPrefab2 marker.
        GameAreaInfo myArea = new GameAreaInfo (mAngle, mLength, mEndStart, mEndEnd);
        gameDrawAreaList.Add (myArea);

        GameObject myArearPanel = Instantiate (planetPrefab) as GameObject;

        myArearPanel.transform.SetParent (groundParent.transform, false);
        myArearPanel.transform.localEulerAngles = new Vector3 (0, mAngle, 0);
        myArearPanel.transform.localPosition = Vector3.zero;

        myArea.floorParent = myArearPanel;

        Transform myFloor = myArearPanel.transform.GetChild (0);
        myFloor.localScale = new Vector3 (1, 0.1f, mLength);

        if (mEndStart < 1000) {
            GameObject cliffStart = Instantiate (planetPrefab2) as GameObject;
            cliffStart.transform.SetParent (myArearPanel.transform, false);

            cliffStart.transform.localPosition = new Vector3(0, 0, mEndStart);
        }

        if (mEndEnd < 1000) {
            GameObject cliffEnd = Instantiate (planetPrefab2) as GameObject;
            cliffEnd.transform.SetParent (myArearPanel.transform, false);

            cliffEnd.transform.localPosition = new Vector3(0, 0, mEndEnd);
		}

        return myArea;
    }

	public IEnumerator GameDrawMap (int mType = 0) {
		// Endless spawner for one lane: while the lane's spawn z has not reached its bound, it
		// steps ahead by a random gap, places a car at the new z and places stones between the old
		// z and the new one.
		yield return null;
		int mDrawDirection = mType == 0 ? 1 : -1;

		while ((mType == 0 && gameDrawLastZ [mType] < gameDrawMinZ [mType]) || (mType == 1 && gameDrawLastZ [mType] > gameDrawMinZ [mType])) {
			float tempPreZ = gameDrawLastZ [mType];

            // random
            float tempRandMin = 8 - (float)(gameDrawLevel) / 100;
            float tempRandMax = 12 - (float)(gameDrawLevel) / 15;

            float tempRand = tempRandMin;

            if (tempRandMax > tempRandMin) {
                tempRand = Random.Range (tempRandMin, tempRandMax);
            }

			gameDrawLastZ [mType] += tempRand * mDrawDirection;

            // car
			Vector3 tempPos = Vector3.zero;
			tempPos.y = 0.05f * mDrawDirection;
			tempPos.z = gameDrawLastZ [mType];

            StartCoroutine (GameDrawOneCar (tempPos));

            // rock
			int stoneNum = Mathf.FloorToInt (tempRand / 2);
			float stepLength = tempRand / stoneNum;

            for (int i_rock = 1; i_rock < stoneNum; i_rock ++) {
                tempPos.x = 0;
                tempPos.y = 0.5f * mDrawDirection;
				tempPos.z = tempPreZ + stepLength * i_rock * mDrawDirection;
				StartCoroutine (GameDrawOneStone (tempPos));
			}
        }
    }

	IEnumerator GameDrawOneStone (Vector3 mPos, int mAreaId = 0) {
        yield return null;

        // Each stone raises gameDrawLevel by one, up to 200, which speeds up both modes in Update
        // and narrows GameDrawMap's gaps.
        if (gameDrawLevel < 200) {
            gameDrawLevel ++;
        }

		GameObject myBlock = Instantiate (stonePrefab) as GameObject;
		myBlock.transform.SetParent (gameDrawAreaList[mAreaId].floorParent.transform, false);

		BlockManager myBlockManger = myBlock.GetComponent<BlockManager> ();

		myBlockManger.itemTag = stoneMangerList.Count;
		// Stones move opposite to their side, like cars: those above toward -z, those below toward
		// +z.
		myBlockManger.itemActionDiretion = (mPos.y > 0) ? -1 : 1;
		stoneMangerList.Add (myBlockManger);

		myBlock.transform.localPosition = mPos;
        yield return null;
    }

    public void GameDrawDestoryStoneObject (BlockManager mManager) {
        // Plays the burst effect at the stone's spot under the same parent and removes the effect
        // after 5 seconds; unlike GameDrawDestoryStone, this also takes the stone out of
        // stoneMangerList.
        if (mManager.gameObject) {
            ParticleSystem mEffectObject = Instantiate (stoneEffectPrefab) as ParticleSystem;
            mEffectObject.transform.SetParent (mManager.gameObject.transform.parent, false);
            mEffectObject.transform.localPosition = mManager.transform.localPosition;
            Destroy (mEffectObject.gameObject, 5);

            Destroy (mManager.gameObject);

			stoneMangerList.Remove (mManager);
        }
	}

	public void GameDrawDestoryStone(int mId, bool mIsScore) {
        // Looks the stone up by list index. The checks let an out-of-range or already destroyed
        // entry pass without effect, while the multiplayer score report below is sent either way.
        if (mId < stoneMangerList.Count && stoneMangerList[mId] && stoneMangerList[mId].gameObject) {
            // Marked -1 before Destroy, which only takes effect at the end of the frame.
            stoneMangerList [mId].itemStatus = -1;

			ParticleSystem mEffectObject = Instantiate (stoneEffectPrefab) as ParticleSystem;
			mEffectObject.transform.SetParent (groundParent.transform, false);
            mEffectObject.transform.localPosition = stoneMangerList[mId].transform.localPosition;

			Destroy (mEffectObject.gameObject, 6);
            Destroy (stoneMangerList [mId].gameObject);
		}

		if (mIsScore && gameMode > 0) {
			PlayerP2PNet.instance.GameP2PScoreUpdated (ScoreManager.instance.Score, mId);
		}
	}

    IEnumerator GameDrawMapLevel () {
        yield return null;
    }

	public void GameStart () {
		// Ignored while a round is active, that is, while gameIsRunning is 1 or more.
		if (MainController.instance.gameIsRunning < 1) {
			if (gameMode == 0) {
				GameGetLevelData ();
			}
			MainController.instance.GamePrepareHide ();
            MainController.instance.GamePrepareHide (0);
			MainController.instance.GamePrepareShow (2);
			MainController.instance.gameIsPrepared = 0;
			MainController.instance.gamePageId = -1;

			gameOverType = 0;

			// Multiplayer keeps the previous stick unless PlayerP2PNet.gameStatus is 0 or no stick
			// has been chosen yet.
			if (gameMode == 0 || PlayerP2PNet.gameStatus == 0 || stickLastId < -1) {
				stickNowId = GameGetStickId ();
			}

            stickLastId = stickNowId;

            ScoreManager.instance.Reset();

			bool isFirstPlay = true;
            // Destroy takes effect at frame end, so the old track still exists while the new one
            // is built below.
            for (int i = 0; i < groundParent.transform.childCount; i++) {
                Destroy (groundParent.transform.GetChild (i).gameObject);
            }

			gameDrawLevel = 0;

            // World 0 and multiplayer run endless with no target; single-player endless gets a
            // fresh random seed string every round.
            if (world == 0 || gameMode > 0) {
                levelTxt.text = " ";
                scoreTxt.text = "0";

				if (gameMode == 0) {
					levelSeeds = string.Format ("{0:F10}", Random.Range (0f, 9f));
				}

                levelTarget = 0;
            } else {
                // Level mode: the target is 20 + level points, so world 1 level 5 shows 01-05 and
                // needs 25.
                levelTxt.text = string.Format ("{0:D2}-{1:D2}", world, level);

                levelTarget = 20 + level;
                scoreTxt.text = (levelTarget - ScoreManager.instance.Score).ToString ();
            }

            blockMangerList.Clear ();
            stoneMangerList.Clear ();

            stickSpeedDirection = -1;
			stickSpeed = 10;
			
            // Order matters: the stick must exist before GameDrawArea parents it to the chosen
            // area, and gameDrawCarsTotal must be zeroed first so that car draws start from the
            // same keys.
            GameDrawOneStick();

			gameDrawMapId = 0;
			gameDrawCarsTotal = 0;
            GameDrawArea();

			// Endless starts the two lanes at z 0 and -4 and lets GameDrawMap fill them up to
			// their bounds.
			if (levelTarget == 0) {
				stickSpeed = 6;

                GameDrawCameraPos();

                gameDrawLastZ [0] = 0;
                gameDrawLastZ [1] = -4;

                StartCoroutine(GameDrawMap(0));
                StartCoroutine(GameDrawMap(1));
            } else {
                stickSpeed = 5;
                stickLevelMapNowId = stickLevelZeroMapId;

                GameDrawCameraPos(true);

                StartCoroutine(GameDrawMapLevel());
            }

            gameDrawRestartType = 0;
			GlobalGameHelper.btnClicked = 5;

            MainController.instance.gameIsRunning = 1;

            gameContinueTotal = 0;
        	gameContinueTotalNow = 0;
            gameContinueTotalMax = 1;
            // A rate this large keeps GameScoreUpdated from granting continues beyond the first.
            gameContinueTotalRate = 10000;
            if (levelTarget > 0) {
                // One extra continue per 30 levels, by integer division; for example, level 35
                // gives 2.
                gameContinueTotalMax = 1 + Mathf.FloorToInt (level / 30);

                // Attempts on this level: the stored count for the highest level, the static
                // counter when the same lower level is replayed, and otherwise 0 with the counter
                // reset.
                int mSameLevelPlayTimeNow = 0;
                if (level == levelMax) {
                    mSameLevelPlayTimeNow = levelMaxPlayTimes;
                } else if (level == gameContinueLastLevel) {
                    mSameLevelPlayTimeNow = gameContinueLastLevelPlayTimes;
                } else {
                    gameContinueLastLevelPlayTimes = 0;
                }
                gameContinueLastLevel = level;
                gameContinueLastLevelPlayTimes ++;

                // Every ten attempts add one more continue. When more than one is allowed, the
                // rate spreads them over the points above 10; for example, target 55 with max 2
                // gives (33 - 10) / 1 = 23, so the second continue comes at 28 points.
                if (levelTarget >= 10) {
					gameContinueTotalMax += Mathf.FloorToInt (mSameLevelPlayTimeNow / 10);

                    if (gameContinueTotalMax > 1) {
                        float tempMinNum = (levelTarget * 0.6f) - 10f;
                        if (tempMinNum < 0) {
                            gameContinueTotalRate = 1;
                        } else {
                            gameContinueTotalRate = tempMinNum / (gameContinueTotalMax - 1);
                            if (gameContinueTotalRate < 1) {
                                gameContinueTotalRate = 1;
                            }
                        }
                    }
                }
            }

            // The raised attempt count is saved at round start, so a round that is abandoned still
            // counts.
            if (isFirstPlay && levelTarget > 0) {
                levelMaxPlayTimes ++;

				GlobalHelper.LevelDataSet (world, level, levelMax, levelMaxPlayTimes, true);
            }

            if (GlobalHelper.AdIsDisable () == 0) {
                if (GlobalHelper.playTimes > 50 && GlobalHelper.playTimesNow != -1) {
                    GlobalHelper.AdShowBanner ();
                } else {
                    GlobalHelper.AdHideBanner ();
                }
            }

			// Multiplayer starts in state 1 and moves at once. Single player waits in state 2 for
			// the first tap, with the help panel shown while there are fewer than six recorded
			// plays.
			if (gameMode > 0) {
				MainController.instance.gameIsRunning = 1;
				MainController.instance.GamePrepareShow (11);
			} else if (GlobalHelper.GetPlayTimes () < 6 || GlobalHelper.playTimesNow == -1 || helpIsShowing) {
                ShowHelp (0);
                helpFinger.gameObject.SetActive (false);

                MainController.instance.GamePrepareShow (7);
                MainController.instance.gameIsRunning = 2;
			} else {
				MainController.instance.gameIsRunning = 2;
			}
		}
	}

	public void GameRestart () {
		// Resumes after a continue. State 3 waits for the tap in GameOneTap, gameDrawLevel is
		// halved so the speed drops, and the stick returns to its start after running off the
		// track or in endless mode.
		if (MainController.instance.gameIsRunning < 1) {
            gameContinueTotalNow ++;

            MainController.instance.GamePrepareHide ();
			MainController.instance.GamePrepareShow (0);
			MainController.instance.GamePrepareShow (2);

			MainController.instance.gameIsPrepared = 0;
			MainController.instance.gameIsRunning = 3;
			MainController.instance.gamePageId = -1;

            GlobalGameHelper.btnClicked = 5;
			gameDrawLevel = Mathf.FloorToInt (gameDrawLevel / 2);

			if (gameDrawRestartType == 1 || levelTarget == 0) {
				stickSpeedDirection = -1;
				stickObject.transform.localEulerAngles = Vector3.zero;

                if (levelTarget == 0) {
                    stickObject.transform.localPosition = stickZeroPos;
				} else {
					stickLevelMapNowId = stickLevelZeroMapId;
					stickObject.transform.SetParent (gameDrawAreaList [stickLevelMapNowId].floorParent.transform, false);
					stickObject.transform.localPosition = stickLevelZeroPos;
				}
			}

			// Cars near the stick are flung 20 units up while spinning and destroyed after 3
			// seconds. Removing them from the list stops Update from moving them during the tween,
			// and iterating backwards keeps Remove from skipping entries.
			for (int i = blockMangerList.Count - 1; i >= 0; i--) {
				BlockManager tempManager = blockMangerList [i];
                Vector3 tempPos = tempManager.transform.localPosition;
				if ((levelTarget == 0 && Mathf.Abs(tempPos.z - stickZeroPos.z) < 10) || (levelTarget > 0 && GameDrawOneCarIsCloseStick(tempPos.z, tempManager.itemMapId))) {
					Destroy (tempManager.gameObject, 3f);
					tempManager.itemStatus = -1;

                    tempManager.transform.DOMoveY (20, 3).SetRelative ();
                    tempManager.transform.DORotate (new Vector3 (Random.Range (60f, 360f), Random.Range (60f, 360f), Random.Range (60f, 360f)), 3, RotateMode.Fast).SetRelative ();

					blockMangerList.Remove (tempManager);
				}
			}

            GameDrawCameraPos(true);
			gameDrawRestartType = 0;

            if (GlobalHelper.AdIsDisable () == 0) {
                GlobalHelper.AdHideBanner ();
            }
        }
	}

    private void GameHintBtnCheckTotal () {
        // Shows the SpeedFast sprite while hints remain or early in world 0, otherwise
        // SpeedNormal, then restores the button.
        Image mBtnImg = hintBtn.transform.Find ("Image").GetComponent<Image> ();
        if ((world == 0 && level < 5) || PlayerPrefs.GetInt ("HintTotal") > 0) {
            mBtnImg.sprite = Resources.Load<Sprite> ("Selrelia/Images/Btn/SpeedFast");
        } else {
            mBtnImg.sprite = Resources.Load<Sprite> ("Selrelia/Images/Btn/SpeedNormal");
        }

        GameHintBtnReset ();
    }

    private void GameHintBtnReset () {
        // Kills running tweens on the image without completing them, then shows the button full,
        // faded and clickable.
        hintBtn.image.DOKill (false);
        Color mPowerUpCoolDownColor = Color.white;
        mPowerUpCoolDownColor.a = 0.2f;
        hintBtn.image.color = mPowerUpCoolDownColor;
        hintBtn.image.fillAmount = 1;
        hintBtn.enabled = true;
    }

    public IEnumerator GamePowerUp () {
        // While the shield lasts, the stick's BlockManager itemStatus is 1, the shield colour
        // fades to clear and the button drains as a countdown.
        GameHintBtnCheckTotal ();

        hintBtn.enabled = false;

        Transform mShield = stickObject.transform.Find ("Status").GetChild (0);
        mShield.gameObject.SetActive (true);
        Material mMaterial = mShield.GetComponent<MeshRenderer> ().material;

        mMaterial.color = Color.yellow;
        Color mEndColor = Color.yellow;
        mEndColor.a = 0;
        mMaterial.DOColor (mEndColor, gamePowerUpMaxTime);

        hintBtn.image.DOFillAmount (0, gamePowerUpMaxTime);

        stickObject.GetComponent<BlockManager> ().itemStatus = 1;

        // Kept so that if a new round has replaced stickObject during the wait, the new stick's
        // status is left alone.
        GameObject mStickObject = stickObject;
        yield return new WaitForSeconds (gamePowerUpMaxTime);

        GameHintBtnReset ();

        if (mStickObject == stickObject && mStickObject != null) {
            mShield.gameObject.SetActive (false);
            mStickObject.GetComponent<BlockManager> ().itemStatus = 0;
        }

        yield return null;
    }

	public void AddHint(int mAddTotal) {
        // A zero amount skips the save and only refreshes the label and the button sprite.
        int mHintTotal = PlayerPrefs.GetInt ("HintTotal");
        mHintTotal += mAddTotal;

		if (mAddTotal != 0) {
			PlayerPrefs.SetInt ("HintTotal", mHintTotal);
			PlayerPrefs.Save ();
		}

        hintTotalText.text = mHintTotal.ToString ();

		GameHintBtnCheckTotal ();
    }

    private float gameContinueTotalRate;

    public void ShowHelp(int mStep = 1) {
        helpIsShowing = true;

        // Step 0 restarts the help sequence; ShowHelpStep with -1 advances one step.
        if (mStep == 0) {
            helpStep = 0;
        }
        ShowHelpStep (mStep);
    }

    private void ShowHelpStep (int mStep) {
        if (mStep == -1) {
            helpStep++;
            mStep = helpStep;
        } else {
            helpStep = mStep;
        }
    }

	private void GameSaveData () {
    }

	private void GameSaveDataClear () {
		// Empties the save file; GameOver calls this at the end of every round.
		File.WriteAllText (gameSaveDataPath, string.Empty);
    }

    public void GameOneTap () {
		// State 2, a new round, starts the chosen music track, and state 3, after a continue,
		// resumes it. Both switch to running and fire the Run animation, and the same tap then
		// flips the direction below.
		if (MainController.instance.gameIsRunning > 1) {
			if (MainController.instance.gameIsRunning == 2) {
                if (SoundManager.instance.soundStatus == 0 && SoundManager.instance.soundMusicType > 0) {
                    if (SoundManager.instance.soundMusicType == 1) {
                        if (!SoundManager.instance.IsMusicOn ()) {
                            SoundManager.instance.Stop ();
                            SoundManager.instance.PlayMusic (SoundManager.instance.beginMusic, true);
                        }
                    } else {
                        SoundManager.instance.Stop ();
                        SoundManager.instance.PlayMusic (SoundManager.instance.gameMusic, true);
                    }
                }
			} else {
                if (SoundManager.instance.soundStatus == 0 && SoundManager.instance.soundMusicType > 0) {
                    SoundManager.instance.ResumeMusic ();
                }
            }

			MainController.instance.GamePrepareHide (7);
			MainController.instance.gameIsRunning = 1;

			stickObject.transform.Find ("Body").GetChild (0).GetComponent<Animator> ().SetTrigger ("Run");
		}

		if(MainController.instance.gameIsRunning == 1) {
			if (gameMode == 0 || PlayerP2PNet.gameStatus == 1) {
                SoundManager.instance.PlaySound (SoundManager.instance.tapAudio, false, true, 1);

                // Each tap moves the stick to the other face: moving toward +z it is rotated 180
                // on y and z, and its y becomes -0.05 instead of 0.05.
                stickSpeedDirection *= -1;

                Vector3 tempPos = Vector3.zero;
                if (stickSpeedDirection > 0) {
                    tempPos.y = 180;
                    tempPos.z = 180;
                }

                stickObject.transform.localEulerAngles = tempPos;

                tempPos = stickObject.transform.localPosition;
                tempPos.y = stickZeroPos.y * (-stickSpeedDirection);
                stickObject.transform.localPosition = tempPos;
			}
		}
    }

	void Update () {
        if (!instance) {
            instance = this;
        }

		// Only the main scene in running state 1 moves anything; multiplayer also needs gameStatus
		// 1 to 5.
		if (!MainController.instance || SceneManager.GetActiveScene ().name != "MainScene") {
			return;
		}

		if (MainController.instance.gameIsRunning > 0) {
			if (MainController.instance.gameIsRunning == 1) {
				if (gameMode == 0 || (PlayerP2PNet.gameStatus >= 1 && PlayerP2PNet.gameStatus <= 5)) {
                    // run
                    if (levelTarget == 0) {
                        // Endless speed caps gameDrawLevel at 100 and uses 5 + (200 - n) / 400 * n
                        // * 0.1, so 5 at 0 and 7.5 at 100; cars and stones move at half of it.
                        float tempSpeedAdds = 16;
                        int tempLevelMaxNum = gameDrawLevel;
                        if (tempLevelMaxNum > 100) {
                            tempLevelMaxNum = 100;
                        }
                        if (tempLevelMaxNum < 1000) {
                            tempSpeedAdds = 5 + (200 - tempLevelMaxNum) / 400.0f * tempLevelMaxNum * 0.1f;
                        }

                        float tempSpeed = tempSpeedAdds * Time.deltaTime;
                        float tempSpeedBlockRun = tempSpeed * 0.5f;

                        Vector3 tempPos = stickObject.transform.localPosition;
                        tempPos.z = tempPos.z + stickSpeedDirection * tempSpeed;
                        tempPos.y = (-stickSpeedDirection) * stickZeroPos.y;
                        tempPos.x = 0;

                        stickObject.transform.localPosition = tempPos;

                        // Running past gameDrawMaxZ ends the run with restart type 1, so a
                        // continue puts the stick back at its start.
                        if ((stickSpeedDirection == -1 && tempPos.z < gameDrawMaxZ [1]) || (stickSpeedDirection == 1 && tempPos.z > gameDrawMaxZ [0])) {
                            gameDrawRestartType = 1;
                            StartCoroutine (instance.GameOver ());
                        }

                        // car
                        for (int i_car = blockMangerList.Count - 1; i_car >= 0; i_car--) {
                            BlockManager myBlockManager = blockMangerList [i_car];
                            tempPos = myBlockManager.transform.localPosition;
                            tempPos.z += (myBlockManager.itemActionDiretion) * tempSpeedBlockRun;
                            if ((myBlockManager.itemActionDiretion < 0 && tempPos.z < gameDrawMinZ [1]) || (myBlockManager.itemActionDiretion > 0 && tempPos.z > gameDrawMinZ [0])) {
                                Destroy (myBlockManager.gameObject);
                                blockMangerList.RemoveAt (i_car);
                            } else {
                                myBlockManager.transform.localPosition = tempPos;
                            }
                        }

                        // rock
                        for (int i_rock = stoneMangerList.Count - 1; i_rock >= 0; i_rock--) {
                            BlockManager myRockManager = stoneMangerList [i_rock];
                            // A stone taken in a match stays in the list, as its index is its id.
                            if (!myRockManager) {
                                continue;
                            }
                            tempPos = myRockManager.transform.localPosition;
                            tempPos.z += (myRockManager.itemActionDiretion) * tempSpeedBlockRun;
                            if ((myRockManager.itemActionDiretion < 0 && tempPos.z < gameDrawMinZ [1]) || (myRockManager.itemActionDiretion > 0 && tempPos.z > gameDrawMinZ [0])) {
                                Destroy (myRockManager.gameObject);
                                stoneMangerList.RemoveAt (i_rock);
                            } else {
                                myRockManager.transform.localPosition = tempPos;
                            }
                        }

                        // The spawn points scroll with the items, and GameDrawMap refills a lane
                        // once its point drops inside the bound.
                        gameDrawLastZ [0] = gameDrawLastZ [0] - tempSpeedBlockRun;
                        if (gameDrawLastZ [0] < gameDrawMinZ [0]) {
                            StartCoroutine (GameDrawMap (0));
                        }

                        gameDrawLastZ [1] = gameDrawLastZ [1] + tempSpeedBlockRun;
                        if (gameDrawLastZ [1] > gameDrawMinZ [1]) {
                            StartCoroutine (GameDrawMap (1));
                        }
                    } else {
						// Level speed is stickSpeed, 5 from GameStart, plus gameDrawLevel / 60;
						// items move at 1.3 times that.
						float tempSpeedAdds = stickSpeed + (float)(gameDrawLevel) / 60;
                        float tempSpeed = tempSpeedAdds * Time.deltaTime;
                        float tempSpeedBlockRun = tempSpeed * 1.3f;

                        Vector3 tempPos = stickObject.transform.localPosition;
                        tempPos.z = tempPos.z + stickSpeedDirection * tempSpeed;
                        tempPos.y = (-stickSpeedDirection) * stickZeroPos.y;
                        tempPos.x = 0;

                        bool isAreaEnd = false;
                        // Reaching the cliff marker of the first or last area in the direction of
                        // travel ends the run.
                        if (stickSpeedDirection > 0) {
							if (gameDrawAreaList [stickLevelMapNowId].endEnd < 1000 && tempPos.z >= gameDrawAreaList [stickLevelMapNowId].endEnd) {
                                isAreaEnd = true;
                            }
                        } else {
							if (gameDrawAreaList [stickLevelMapNowId].endStart < 1000 && tempPos.z <= gameDrawAreaList [stickLevelMapNowId].endStart) {
                                isAreaEnd = true;
                            }
                        }

                        if (!isAreaEnd) {
                            // A positive value from IsEnd is used as the distance past the area's
                            // end and carried into the next area; for example, 0.3 past the end,
                            // entering an area with length2 6 in direction 1, gives z -5.7.
                            float tempIsEndStatus = gameDrawAreaList [stickLevelMapNowId].IsEnd (stickSpeedDirection, tempPos.z);
                            if (tempIsEndStatus > 0) {
                                // next map
                                stickLevelMapNowId = stickLevelMapNowId + (stickSpeedDirection);
                                // No area lies beyond the first or the last, so leaving either one
                                // ends the run.
                                if (stickLevelMapNowId < 0 || stickLevelMapNowId > gameDrawAreaList.Count - 1) {
                                    // no next map
									isAreaEnd = true;
                                } else {
									stickObject.transform.SetParent (gameDrawAreaList [stickLevelMapNowId].floorParent.transform, false);
									tempPos.z = -(gameDrawAreaList [stickLevelMapNowId].length2 - tempIsEndStatus) * stickSpeedDirection;
                                }
                            }
                        }

						if (isAreaEnd) {
                            gameDrawRestartType = 1;
                            StartCoroutine (instance.GameOver ());
                        }

						stickObject.transform.localPosition = tempPos;
						GameDrawCameraPos (true);

                        // car
						for (int i_car = blockMangerList.Count - 1; i_car >= 0; i_car--) {
							BlockManager myBlockManager = blockMangerList [i_car];
                            tempPos = myBlockManager.transform.localPosition;
                            tempPos.z += (myBlockManager.itemActionDiretion) * tempSpeedBlockRun;

                            // Cars hop between areas the same way, and a car leaving the first or
                            // last area is destroyed.
                            float tempIsEndStatus = gameDrawAreaList [myBlockManager.itemMapId].IsEnd (myBlockManager.itemActionDiretion, tempPos.z);
                            bool tempMapEnd = false;
                            if (tempIsEndStatus > 0) {
								myBlockManager.itemMapId = myBlockManager.itemMapId + myBlockManager.itemActionDiretion;
								if (myBlockManager.itemMapId < 0 || myBlockManager.itemMapId > gameDrawAreaList.Count - 1) {
                                    // no next map
                                    tempMapEnd = true;
                                } else {
									myBlockManager.transform.SetParent (gameDrawAreaList [myBlockManager.itemMapId].floorParent.transform, false);
									tempPos.z = -(gameDrawAreaList [myBlockManager.itemMapId].length2 - tempIsEndStatus) * myBlockManager.itemActionDiretion;
                                }
                            }

                            if (tempMapEnd) {
                                Destroy (myBlockManager.gameObject);
                                blockMangerList.RemoveAt (i_car);
                            } else {
                                myBlockManager.transform.localPosition = tempPos;
                            }
                        }

						Vector3 tempCarPos = Vector3.zero;

                        // Each lane's countdown spawns one car once it passes its bound, on the
                        // last area for the upper lane and on the first for the lower lane, then
                        // adds a fresh spacing.
                        gameDrawLastZ [0] = gameDrawLastZ [0] - tempSpeedBlockRun;
                        if (gameDrawLastZ [0] < gameDrawMinZ [0]) {
                            tempCarPos.y = 0.05f;
							tempCarPos.z = gameDrawLastZ [0];
							StartCoroutine (GameDrawOneCar (tempCarPos, gameDrawAreaList.Count - 1, GameDrawOneCarGetId()));

							gameDrawLastZ [0] = gameDrawLastZ [0] + GameDrawOneCarGetRandZ ();
                        }

                        gameDrawLastZ [1] = gameDrawLastZ [1] + tempSpeedBlockRun;
                        if (gameDrawLastZ [1] > gameDrawMinZ [1]) {
							tempCarPos.y = -0.05f;
							tempCarPos.z = gameDrawLastZ [1];
							StartCoroutine (GameDrawOneCar (tempCarPos, 0, GameDrawOneCarGetId()));

							gameDrawLastZ [1] = gameDrawLastZ [1] - GameDrawOneCarGetRandZ ();
                        }
                    }
                }
            }
	    }

		if (bgColorTime > 20) {
			bgColorTime = 0;
		}
	}

    public void GameOverAnimate (int mType, GameObject mObject) {
        // Fires the Hit trigger on the body's animator only while the object still exists.
        if (mObject) {
            if (mType == 0) {
                Animator mAnimator = mObject.transform.Find ("Body").GetChild (0).GetComponent<Animator> ();
                mAnimator.SetTrigger ("Hit");
            } else {
                Animator mAnimator = mObject.transform.Find ("Body").GetChild (0).GetComponent<Animator> ();
                mAnimator.SetTrigger ("Hit");
            }
        }
    }
    public IEnumerator GameOver() {
        // Runs once per round: gameIsRunning drops to -1, which stops Update's movement and sends
        // any later call to the else branch.
        if (MainController.instance.gameIsRunning > 0) {
			if (helpIsShowing) {
				helpIsShowing = false;
				MainController.instance.GamePrepareHide (7);
			}

			GameSaveDataClear ();
            
            hintBtn.gameObject.SetActive (false);

            if (GlobalHelper.AdIsDisable () == 0 && GlobalHelper.GetPlayTimes () > 50) {
                GlobalHelper.AdShowBanner ();
            }

			MainController.instance.gameIsPrepared = 0;
            MainController.instance.gameIsRunning = -1;

            if (gameOverType == 1 || (gameMode > 0 && PlayerP2PNet.instance.gameOverType == 1)) {
				GameOverAnimate (1, stickObject);

                SoundManager.instance.PlaySound (SoundManager.instance.gameOverSuccess, true, true, 1);
            } else {
                SoundManager.instance.PlaySound (SoundManager.instance.gameOver, true, true, 1f);

                GameOverAnimate (0, stickObject);
            }

            // A win advances the saved level. A new highest level bumps TotalLevel and submits it,
            // the next level wraps to 1 past GlobalGameHelper.maxLevel, and the attempt count
            // resets when the next level is the new highest.
            if (gameOverType == 1) {
                int mLevelNext = level + 1;

                if (levelMax < mLevelNext) {
                    levelMax = mLevelNext;

                    int mTotalLevel = PlayerPrefs.GetInt ("TotalLevel");
                    mTotalLevel++;
                    GlobalMarketHelper.SubmitScore (2, mTotalLevel);
                    PlayerPrefs.SetInt ("TotalLevel", mTotalLevel);
                    PlayerPrefs.Save ();
                }

                if (mLevelNext > GlobalGameHelper.maxLevel) {
                    mLevelNext = 1;
                }

                GlobalHelper.LevelDataSet (world, mLevelNext, levelMax, mLevelNext == levelMax ? 0 : levelMaxPlayTimes, true);

				GlobalGameHelper.GameDataBackUp (2);

				if (level > GlobalGameHelper.submitLevel) {
					GlobalMarketHelper.SubmitScore (1, level);
				}
            }

			// A loss offers a continue in single player after more than 5 recorded plays, when
			// earned continues remain and an ad or coins can pay. It pauses the music, waits 1
			// second, calls GamePrepare (2) and leaves the rest to GameRestart.
			if (gameOverType == 0 && GlobalHelper.GetPlayTimes () > 5 && (gameContinueTotal > gameContinueTotalNow)) {
				if (GlobalHelper.AdVideoReady () || GameContinueCanUseCoin ()) {
					
					if (gameMode == 0) {
						if (SoundManager.instance.soundStatus == 0 && SoundManager.instance.soundMusicType == 2) {
                            SoundManager.instance.PauseMusic ();
						}

						yield return new WaitForSeconds (1f);

						MainController.instance.GamePrepare (2);
						yield break;
					}
				}
            }

            if (SoundManager.instance.soundStatus == 0 && SoundManager.instance.soundMusicType == 2) {
                SoundManager.instance.Stop ();
            }

			if (gameMode > 0) {
				PlayerP2PNet.instance.GameOver ();
			}
				
			// Otherwise GamePrepare (1) follows after 1.5 seconds, and multiplayer also shows page
			// 11.
			yield return new WaitForSeconds (1.5f);

			MainController.instance.GamePrepare (1);
			if (gameMode > 0) {
				MainController.instance.GamePrepareShow (11);
			}
		} else {
            yield return null;
        }

        yield return null;
    }
}
