/*
 * Moves this object in X and Y while keeping its depth, and shifts every listed child by the same
 * offset, as if they were parented to it.
 */
using UnityEngine;

[System.Serializable]
public class FakeParent : MonoBehaviour {
	public GameObject[] m_Children;

	public FakeParent()
	{
		
	}
	
	public void SetPosition( Vector3 pos )
	{
		Vector3 orgPos = transform.position;
		pos.z = orgPos.z;
		transform.position = pos;

		Vector3 delta = pos - orgPos;
		delta.z = 0.0f;

		for( int i=0 ; i<m_Children.Length ; ++i )
			m_Children[i].transform.position = m_Children[i].transform.position + delta;
	}

}
