using UnityEngine;

public static class GlobalMarketHelper
{
	public static string CloudGetString (string mKey)
	{
		return CloudStore.GetString (mKey);
	}

	public static void CloudSaveString (string mKey, string mValue)
	{
		CloudStore.SetString (mKey, mValue);
	}

	// Board 1 is the level reached, board 2 the total of levels won.
	public static void SubmitScore (int mBoard, int mScore)
	{
		Leaderboards.ReportScore (GlobalGameHelper.marketAppleLeaderBoardPrefix + mBoard, mScore);
		if (mBoard == 1) {
			GlobalGameHelper.submitLevel = mScore;
		}
	}
}
