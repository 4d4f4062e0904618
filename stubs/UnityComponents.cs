// Stand-in for the Unity engine's components and services (namespaces UnityEngine,
// UnityEngine.UI, UnityEngine.SceneManagement, UnityEngine.Events), with only the members that the
// game's scripts call. Nothing is drawn and no sound reaches a device: the components keep state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer }

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		/// <summary>
		/// A settable field here, whereas Unity's persistentDataPath is read-only; the stub's
		/// PlayerPrefs follows it.
		/// </summary>
		public static string persistentDataPath = ".";
	}

	// Saved in the file PlayerPrefs.txt of persistentDataPath, one "key<TAB>value" a line.
	public static class PlayerPrefs
	{
		private static string path;
		private static Dictionary<string, string> values;

		private static Dictionary<string, string> Values {
			get {
				string tempPath = Path.Combine (Application.persistentDataPath, "PlayerPrefs.txt");
				if (tempPath != path) {
					path = tempPath;
					values = KeyValueFile.Read (path);
				}
				return values;
			}
		}

		public static int GetInt (string mKey, int mDefault = 0)
		{
			return Values.TryGetValue (mKey, out string tempValue) && int.TryParse (tempValue, out int tempInt) ? tempInt : mDefault;
		}

		public static void SetInt (string mKey, int mValue)
		{
			Values [mKey] = mValue.ToString ();
		}

		public static string GetString (string mKey, string mDefault = "")
		{
			return Values.TryGetValue (mKey, out string tempValue) ? tempValue : mDefault;
		}

		public static void SetString (string mKey, string mValue)
		{
			Values [mKey] = mValue;
		}

		/// <summary>
		/// Values reach the file only through this call, whereas Unity also writes them when the
		/// application quits.
		/// </summary>
		public static void Save ()
		{
			KeyValueFile.Write (path, Values);
		}
	}

	internal static class KeyValueFile
	{
		public static Dictionary<string, string> Read (string mPath)
		{
			Dictionary<string, string> tempValues = new Dictionary<string, string> ();
			if (File.Exists (mPath)) {
				foreach (string tempLine in File.ReadAllLines (mPath)) {
					int tempTab = tempLine.IndexOf ('\t');
					if (tempTab > 0) {
						tempValues [tempLine.Substring (0, tempTab)] = tempLine.Substring (tempTab + 1);
					}
				}
			}
			return tempValues;
		}

		public static void Write (string mPath, Dictionary<string, string> mValues)
		{
			Directory.CreateDirectory (Path.GetDirectoryName (Path.GetFullPath (mPath)));
			File.WriteAllLines (mPath, mValues.Select (tempPair => tempPair.Key + "\t" + tempPair.Value));
		}
	}

	// Art is not shipped: a model loads as a blank GameObject with an Animator, a sprite as a blank Sprite.
	public static class Resources
	{
		private static Dictionary<string, Object> loaded = new Dictionary<string, Object> ();
		private static GameObject store;

		/// <summary>
		/// Any path yields an object here, whereas Unity returns null for one it cannot find.
		/// </summary>
		public static T Load<T> (string mPath) where T : Object
		{
			if (!loaded.TryGetValue (typeof(T).Name + mPath, out Object tempObject)) {
				string tempName = mPath.Substring (mPath.LastIndexOf ('/') + 1);
				if (typeof(T) == typeof(GameObject)) {
					if (!store) {
						store = new GameObject ("Resources");
						store.SetActive (false);
						Object.DontDestroyOnLoad (store);
					}
					GameObject tempModel = new GameObject (tempName);
					tempModel.transform.SetParent (store.transform, false);
					tempModel.AddComponent<Animator> ();
					tempObject = tempModel;
				} else {
					tempObject = (Object)Activator.CreateInstance (typeof(T));
					tempObject.name = tempName;
				}
				loaded [typeof(T).Name + mPath] = tempObject;
			}
			return (T)tempObject;
		}
	}

	public class Camera : Behaviour
	{
		/// <summary>
		/// A fixed size, whereas Unity takes the camera's pixel size from the screen.
		/// </summary>
		public int pixelWidth = 1080;
		public int pixelHeight = 1920;

		public static Camera main {
			get {
				GameObject tempObject = Host.objects.Find (tempItem => tempItem.tag == "MainCamera" && tempItem.activeInHierarchy);
				return tempObject ? tempObject.GetComponent<Camera> () : null;
			}
		}
	}

	public class Animator : Behaviour
	{
		public bool applyRootMotion = true;
		public string lastTrigger = string.Empty;
		private Dictionary<string, float> floats = new Dictionary<string, float> ();

		public void SetFloat (string mName, float mValue)
		{
			floats [mName] = mValue;
		}

		public float GetFloat (string mName)
		{
			return floats.TryGetValue (mName, out float tempValue) ? tempValue : 0f;
		}

		/// <summary>
		/// Only the name is kept and no state changes, unlike Unity's Animator.
		/// </summary>
		public void SetTrigger (string mName)
		{
			lastTrigger = mName;
		}

		internal override Component Copy ()
		{
			Animator tempCopy = (Animator)base.Copy ();
			tempCopy.floats = new Dictionary<string, float> (floats);
			return tempCopy;
		}
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		public AudioClip lastOneShot;
		private bool playing;
		private bool paused;

		public bool isPlaying { get { return playing && !paused; } }

		public void Play ()
		{
			playing = true;
			paused = false;
		}

		public void Pause ()
		{
			paused = true;
		}

		public void UnPause ()
		{
			paused = false;
		}

		public void Stop ()
		{
			playing = paused = false;
		}

		/// <summary>
		/// The volume is ignored and nothing sounds; only the clip is recorded.
		/// </summary>
		public void PlayOneShot (AudioClip mClip, float mVolume)
		{
			lastOneShot = mClip;
		}
	}

	public class Material : Object
	{
		public Color color = Color.white;
	}

	public class MeshRenderer : Component
	{
		private Material ownMaterial;

		// Each renderer gets its own material, as Unity's renderer.material does.
		public Material material {
			get { return ownMaterial ?? (ownMaterial = new Material ()); }
		}

		internal override Component Copy ()
		{
			MeshRenderer tempCopy = (MeshRenderer)base.Copy ();
			tempCopy.ownMaterial = ownMaterial == null ? null : new Material { color = ownMaterial.color };
			return tempCopy;
		}
	}

	public class Sprite : Object
	{
	}

	public class Texture : Object
	{
	}

	public class ParticleSystem : Component
	{
	}

	public class Collider : Component
	{
	}

	// Always a trigger.
	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = string.Empty;
	}

	public class Image : Behaviour
	{
		public Color color = Color.white;
		public Sprite sprite;
		public float fillAmount = 1f;
	}

	public class Button : Behaviour
	{
		public Image image { get { return GetComponent<Image> (); } }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name;
	}

	// There are no scene files: a load destroys the objects not kept and names the active scene.
	public static class SceneManager
	{
		private static string activeName = string.Empty;

		public static Scene GetActiveScene ()
		{
			return new Scene { name = activeName };
		}

		public static void LoadScene (string mName)
		{
			// Objects go at once, and those built after the call survive, whereas Unity loads the
			// scene in the next frame.
			Host.Unload ();
			activeName = mName;
		}
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction ();
}
