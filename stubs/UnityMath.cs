// Stand-in for the Unity engine's value types and static helpers (namespace UnityEngine): vectors,
// quaternions with Unity's Z-X-Y Euler order, colours, Mathf, Random and Time, with only the
// members that the game's scripts call.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2 (float mX, float mY)
		{
			x = mX;
			y = mY;
		}

		public static implicit operator Vector2 (Vector3 mVector)
		{
			return new Vector2 (mVector.x, mVector.y);
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3 (float mX, float mY, float mZ = 0f)
		{
			x = mX;
			y = mY;
			z = mZ;
		}

		public static Vector3 zero { get { return new Vector3 (0, 0, 0); } }
		public static Vector3 one { get { return new Vector3 (1, 1, 1); } }
		public float magnitude { get { return (float)Math.Sqrt (x * x + y * y + z * z); } }

		public static Vector3 operator + (Vector3 mA, Vector3 mB) { return new Vector3 (mA.x + mB.x, mA.y + mB.y, mA.z + mB.z); }
		public static Vector3 operator - (Vector3 mA, Vector3 mB) { return new Vector3 (mA.x - mB.x, mA.y - mB.y, mA.z - mB.z); }
		public static Vector3 operator * (Vector3 mA, float mB) { return new Vector3 (mA.x * mB, mA.y * mB, mA.z * mB); }
		public static Vector3 operator * (float mA, Vector3 mB) { return mB * mA; }
		public static Vector3 operator / (Vector3 mA, float mB) { return new Vector3 (mA.x / mB, mA.y / mB, mA.z / mB); }

		public static Vector3 Scale (Vector3 mA, Vector3 mB)
		{
			return new Vector3 (mA.x * mB.x, mA.y * mB.y, mA.z * mB.z);
		}

		public static Vector3 Cross (Vector3 mA, Vector3 mB)
		{
			return new Vector3 (mA.y * mB.z - mA.z * mB.y, mA.z * mB.x - mA.x * mB.z, mA.x * mB.y - mA.y * mB.x);
		}

		public override string ToString ()
		{
			return string.Format ("({0:F2}, {1:F2}, {2:F2})", x, y, z);
		}
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion (float mX, float mY, float mZ, float mW)
		{
			x = mX;
			y = mY;
			z = mZ;
			w = mW;
		}

		public static Quaternion identity { get { return new Quaternion (0, 0, 0, 1); } }

		// Unity rotates about z, then x, then y.
		public static Quaternion Euler (Vector3 mEuler)
		{
			float tempHalf = Mathf.Deg2Rad / 2;
			Quaternion tempX = new Quaternion (Mathf.Sin (mEuler.x * tempHalf), 0, 0, Mathf.Cos (mEuler.x * tempHalf));
			Quaternion tempY = new Quaternion (0, Mathf.Sin (mEuler.y * tempHalf), 0, Mathf.Cos (mEuler.y * tempHalf));
			Quaternion tempZ = new Quaternion (0, 0, Mathf.Sin (mEuler.z * tempHalf), Mathf.Cos (mEuler.z * tempHalf));
			return tempY * tempX * tempZ;
		}

		public static Quaternion Inverse (Quaternion mRotation)
		{
			return new Quaternion (-mRotation.x, -mRotation.y, -mRotation.z, mRotation.w);
		}

		public static Quaternion operator * (Quaternion mA, Quaternion mB)
		{
			return new Quaternion (
				mA.w * mB.x + mA.x * mB.w + mA.y * mB.z - mA.z * mB.y,
				mA.w * mB.y - mA.x * mB.z + mA.y * mB.w + mA.z * mB.x,
				mA.w * mB.z + mA.x * mB.y - mA.y * mB.x + mA.z * mB.w,
				mA.w * mB.w - mA.x * mB.x - mA.y * mB.y - mA.z * mB.z);
		}

		public static Vector3 operator * (Quaternion mRotation, Vector3 mPoint)
		{
			Vector3 tempAxis = new Vector3 (mRotation.x, mRotation.y, mRotation.z);
			Vector3 tempCross = 2 * Vector3.Cross (tempAxis, mPoint);
			return mPoint + mRotation.w * tempCross + Vector3.Cross (tempAxis, tempCross);
		}

		public Vector3 eulerAngles {
			get {
				float tempSinX = Math.Clamp (-2 * (y * z - w * x), -1f, 1f);
				float tempX = (float)Math.Asin (tempSinX), tempY, tempZ = 0;
				if (Math.Abs (tempSinX) < 0.9999f) {
					tempY = (float)Math.Atan2 (2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
					tempZ = (float)Math.Atan2 (2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
				} else {
					tempY = (float)Math.Atan2 (-2 * (x * z - w * y), 1 - 2 * (y * y + z * z));
				}
				return new Vector3 (Degrees (tempX), Degrees (tempY), Degrees (tempZ));
			}
		}

		private static float Degrees (float mRadians)
		{
			// Angles are rounded to four decimals here, which Unity's eulerAngles does not do, so
			// small float error drops out of the results.
			float tempDegrees = (float)Math.Round (mRadians * Mathf.Rad2Deg, 4) % 360;
			return tempDegrees < 0 ? tempDegrees + 360 : Math.Abs (tempDegrees);
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color (float mR, float mG, float mB, float mA = 1f)
		{
			r = mR;
			g = mG;
			b = mB;
			a = mA;
		}

		public static Color white { get { return new Color (1, 1, 1); } }
		public static Color yellow { get { return new Color (1, 0.92f, 0.016f); } }
	}

	public static class Mathf
	{
		public const float Deg2Rad = (float)(Math.PI / 180);
		public const float Rad2Deg = (float)(180 / Math.PI);

		public static float Sin (float mValue) { return (float)Math.Sin (mValue); }
		public static float Cos (float mValue) { return (float)Math.Cos (mValue); }
		public static float Abs (float mValue) { return Math.Abs (mValue); }
		public static int FloorToInt (float mValue) { return (int)Math.Floor (mValue); }
	}

	public static class Random
	{
		private static System.Random random = new System.Random ();

		public static void InitState (int mSeed)
		{
			random = new System.Random (mSeed);
		}

		/// <summary>
		/// The maximum is never returned here, because NextDouble stays below 1, while Unity's
		/// float Range can return its maximum.
		/// </summary>
		public static float Range (float mMin, float mMax)
		{
			return mMin + (float)random.NextDouble () * (mMax - mMin);
		}

		// The maximum is exclusive for whole numbers.
		public static int Range (int mMin, int mMax)
		{
			return mMax > mMin ? random.Next (mMin, mMax) : mMin;
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
	}
}
