/*
 * Destroys every direct child of this object; Destroy waits until the end of the frame, so the
 * child indices stay valid during the loop.
 */
using UnityEngine;
using System;
[Serializable]
public class AnswerBoxRoot : MonoBehaviour 
{

	int childCount = 0;
	
	public virtual void destroyAllAnswerBox()
	{
		childCount = transform.GetChildCount();
		
		for( int i = 0 ; i < childCount ; i++ )
		{
			Destroy( transform.GetChild(i).gameObject );
		}
	}
}
