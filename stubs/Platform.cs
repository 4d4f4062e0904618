// Stand-ins for the platform services that the game calls: the ad network, the app store's
// purchases, the cloud key-value store and the leaderboards. None reaches a real service.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class Ads
{
	public static bool bannerShown;
	// No video is ready unless a test says so.
	public static bool videoReady;
}

// Nothing is ever bought here.
public static class Store
{
	public static bool IsPurchased (string mProductId)
	{
		return false;
	}
}

// The cloud keeps its values in the file Cloud.txt of a folder that the host names, so that two
// installs pointed at one folder share one cloud.
public static class CloudStore
{
	public static string folder = "cloud";

	private static string FilePath { get { return Path.Combine (folder, "Cloud.txt"); } }

	public static string GetString (string mKey)
	{
		KeyValueFile.Read (FilePath).TryGetValue (mKey, out string tempValue);
		return tempValue;
	}

	public static void SetString (string mKey, string mValue)
	{
		Dictionary<string, string> tempValues = KeyValueFile.Read (FilePath);
		tempValues [mKey] = mValue;
		KeyValueFile.Write (FilePath, tempValues);
	}
}

// Keeps each board's best score.
public static class Leaderboards
{
	public static Dictionary<string, int> best = new Dictionary<string, int> ();

	public static void ReportScore (string mBoard, int mScore)
	{
		if (!best.TryGetValue (mBoard, out int tempBest) || mScore > tempBest) {
			best [mBoard] = mScore;
		}
	}
}
