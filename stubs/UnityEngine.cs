// Stand-in for the Unity engine's object model and player loop (namespace UnityEngine), with only
// the members that the game's scripts call. Unity is the host and is not rebuilt here: Host.RunFrame
// plays one frame of its player loop (triggers, Awake and Start, Update, coroutines, tweens, then
// the destruction of objects at frame end).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public virtual string name { get; set; } = string.Empty;
		internal bool destroyed;

		// As in Unity, a destroyed object compares equal to null and tests false.
		public static implicit operator bool (Object mObject)
		{
			return !(mObject is null) && !mObject.destroyed;
		}

		public static bool operator == (Object mA, Object mB)
		{
			if (!mA || !mB) {
				return !mA && !mB;
			}
			return ReferenceEquals (mA, mB);
		}

		public static bool operator != (Object mA, Object mB)
		{
			return !(mA == mB);
		}

		public override bool Equals (object mOther)
		{
			return ReferenceEquals (this, mOther);
		}

		public override int GetHashCode ()
		{
			return base.GetHashCode ();
		}

		// Clones a GameObject, or a component's GameObject, with its children and component values.
		public static T Instantiate<T> (T mOriginal) where T : Object
		{
			Component tempComponent = mOriginal as Component;
			GameObject tempClone = GameObject.Clone (tempComponent ? tempComponent.gameObject : (GameObject)(Object)mOriginal, null);
			Host.AwakeTree (tempClone);
			return tempComponent ? (T)(Object)tempClone.GetComponent (tempComponent.GetType ()) : (T)(Object)tempClone;
		}

		public static void Destroy (Object mObject, float mDelay = 0f)
		{
			Host.destroyQueue.Add (new KeyValuePair<Object, float> (mObject, Time.time + mDelay));
		}

		public static void DestroyImmediate (Object mObject)
		{
			mObject.DestroyNow ();
		}

		/// <summary>
		/// Only a GameObject is taken: a component fails the cast, whereas Unity keeps the
		/// component's object.
		/// </summary>
		public static void DontDestroyOnLoad (Object mObject)
		{
			((GameObject)mObject).keep = true;
		}

		internal virtual void DestroyNow ()
		{
			destroyed = true;
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component> ();
		internal bool keep;
		/// <summary>
		/// Any string is taken as a tag, whereas Unity throws for a tag not defined in the project.
		/// </summary>
		public string tag = "Untagged";
		public bool activeSelf { get; private set; } = true;
		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }

		public GameObject (string mName = "GameObject")
		{
			name = mName;
			transform = new Transform ();
			transform.gameObject = this;
			components.Add (transform);
			Host.objects.Add (this);
		}

		public bool activeInHierarchy {
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		/// <summary>
		/// Only the flag changes: a newly active object's scripts get Awake at the next RunFrame,
		/// and no OnEnable or OnDisable is sent, unlike in Unity.
		/// </summary>
		public void SetActive (bool mValue)
		{
			activeSelf = mValue;
		}

		public T GetComponent<T> () where T : Component
		{
			return (T)GetComponent (typeof(T));
		}

		public Component GetComponent (Type mType)
		{
			foreach (Component tempComponent in components) {
				if (mType.IsInstanceOfType (tempComponent)) {
					return tempComponent;
				}
			}
			return null;
		}

		public T AddComponent<T> () where T : Component, new()
		{
			T tempComponent = new T ();
			tempComponent.gameObject = this;
			components.Add (tempComponent);
			if (activeInHierarchy) {
				Host.Awake (tempComponent as MonoBehaviour);
			}
			return tempComponent;
		}

		internal static GameObject Clone (GameObject mOriginal, Transform mParent)
		{
			GameObject tempClone = new GameObject (mParent ? mOriginal.name : mOriginal.name + "(Clone)");
			tempClone.tag = mOriginal.tag;
			tempClone.activeSelf = mOriginal.activeSelf;
			tempClone.transform.localPosition = mOriginal.transform.localPosition;
			tempClone.transform.localRotation = mOriginal.transform.localRotation;
			tempClone.transform.localScale = mOriginal.transform.localScale;
			if (mParent) {
				tempClone.transform.SetParent (mParent, false);
			}
			foreach (Component tempComponent in mOriginal.components) {
				if (!(tempComponent is Transform)) {
					Component tempCopy = tempComponent.Copy ();
					tempCopy.gameObject = tempClone;
					tempClone.components.Add (tempCopy);
				}
			}
			foreach (Transform tempChild in mOriginal.transform.children) {
				Clone (tempChild.gameObject, tempClone.transform);
			}
			return tempClone;
		}

		internal override void DestroyNow ()
		{
			if (destroyed) {
				return;
			}
			destroyed = true;
			foreach (Component tempComponent in components) {
				tempComponent.destroyed = true;
			}
			foreach (Transform tempChild in transform.children.ToArray ()) {
				tempChild.gameObject.DestroyNow ();
			}
			transform.SetParent (null, false);
			Host.objects.Remove (this);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		// As in Unity, a destroyed component's transform can't be reached.
		public Transform transform { get { return destroyed ? throw new InvalidOperationException (GetType ().Name + " has been destroyed") : gameObject.transform; } }
		public string tag { get { return gameObject.tag; } }

		public override string name {
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T> () where T : Component
		{
			return gameObject.GetComponent<T> ();
		}

		internal virtual Component Copy ()
		{
			// A shallow copy: fields still point at the original's objects, whereas Unity
			// redirects references inside the cloned hierarchy to the copies.
			return (Component)MemberwiseClone ();
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		// Runs the routine to its first yield at once, as Unity does.
		public Coroutine StartCoroutine (IEnumerator mRoutine)
		{
			// On an inactive object the routine silently does not run, whereas Unity logs an
			// error.
			Coroutine tempCoroutine = new Coroutine { owner = this, routine = mRoutine };
			Host.Step (tempCoroutine);
			return tempCoroutine;
		}

		internal override Component Copy ()
		{
			MonoBehaviour tempCopy = (MonoBehaviour)base.Copy ();
			tempCopy.awoken = tempCopy.started = false;
			return tempCopy;
		}
	}

	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal int wakeFrame;
		internal float wakeTime;
	}

	public class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds (float mSeconds)
		{
			seconds = mSeconds;
		}
	}

	public class Transform : Component
	{
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		internal List<Transform> children = new List<Transform> ();
		public Transform parent { get; private set; }

		public int childCount { get { return children.Count; } }

		public Transform GetChild (int mIndex)
		{
			return children [mIndex];
		}

		public Transform Find (string mName)
		{
			// Only a direct child's exact name matches, whereas Unity's Find also takes a path
			// such as a/b.
			return children.Find (tempChild => tempChild.name == mName);
		}

		// Keeps the local values, as SetParent (parent, false) does.
		public void SetParent (Transform mParent, bool mWorldPositionStays)
		{
			if (!(parent is null)) {
				parent.children.Remove (this);
			}
			parent = mParent;
			if (!(mParent is null)) {
				mParent.children.Add (this);
			}
		}

		public Vector3 localEulerAngles {
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler (value); }
		}

		public Vector3 position {
			get { return parent ? parent.TransformPoint (localPosition) : localPosition; }
			set { localPosition = parent ? parent.InverseTransformPoint (value) : value; }
		}

		public Vector3 TransformPoint (Vector3 mPoint)
		{
			Vector3 tempPoint = localPosition + localRotation * Vector3.Scale (localScale, mPoint);
			return parent ? parent.TransformPoint (tempPoint) : tempPoint;
		}

		public Vector3 InverseTransformPoint (Vector3 mPoint)
		{
			if (parent) {
				mPoint = parent.InverseTransformPoint (mPoint);
			}
			Vector3 tempPoint = Quaternion.Inverse (localRotation) * (mPoint - localPosition);
			return new Vector3 (tempPoint.x / localScale.x, tempPoint.y / localScale.y, tempPoint.z / localScale.z);
		}
	}

	public static class Host
	{
		internal static List<GameObject> objects = new List<GameObject> ();
		internal static List<Coroutine> coroutines = new List<Coroutine> ();
		internal static List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>> ();
		private static HashSet<(SphereCollider, SphereCollider)> touching = new HashSet<(SphereCollider, SphereCollider)> ();
		private static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo> ();
		private static int frameCount;

		// One frame of the player loop, Time.deltaTime long.
		public static void RunFrame (float mDeltaTime)
		{
			frameCount ++;
			Time.deltaTime = mDeltaTime;
			Time.time += mDeltaTime;

			Physics ();
			foreach (MonoBehaviour tempBehaviour in Behaviours ()) {
				Awake (tempBehaviour);
				if (!tempBehaviour.started) {
					tempBehaviour.started = true;
					Call (tempBehaviour, "Start");
				}
			}
			foreach (MonoBehaviour tempBehaviour in Behaviours ()) {
				Call (tempBehaviour, "Update");
			}
			foreach (Coroutine tempCoroutine in coroutines.ToArray ()) {
				if (tempCoroutine.wakeFrame <= frameCount && tempCoroutine.wakeTime <= Time.time) {
					coroutines.Remove (tempCoroutine);
					Step (tempCoroutine);
				}
			}
			DG.Tweening.DOTween.Step (mDeltaTime);
			foreach (KeyValuePair<Object, float> tempItem in destroyQueue.ToArray ()) {
				if (tempItem.Value <= Time.time) {
					destroyQueue.Remove (tempItem);
					tempItem.Key.DestroyNow ();
				}
			}
		}

		// Destroys every object but those kept across loads, as a scene load does.
		internal static void Unload ()
		{
			foreach (GameObject tempObject in objects.ToArray ()) {
				if (!tempObject.keep && tempObject.transform.parent is null) {
					tempObject.DestroyNow ();
				}
			}
		}

		internal static void Awake (MonoBehaviour mBehaviour)
		{
			if (mBehaviour && !mBehaviour.awoken) {
				mBehaviour.awoken = true;
				Call (mBehaviour, "Awake");
			}
		}

		internal static void AwakeTree (GameObject mObject)
		{
			if (mObject.activeInHierarchy) {
				foreach (Component tempComponent in mObject.components.ToArray ()) {
					Awake (tempComponent as MonoBehaviour);
				}
				foreach (Transform tempChild in mObject.transform.children.ToArray ()) {
					AwakeTree (tempChild.gameObject);
				}
			}
		}

		internal static void Step (Coroutine mCoroutine)
		{
			if (!mCoroutine.owner || !mCoroutine.owner.gameObject.activeInHierarchy || !mCoroutine.routine.MoveNext ()) {
				return;
			}
			// Any value but WaitForSeconds, a Coroutine included, resumes next frame, whereas
			// Unity waits for a yielded Coroutine to finish.
			WaitForSeconds tempWait = mCoroutine.routine.Current as WaitForSeconds;
			mCoroutine.wakeFrame = frameCount + 1;
			mCoroutine.wakeTime = tempWait == null ? 0 : Time.time + tempWait.seconds;
			coroutines.Add (mCoroutine);
		}

		private static List<MonoBehaviour> Behaviours ()
		{
			List<MonoBehaviour> tempList = new List<MonoBehaviour> ();
			foreach (GameObject tempObject in objects) {
				if (tempObject.activeInHierarchy) {
					foreach (Component tempComponent in tempObject.components) {
						if (tempComponent is MonoBehaviour tempBehaviour && tempBehaviour.enabled) {
							tempList.Add (tempBehaviour);
						}
					}
				}
			}
			return tempList;
		}

		private static void Call (MonoBehaviour mBehaviour, string mName, params object[] mArgs)
		{
			if (!mBehaviour) {
				return;
			}
			Type tempType = mBehaviour.GetType ();
			if (!methods.TryGetValue ((tempType, mName), out MethodInfo tempMethod)) {
				tempMethod = methods [(tempType, mName)] = tempType.GetMethod (mName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			}
			if (tempMethod != null) {
				// An exception from a script leaves RunFrame and ends the frame there, whereas
				// Unity logs it and goes on with the next script.
				tempMethod.Invoke (mBehaviour, BindingFlags.DoNotWrapExceptions, null, mArgs, null);
			}
		}

		// Sphere triggers: OnTriggerEnter goes to both objects when two spheres start to overlap.
		private static void Physics ()
		{
			// Pairs fire with no Rigidbody, whereas Unity needs one on at least one of the two
			// objects, and no OnTriggerStay or OnTriggerExit is ever sent.
			List<SphereCollider> tempColliders = new List<SphereCollider> ();
			foreach (GameObject tempObject in objects) {
				SphereCollider tempCollider = tempObject.GetComponent<SphereCollider> ();
				if (tempCollider && tempObject.activeInHierarchy) {
					tempColliders.Add (tempCollider);
				}
			}
			HashSet<(SphereCollider, SphereCollider)> tempTouching = new HashSet<(SphereCollider, SphereCollider)> ();
			for (int i = 0; i < tempColliders.Count; i ++) {
				for (int j = i + 1; j < tempColliders.Count; j ++) {
					SphereCollider tempA = tempColliders [i], tempB = tempColliders [j];
					Vector3 tempDistance = tempA.transform.TransformPoint (tempA.center) - tempB.transform.TransformPoint (tempB.center);
					// The radii are not scaled by the transforms, whereas Unity scales a sphere's
					// radius with its object's scale.
					if (tempDistance.magnitude < tempA.radius + tempB.radius) {
						tempTouching.Add ((tempA, tempB));
					}
				}
			}
			foreach ((SphereCollider tempA, SphereCollider tempB) in tempTouching) {
				if (!touching.Contains ((tempA, tempB))) {
					foreach (Component tempComponent in tempA.gameObject.components.ToArray ()) {
						Call (tempComponent as MonoBehaviour, "OnTriggerEnter", tempB);
					}
					foreach (Component tempComponent in tempB.gameObject.components.ToArray ()) {
						Call (tempComponent as MonoBehaviour, "OnTriggerEnter", tempA);
					}
				}
			}
			touching = tempTouching;
		}
	}
}
