// Stand-in for the UI toolkit's (NGUI) helper class NGUITools: activation of a whole tree and
// adding a prefab copy under a parent.
using UnityEngine;

public static class NGUITools
{
	// Turns the object and all its children on or off.
	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActiveRecursively(state);
	}

	// A copy of prefab placed under parent with a unit local transform and the parent's layer.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}
}
