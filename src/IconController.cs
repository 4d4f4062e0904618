using UnityEngine;

/// <summary>
/// Sets the Animator float "Speed_f" once in Start, to 5, and never changes it afterwards.
/// </summary>
public class IconController : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
		//retrieve animator
		Animator anim = GetComponent<Animator> ();
		
		//set speed of animation clip
		anim.SetFloat ("Speed_f", 5.0f);
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

}
