using UnityEngine;

/// <summary>
/// Keeps the object still on the axes whose motion is not allowed: on the first physics step after
/// it is enabled it takes the local position, and every step after that each locked axis is put back
/// there and the body's speed along it is dropped.
/// </summary>
[System.Serializable]
public class ConstrainMotion : MonoBehaviour
{
	public bool xMotion = true;
	public bool yMotion = true;
	public bool zMotion = true;

	private bool m_Locked = false;
	private Vector3 m_LockedPosition;

	public virtual void OnEnable()
	{
		m_Locked = false;
	}

	public virtual void FixedUpdate()
	{
		if(!m_Locked)
		{
			m_LockedPosition = transform.localPosition;
			m_Locked = true;
		}

		Vector3 pos = transform.localPosition;
		if(!xMotion) pos.x = m_LockedPosition.x;
		if(!yMotion) pos.y = m_LockedPosition.y;
		if(!zMotion) pos.z = m_LockedPosition.z;
		transform.localPosition = pos;

		if(rigidbody != null)
		{
			Vector3 velocity = rigidbody.velocity;
			if(!xMotion) velocity.x = 0;
			if(!yMotion) velocity.y = 0;
			if(!zMotion) velocity.z = 0;
			rigidbody.velocity = velocity;
		}
	}
}
