/*
 * For English only, moves text1 and text2 to fixed heights and switches between text0 and text2 as
 * this object's local y passes posY.
 */
using System;
using UnityEngine;

[Serializable]
public class ControlLongText : MonoBehaviour
{
	public GameObject text0;
	public GameObject text1;
	public GameObject text2;
	
	/// <summary>
	/// Only consulted for English, where Start sets it to -10300.
	/// </summary>
	private float posY = -14800;
	
	// Use this for initialization
	public virtual void Start ()
	{
		if(ChangeLanguagePack.language == Language.ENG)
		{
			float yOffset = -7048;
			
			text1.transform.localPosition = new Vector3(text1.transform.localPosition.x, yOffset, text1.transform.localPosition.z);
			
			yOffset = -10116f;
			text2.transform.localPosition = new Vector3(text2.transform.localPosition.x, yOffset, text2.transform.localPosition.z);
			posY = -10300;
		}
	
	}
	
	// Update is called once per frame
	public virtual void Update ()
	{
		if(ChangeLanguagePack.language == Language.ENG)
		{
			// Above the threshold text0 shows: y=-9000 shows text0, and y=-11000 shows text2.
			if(transform.localPosition.y > posY)
			{
				text2.active = false;
				text0.active = true;
			}
			else
			{
				text0.active = false;
				text2.active = true;
			}
		}
	}

	public virtual void Main ()
	{
	}
}
