/*
 * Keeps one shared score and passes every new value, the reset to 0 included, to the ScoreUpdated
 * callback when one is set.
 */
using UnityEngine;

public class ScoreManager : MonoBehaviour
{
	public static ScoreManager instance;
	public static System.Action<int> ScoreUpdated;

	private int score = 0;

	// Every change is handed to ScoreUpdated.
	public int Score {
		get { return score; }
		set {
			score = value;
			if (ScoreUpdated != null) {
				ScoreUpdated (score);
			}
		}
	}

	void Awake ()
	{
		instance = this;
	}

	public void Reset ()
	{
		Score = 0;
	}
}
