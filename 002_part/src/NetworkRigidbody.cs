using UnityEngine;

/// <summary>
/// Smooths a car that another peer drives. The owner's view writes position, rotation and
/// velocities each network tick (the view observes this script, which is disabled on the owner by
/// RigidAssign). Remote copies buffer the states and play them back m_InterpolationBackTime seconds
/// in the past, interpolating between the two states around that time, or extrapolating from the
/// newest one for at most half a second when no newer state has come.
/// </summary>
[System.Serializable]
public class NetworkRigidbody : MonoBehaviour
{
	public double m_InterpolationBackTime = 0.1;

	private State[] m_BufferedState = new State[20];
	private int m_TimestampCount = 0;

	public virtual void OnSerializeNetworkView(NetworkView.BitStream stream, NetworkMessageInfo info)
	{
		Vector3 pos = transform.position;
		Quaternion rot = transform.rotation;
		Vector3 velocity = rigidbody.velocity;
		Vector3 angularVelocity = rigidbody.angularVelocity;
		stream.Serialize(ref pos);
		stream.Serialize(ref velocity);
		stream.Serialize(ref rot);
		stream.Serialize(ref angularVelocity);
		if(stream.isWriting)
			return;

		// Newest first: older states move one slot down.
		for(int i = m_BufferedState.Length - 1; i >= 1; i--)
			m_BufferedState[i] = m_BufferedState[i - 1];

		State state = new State();
		state.timestamp = (float)info.timestamp;
		state.pos = pos;
		state.velocity = velocity;
		state.rot = rot;
		state.angularVelocity = angularVelocity;
		m_BufferedState[0] = state;

		m_TimestampCount = Mathf.Min(m_TimestampCount + 1, m_BufferedState.Length);
	}

	public virtual void Update()
	{
		if(m_TimestampCount == 0)
			return;

		double interpolationTime = Network.time - m_InterpolationBackTime;

		if(m_BufferedState[0].timestamp > interpolationTime)
		{
			for(int i = 0; i < m_TimestampCount; i++)
			{
				if(m_BufferedState[i].timestamp <= interpolationTime || i == m_TimestampCount - 1)
				{
					State rhs = m_BufferedState[Mathf.Max(i - 1, 0)];
					State lhs = m_BufferedState[i];

					double length = rhs.timestamp - lhs.timestamp;
					float t = 0.0f;
					if(length > 0.0001)
						t = (float)((interpolationTime - lhs.timestamp) / length);

					transform.position = Vector3.Lerp(lhs.pos, rhs.pos, t);
					transform.rotation = Quaternion.Slerp(lhs.rot, rhs.rot, t);
					return;
				}
			}
		}
		else
		{
			State latest = m_BufferedState[0];
			float extrapolationLength = (float)(interpolationTime - latest.timestamp);
			if(extrapolationLength < 0.5f)
			{
				transform.position = latest.pos + latest.velocity * extrapolationLength;
				transform.rotation = latest.rot;
				rigidbody.velocity = latest.velocity;
				rigidbody.angularVelocity = latest.angularVelocity;
			}
		}
	}
}
