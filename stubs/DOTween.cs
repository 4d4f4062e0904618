// Stand-in for the DOTween library (namespace DG.Tweening), which NuGet does not serve: only the
// tweens that the game calls. They advance linearly with the frames that Host.RunFrame plays.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public enum RotateMode { Fast }

	public class Tweener
	{
		internal object target;
		internal float duration, elapsed;
		internal bool relative, started;
		internal float[] start, end;
		internal Func<float[]> getter;
		internal Action<float[]> setter;

		// The end value is added to the start value, read when the tween starts.
		public Tweener SetRelative ()
		{
			relative = true;
			return this;
		}
	}

	public static class DOTween
	{
		private static List<Tweener> tweens = new List<Tweener> ();

		internal static Tweener Add (object mTarget, float mDuration, float[] mEnd, Func<float[]> mGetter, Action<float[]> mSetter)
		{
			Tweener tempTween = new Tweener { target = mTarget, duration = mDuration, end = mEnd, getter = mGetter, setter = mSetter };
			tweens.Add (tempTween);
			return tempTween;
		}

		internal static void Step (float mDeltaTime)
		{
			foreach (Tweener tempTween in tweens.ToArray ()) {
				if (tempTween.target is UnityEngine.Object tempObject && !tempObject) {
					tweens.Remove (tempTween);
					continue;
				}
				if (!tempTween.started) {
					tempTween.started = true;
					tempTween.start = tempTween.getter ();
					for (int i = 0; tempTween.relative && i < tempTween.end.Length; i ++) {
						tempTween.end [i] += tempTween.start [i];
					}
				}
				tempTween.elapsed += mDeltaTime;
				// Progress is linear, whereas DOTween's default ease is OutQuad.
				float tempRate = Math.Min (1f, tempTween.elapsed / tempTween.duration);
				float[] tempValue = new float[tempTween.end.Length];
				for (int i = 0; i < tempValue.Length; i ++) {
					tempValue [i] = tempTween.start [i] + (tempTween.end [i] - tempTween.start [i]) * tempRate;
				}
				tempTween.setter (tempValue);
				if (tempRate >= 1f) {
					tweens.Remove (tempTween);
				}
			}
		}

		internal static int Kill (object mTarget)
		{
			return tweens.RemoveAll (tempTween => tempTween.target == mTarget);
		}
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOMoveY (this Transform mTarget, float mEndValue, float mDuration)
		{
			return DOTween.Add (mTarget, mDuration, new float[] { mEndValue }, () => new float[] { mTarget.position.y }, tempValue => {
				Vector3 tempPosition = mTarget.position;
				tempPosition.y = tempValue [0];
				mTarget.position = tempPosition;
			});
		}

		/// <summary>
		/// mMode is ignored and each local Euler angle is interpolated on its own, so 350 to 10
		/// passes through 180; DOTween's DORotate turns the world rotation and, with Fast, takes
		/// the shortest way.
		/// </summary>
		public static Tweener DORotate (this Transform mTarget, Vector3 mEndValue, float mDuration, RotateMode mMode = RotateMode.Fast)
		{
			return DOTween.Add (mTarget, mDuration, new float[] { mEndValue.x, mEndValue.y, mEndValue.z }, () => {
				Vector3 tempAngles = mTarget.localEulerAngles;
				return new float[] { tempAngles.x, tempAngles.y, tempAngles.z };
			}, tempValue => mTarget.localEulerAngles = new Vector3 (tempValue [0], tempValue [1], tempValue [2]));
		}

		public static Tweener DOColor (this Material mTarget, Color mEndValue, float mDuration)
		{
			return DOTween.Add (mTarget, mDuration, new float[] { mEndValue.r, mEndValue.g, mEndValue.b, mEndValue.a }, () => {
				Color tempColor = mTarget.color;
				return new float[] { tempColor.r, tempColor.g, tempColor.b, tempColor.a };
			}, tempValue => mTarget.color = new Color (tempValue [0], tempValue [1], tempValue [2], tempValue [3]));
		}

		public static Tweener DOFillAmount (this Image mTarget, float mEndValue, float mDuration)
		{
			return DOTween.Add (mTarget, mDuration, new float[] { mEndValue }, () => new float[] { mTarget.fillAmount }, tempValue => mTarget.fillAmount = tempValue [0]);
		}

		/// <summary>
		/// mComplete is ignored: the tweens stop where they are, whereas DOTween, given true, first
		/// sets them to their end values.
		/// </summary>
		public static int DOKill (this Component mTarget, bool mComplete = false)
		{
			return DOTween.Kill (mTarget);
		}
	}
}
