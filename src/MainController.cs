using UnityEngine;

public class MainController : MonoBehaviour
{
	public static MainController instance;

	public int gameIsRunning = 0; // -1 over, 0 idle, 1 running, 2 ready, 3 continued; 2 and 3 wait for a tap
	public int gameIsPrepared = 0;
	public int gamePageId = -1;

	// The UI pages by id: 1 start, 2 run, 3 continue offer, 7 help, 11 match.
	public GameObject[] gamePages;

	void Awake ()
	{
		instance = this;
	}

	void Start ()
	{
		GlobalGameHelper.SetCamera ();
		GamePrepareHide ();
		GamePrepareShow (1);
	}

	// 1: the run is over, the play is counted and the start page shows. 2: the continue offer.
	public void GamePrepare (int mType)
	{
		gameIsPrepared = 1;
		gamePageId = mType;
		GamePrepareHide ();

		if (mType == 1) {
			GlobalHelper.playTimes = GlobalHelper.GetPlayTimes () + 1;
			GlobalHelper.playTimesNow ++;
			PlayerPrefs.SetInt ("PlayTimes", GlobalHelper.playTimes);
			PlayerPrefs.Save ();

			GamePrepareShow (1);
		} else {
			GamePrepareShow (3);
		}
	}

	public void GamePrepareShow (int mId)
	{
		gamePages [mId].SetActive (true);
	}

	public void GamePrepareHide (int mId)
	{
		gamePages [mId].SetActive (false);
	}

	public void GamePrepareHide ()
	{
		foreach (GameObject tempPage in gamePages) {
			tempPage.SetActive (false);
		}
	}
}
