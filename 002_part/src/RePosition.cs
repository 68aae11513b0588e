/*
 * Moves the object in by 40 units when it sits past the screen edge. stdX is half the screen width
 * in units where the height is 800; for example, 1280x720 gives about 711.
 */
using UnityEngine;

[System.Serializable] public class RePosition : MonoBehaviour
{
	public bool			isLeft;
	
	
	public void OnEnable()
	{
		float stdX		= (float) Screen.width / 2 * 800 / (float) Screen.height;
		int w			= 40;
		
		if (isLeft)
		{
			w			= w * (-1);
			
			if ( transform.localPosition.x > stdX )
			{
				float posX = stdX + w;
				transform.localPosition = new Vector3(posX, transform.localPosition.y, transform.localPosition.z);
			}
		}
		else
		{
			if ( transform.localPosition.x < -stdX )
			{
				float posX = -stdX + w;
				transform.localPosition = new Vector3(posX, transform.localPosition.y, transform.localPosition.z);
			}
		}
	}
}
