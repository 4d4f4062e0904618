using UnityEngine;
using System.Collections.Generic;
using System.IO.Hashing;
using System.Text;

using Random = UnityEngine.Random;

public static class GlobalHelper
{
	public static int playTimes = 0; // saved, one per finished run
	public static int playTimesNow = 0; // this launch's

	public static int GetPlayTimes ()
	{
		playTimes = PlayerPrefs.GetInt ("PlayTimes");
		return playTimes;
	}

	// {level, levelMax, playTimes} of a world; a world never played reads {1, 1, 0}.
	public static int[] LevelDataRead (int mWorld)
	{
		string[] tempStrs = PlayerPrefs.GetString ("LevelData_" + mWorld, "1,1,0").Split (',');
		return new int[] { int.Parse (tempStrs [0]), int.Parse (tempStrs [1]), int.Parse (tempStrs [2]) };
	}

	public static void LevelDataSet (int mWorld, int mLevel, int mLevelMax, int mPlayTimes, bool mSaveHash)
	{
		PlayerPrefs.SetString ("LevelData_" + mWorld, mLevel + "," + mLevelMax + "," + mPlayTimes);
		if (mSaveHash) {
			LevelDataSaveHash ();
		}
	}

	// Saves a hash of the level data of worlds 0 to WorldMax.
	public static void LevelDataSaveHash ()
	{
		string tempStr = GlobalGameHelper.luckyHash;
		for (int i = 0; i <= PlayerPrefs.GetInt ("WorldMax"); i ++) {
			tempStr += ";" + PlayerPrefs.GetString ("LevelData_" + i);
		}
		PlayerPrefs.SetString ("LevelDataHash", RandomXXHashGetCode (tempStr).ToString ());
		PlayerPrefs.Save ();
	}

	public static uint RandomXXHashGetCode (string mStr)
	{
		return XxHash32.HashToUInt32 (Encoding.UTF8.GetBytes (mStr));
	}

	// The numbers mMin to mMax in random order, the first mCount of them.
	public static int[] RandomGetArray (int mMin, int mMax, int mCount)
	{
		List<int> tempList = new List<int> ();
		for (int i = mMin; i <= mMax; i ++) {
			tempList.Add (i);
		}
		int[] tempArray = new int[mCount];
		for (int i = 0; i < mCount; i ++) {
			int tempId = Random.Range (0, tempList.Count);
			tempArray [i] = tempList [tempId];
			tempList.RemoveAt (tempId);
		}
		return tempArray;
	}

	public static int GetCoins ()
	{
		return PlayerPrefs.GetInt ("Coins");
	}

	// 1 once the remove-ads product is bought.
	public static int AdIsDisable ()
	{
		return Store.IsPurchased ((PlatformIsApple () ? GlobalGameHelper.storeProductApplePrefix : GlobalGameHelper.storeProductGoolePrefix) + "noads") ? 1 : 0;
	}

	public static void AdShowBanner ()
	{
		Ads.bannerShown = true;
	}

	public static void AdHideBanner ()
	{
		Ads.bannerShown = false;
	}

	public static bool AdVideoReady ()
	{
		return Ads.videoReady;
	}

	public static bool PlatformIsApple ()
	{
		return Application.platform == RuntimePlatform.IPhonePlayer;
	}
}
