/*
 * Holds game-wide settings and screen measurements in static fields, keeps one persistent instance
 * across scenes, and syncs progress between PlayerPrefs and cloud strings. SetCamera must run
 * before anything reads the size fields, since they start at zero. Progress is stored as
 * comma-separated strings. GameDataBackUp pushes local data up, and its type 2 path first calls
 * GameDataBackUpRestore so the uploaded per-world values already include anything merged down from
 * the cloud.
 */
using UnityEngine;


public class GlobalGameHelper : MonoBehaviour 
{
	public static string luckyHash = "LUCKY_HASH_PLACEHOLDER"; 
	public static string storeGoogleKey = "GOOGLE_PLAY_LICENSE_KEY_PLACEHOLDER";

	public static int storeProductTotal = 3;
	public static string marketAppleLeaderBoardPrefix = "u1."; 

	/// <summary>
	/// Static fields initialise in written order, so the Google prefix ends with the Apple prefix.
	/// </summary>
	public static string storeProductApplePrefix = marketAppleLeaderBoardPrefix + "p.";
	public static string storeProductGoolePrefix = "com.selrelia." + storeProductApplePrefix;

	public static int[] storeCoinsBuyedTotal = {100, 1000};

	public static string marketHeyzapId = "HEYZAP_APP_ID_PLACEHOLDER";

	public static float _height = 0f;
	public static float _height2 = 0f;
	public static float _width = 0f;
	public static float _width2 = 0f;

	public static float _pixelHeight = 0f;
	public static float _pixelHeight2 = 0f;
	public static float _pixelWidth = 0f;
	public static float _pixelWidth2 = 0f;

	public static float _uiHeight = 0f;
	public static float _uiHeight2 = 0f;
	public static float _uiWidth = 1024f;
	public static float _uiWidth2 = 512f;
	public static float _uiScale = 1f;

	public static int coinUnit()
	{
		return 15;
	}

	public static string MarketName()
	{
		return "Last Flip";
	}

	/// <summary>
	/// Android gets the first link, and every other platform reaches the final return. mType is not
	/// read.
	/// </summary>
	public static string MarketUrl(int mType)
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			return "https://play.google.com/store/apps/details?id=com.selrelia.u1";
		}else if(GlobalHelper.PlatformIsApple())
		{
		}

		return "https://itunes.apple.com/app/apple-store/id1301015403?pt=118513313&ct=a&mt=8";
	}

	public Color[] colors;
	public Color bgColor;

	public static int colorId = 0;
	public static int btnClicked = 0;
	public static int maxLevel = 200;
	public static int maxWorld = 987654321;

	public static GlobalGameHelper instance;

	public static int submitLevel = 0;

	// Use this for initialization
	void Awake ()
	{
		// A later copy destroys itself, so only the first instance, kept alive by
		// DontDestroyOnLoad, survives scene loads.
		if(instance)
		{
			DestroyImmediate(gameObject);
			return;
		}else{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	void Start()
	{
	}

	void Update()
	{
		if(instance == null)
			instance = this;
		// btnClicked counts down by one per frame and stops at zero.
		if(btnClicked > 0)
		{
			btnClicked --;
		}
	}

	public static void SetCamera(bool mMoveCamera = true)
	{
		Vector3 cameraPosition = Camera.main.transform.position;
		
		// The position is set even when mMoveCamera is false, so the size fields below always come
		// from (0, 12, 12): _height is 24 and _width is 0.
		cameraPosition.x = 0f;
		cameraPosition.y = 12f;
		cameraPosition.z = 12f;

		if(mMoveCamera)
		{
			Camera.main.transform.position = cameraPosition;

			Vector3 cameraRotation = Camera.main.transform.localRotation.eulerAngles;
			
			// Adding the target minus the current angles lands on (30, 180, 0).
			cameraRotation.x = 30 - cameraRotation.x;
			cameraRotation.y = 180 - cameraRotation.y;
			cameraRotation.z = 0 - cameraRotation.z;

			Camera.main.transform.localEulerAngles += cameraRotation;
		}

		_height = cameraPosition.y * 2;
		_height2 = cameraPosition.y;
		_width = cameraPosition.x * 2;
		_width2 = cameraPosition.x;
		
		_pixelHeight = Camera.main.pixelHeight;
		_pixelHeight2 = _pixelHeight / 2;
		_pixelWidth = Camera.main.pixelWidth;
		_pixelWidth2 = _pixelWidth / 2;

		
		// UI space is fixed at 1024 units wide, and its height follows the aspect ratio. For a
		// 1080x1920 camera, _uiHeight = 1920/1080*1024 ≈ 1820.4 and _uiScale ≈ 0.948.
		_uiHeight = _pixelHeight / _pixelWidth * _uiWidth;
		_uiHeight2 = _uiHeight / 2;
		_uiScale = _uiWidth / _pixelWidth;

	}

	public static int blockTextureType(int mId) //0 wool  1 wood 2 ball 3 leaf
	{
		string[] typeStr = {",0,", ",5,6,7,8,9,10,12,", ",-1,", ",1,2,3,4,11,"};
		// Wrapping the id in commas matches whole entries only, so 11 returns 3 and 10 returns 1
		// without matching ",1,". An id found in no group returns 0.
		string mStr = "," + mId.ToString() + ",";

		for(int i = 0; i < typeStr.Length; i ++)
		{
			if(typeStr[i].IndexOf(mStr) > -1)
			{
				return i;
			}
		}

		return 0;
	}

	public static void GameDataBackUp(int mType)
	{
		if(mType == 0)
		{
			//StickUnlocked
			string mStr = PlayerPrefs.GetString("StickUnlocked", ",0,");
			// Cloud ids missing from the local list are appended. Here the merged list goes only
			// to the cloud, not to PlayerPrefs.
			string cStr = GlobalMarketHelper.CloudGetString("StickUnlocked");

			if(cStr != string.Empty && cStr != null )
			{
				string[] aStrs = cStr.Split(',');

				for(int i = 0; i < aStrs.Length; i ++)
				{
					if(aStrs[i] != string.Empty)
					{
						if(mStr.IndexOf("," + aStrs[i] + ",") == -1) //no further
						{
							mStr += aStrs[i] + ",";
						}
					}
				}
			}

			GlobalMarketHelper.CloudSaveString("StickUnlocked", mStr);
		}else if(mType == 1)
		{
			int mMax = PlayerPrefs.GetInt("WorldMax");
			int cMax = 0;
			
			string cStr = GlobalMarketHelper.CloudGetString("WorldMax");

			if(cStr != string.Empty && cStr != null)
			{
				// int.Parse throws if the cloud text is not a whole number.
				cMax = int.Parse(cStr);
			}

			// The value is uploaded only when local progress is higher, so the cloud value never
			// goes down.
			if(cMax < mMax)
			{
				GlobalMarketHelper.CloudSaveString("WorldMax", mMax.ToString());
			}
		}else if(mType == 2)
		{
			// Restoring first means each uploaded count is already the higher of cloud and local.
			GameDataBackUpRestore();

			string mStr = string.Empty;
			
			int mMax = PlayerPrefs.GetInt("WorldMax");

			for(int i = 0; i <= mMax; i++)
			{
				int[] aLevel = GlobalHelper.LevelDataRead(i);

				// Writes one entry per world from 0 through WorldMax, each followed by a comma,
				// e.g. "3,2,1,".
				mStr += aLevel[1].ToString() + ",";
			}

			GlobalMarketHelper.CloudSaveString("WorldLevelData", mStr);
		}
	}

	public static void GameDataBackUpRestore()
	{
		//StickUnlocked
		string mStr = PlayerPrefs.GetString("StickUnlocked", ",0,");
		string cStr = GlobalMarketHelper.CloudGetString("StickUnlocked");

		if(cStr != string.Empty && cStr != null)
		{
			string[] aStrs = cStr.Split(',');

			for(int i = 0; i < aStrs.Length; i ++)
			{
				if(aStrs[i] != string.Empty)
				{
					if(mStr.IndexOf("," + aStrs[i] + ",") == -1) //no further
					{
						mStr += aStrs[i] + ",";
					}
				}
			}
			
			PlayerPrefs.SetString("StickUnlocked", mStr);
		}

		//WorldMax
		
		int mMax = PlayerPrefs.GetInt("WorldMax");
		int mCloudMax = 0;
		
		cStr = GlobalMarketHelper.CloudGetString("WorldMax");
		
		if(cStr != string.Empty && cStr != null)
		{
			mCloudMax = int.Parse(cStr);
		}
		
		// WorldMax keeps the larger of the local and cloud values.
		if(mCloudMax > mMax)
		{
			PlayerPrefs.SetInt("WorldMax", mCloudMax);
		}

		int mTotalLevel = PlayerPrefs.GetInt("WorldMax");
		bool hasChanged = false;

		//WorldLevelData
		int mTotalSub = 0;
		int mCloudWorldMax = -1;
		string cLevelStr = GlobalMarketHelper.CloudGetString("WorldLevelData");
		
		if(cLevelStr != string.Empty && cLevelStr != null)
		{
			string[] aStrs = cLevelStr.Split(',');
			
			for(int i = 0; i < aStrs.Length; i ++)
			{
				// Cloud entries past the local WorldMax are ignored.
				if(i > mTotalLevel)
					break;
				
				if(aStrs[i] != string.Empty)
				{
					mCloudWorldMax = i;
					int mCloudStar = int.Parse(aStrs[i]);
					
					int[] aWorld = GlobalHelper.LevelDataRead(i);
					
					if(mCloudStar > aWorld[1])
					{
						GlobalHelper.LevelDataSet(i, aWorld[0], mCloudStar, aWorld[2], false);

						hasChanged = true;
						
						// TotalLevel adds each world's star count minus one, using the higher of
						// the cloud and local counts.
						mTotalSub += mCloudStar - 1;
					}else{
						mTotalSub += aWorld[1] - 1;
					}
				}
			}
		}

		if(hasChanged)
		{
			// The hash is saved only when at least one world took a higher cloud value.
			GlobalHelper.LevelDataSaveHash();
		}


		// Worlds after the last non-empty cloud entry are counted from local data. For example,
		// with WorldMax 2 and cloud "3,1,", the split ends with an empty entry, so mCloudWorldMax
		// is 1 and world 2 is read here.
		for(int i = mCloudWorldMax + 1; i <= mTotalLevel; i ++)
		{
			int[] aWorld = GlobalHelper.LevelDataRead(i);
			mTotalSub += aWorld[1] - 1;
		}
		
		PlayerPrefs.SetInt("TotalLevel", mTotalSub);
		

		PlayerPrefs.Save();
	}
}
