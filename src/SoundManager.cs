/*
 * Plays the game's clips through two AudioSources added in Awake, one for music and one for short
 * sounds, so stopping a sound leaves the music alone. Start plays the menu music, looping, only
 * when soundStatus is 0 and soundMusicType is 1; any other music waits for a PlayMusic call.
 * Pausing keeps the clip, and IsMusicOn reports false until ResumeMusic.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	public static SoundManager instance;

	public int soundStatus = 0; // 0 on
	public int soundMusicType = 2; // 0 none, 1 menu music kept on, 2 music during runs

	public AudioClip tapAudio;
	public AudioClip gameOver;
	public AudioClip gameOverSuccess;
	public AudioClip beginMusic;
	public AudioClip gameMusic;

	public AudioSource musicSource;
	public AudioSource soundSource;

	void Awake ()
	{
		instance = this;
		musicSource = gameObject.AddComponent<AudioSource> ();
		soundSource = gameObject.AddComponent<AudioSource> ();
	}

	void Start ()
	{
		if (soundStatus == 0 && soundMusicType == 1) {
			PlayMusic (beginMusic, true);
		}
	}

	// mStopOthers cuts the sound playing; mCheckStatus plays only while sound is on.
	public void PlaySound (AudioClip mClip, bool mStopOthers, bool mCheckStatus, float mVolume)
	{
		if (mCheckStatus && soundStatus != 0) {
			return;
		}
		if (mStopOthers) {
			soundSource.Stop ();
		}
		soundSource.PlayOneShot (mClip, mVolume);
	}

	public void PlayMusic (AudioClip mClip, bool mLoop)
	{
		musicSource.clip = mClip;
		musicSource.loop = mLoop;
		musicSource.Play ();
	}

	public void PauseMusic ()
	{
		musicSource.Pause ();
	}

	public void ResumeMusic ()
	{
		musicSource.UnPause ();
	}

	public void Stop ()
	{
		musicSource.Stop ();
	}

	public bool IsMusicOn ()
	{
		return musicSource.isPlaying;
	}
}
