/*
 * On each left click, casts a ray from this object's camera through the cursor and logs the hit
 * object's name, or "No" when nothing is hit.
 */
using Boo.Lang.Runtime;
using UnityEngine;

[System.Serializable]
public class GUICameraTest : MonoBehaviour
{
		public GameObject testObj;

		public virtual void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			UnityEngine.RaycastHit hit = default(UnityEngine.RaycastHit);
			UnityEngine.Ray ray = camera.ScreenPointToRay(Input.mousePosition);
			if (UnityEngine.Physics.Raycast(ray, out hit))
			{
				SMDebug.Log(RuntimeServices.op_Addition("Hit! - ", hit.transform.name));
			}
			else
			{
				SMDebug.Log("No");
			}
		}
	}

		public virtual void Main()
	{
	}
}
