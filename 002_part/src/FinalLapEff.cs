/*
 * Plays a two-stage effect started by animate: the object blinks at fromPos for 1.5 seconds, then
 * over 0.5 seconds eases toward toPos while shrinking from originScale to toScale.
 */
using UnityEngine;

[System.Serializable]
public class FinalLapEff : MonoBehaviour {

	private float startTime = 0.0f;
	public Vector3 fromPos = new Vector3(0, 0, 0);
	public Vector3 toPos = new Vector3(0, 0, 0);

	private Vector3 originScale = new Vector3(590, 128.5f, 0);
	private Vector3 toScale = new Vector3(216, 216*0.2f, 1);
	
	#region EventHandler

	// Update is called once per frame
	public void Update () {

		if(Time.time - startTime < 1.5f)
		{
			// The sine of Time.time*10 flips sign about every 0.31 s, and on the negative half y
			// is set to 10000 to hide the object.
			if(Mathf.Sin(Time.time*10) > 0)
			transform.localPosition = fromPos;
			else {
				transform.localPosition = new Vector3(transform.localPosition.x, 10000,
				transform.localPosition.z);
			}
		}
		else if(Time.time - startTime > 1.5f)
		{
			gameObject.active = true;
			// tmp runs from 0 to 1 over the second stage and is cubed for an ease-in, so 0.25 s in
			// gives tmp 0.5 and weight 0.125; Lerp clamps once tmp passes 1.
			float tmp = (Time.time - startTime - 1.5f) / 0.5f;
			transform.localPosition = Vector3.Lerp(fromPos, toPos, tmp*tmp*tmp);
			transform.localScale = Vector3.Lerp(originScale, toScale, tmp*tmp*tmp);
		}
	}
	
	public void animate()
	{
		startTime = Time.time;
		transform.localPosition = fromPos;
		transform.localScale = originScale;
	}

	#endregion
}
