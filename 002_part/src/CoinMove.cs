/*
 * Animates a coin in three timed phases. For 0.125 s it rises under fromObj to 3 units above it.
 * Until 0.25 s it holds while recording its world position. After that it detaches and eases
 * toward targetObj plus targetPosDelta over duration, then deactivates and parents itself to the
 * target. Start needs fromObj set.
 */
using UnityEngine;

public class CoinMove : MonoBehaviour
{
	public float duration = 5.0f;
	
	public float startTime = 0.0f;

	public GameObject targetObj = null;
	public Vector3 targetPosDelta = Vector3.zero;

	public GameObject fromObj = null;
	private Vector3 fromPos = Vector3.zero;
	private Vector3 fromTopPos = new Vector3(0, 3.0f, 0);
	
	public virtual void Start ()
	{
		startTime = Time.time;
		transform.parent = null;
		fromPos = fromObj.transform.position;
	}

	public virtual void Update ()
	{
		float RaiseTime = 0.125f;
		float TossTime = 0.25f;
		if(Time.time - startTime < RaiseTime)
		{
			transform.parent = fromObj.transform;
			float ratio = (Time.time - startTime)/RaiseTime;
			// The cubic ease starts slowly: halfway through the rise, 0.5³ = 0.125, so the coin is
			// 0.375 units up.
			transform.localPosition = Vector3.Lerp(Vector3.zero, fromTopPos, (ratio*ratio*ratio));
		}
		else
		{
			if(Time.time - startTime < TossTime)
			{
				// Refreshed every frame of the hold so the toss starts from the raised spot.
				fromPos = transform.position;
			}
			else
			{
				transform.parent = null;
				if(null != targetObj)
				{
					Vector3 toPos = targetObj.transform.position + targetPosDelta;
					// With duration 5, 2.5 s into the toss ratio is 0.5 and the coin covers 12.5%
					// of the distance. Past 1, Lerp clamps to toPos, so the distance check below
					// always ends up true.
					float ratio = (Time.time - startTime - TossTime)/duration;
					transform.position = Vector3.Lerp(fromPos, toPos, (ratio*ratio*ratio));
					float dist = Vector3.Distance(transform.position, toPos);
					if(dist < 0.1f) // min. value
					{
						// Deactivating stops further Update calls.
						gameObject.active = false;
						transform.parent = targetObj.transform;
						transform.localPosition = targetPosDelta;
					}
				}
			}
		}
	}
}
