using UnityEngine;

/// <summary>
/// One segment of a level's track. endStart and endEnd are the local z of its cliff markers, 1000
/// where it has none.
/// </summary>
public class GameAreaInfo
{
	public float angle;
	public float length;
	public float length2;
	public float lengthStart;
	public float endStart;
	public float endEnd;
	public GameObject floorParent;

	public GameAreaInfo (float mAngle, float mLength, float mEndStart, float mEndEnd)
	{
		angle = mAngle;
		length = mLength;
		length2 = mLength / 2;
		endStart = mEndStart;
		endEnd = mEndEnd;
	}

	// How far the local z has passed the segment's end in the direction of travel, else 0.
	public float IsEnd (int mDirection, float mZ)
	{
		float tempOver = mZ * mDirection - length2;
		return tempOver > 0 ? tempOver : 0;
	}
}
