using UnityEngine;
using System.Collections;

/// <summary>
/// AI driver of the speed race: steers its car from node to node of the stage's AI path (Nodes, in
/// track order, looping) by writing the CarControl inputs on each physics step.
/// </summary>
public class CarExternalInputAI : MonoBehaviour
{
	public SpeedGameMain speedGameMain;
	public GameObject m_AICarObj;
	public ArrayList Nodes = new ArrayList();
	public bool m_UserCarFallow = true;		// ease off while the player is behind
	public float m_ReachDistance = 8;
	public int m_NodeIndex;
	public bool m_Started;

	public virtual void SetNodes(ArrayList nodes)
	{
		Nodes = nodes;
		m_NodeIndex = GetStartNode(transform, nodes);
	}

	public virtual void GameStart()
	{
		m_Started = true;
	}

	/// <summary>
	/// After the finish the car drives on by itself, without following the player.
	/// </summary>
	public virtual void StartFreeRun(ArrayList nodes)
	{
		m_UserCarFallow = false;
		SetNodes(nodes);
	}

	public virtual void FixedUpdate()
	{
		if(!m_Started || Nodes == null || Nodes.Count == 0)
			return;
		Transform node = Nodes[m_NodeIndex] as Transform;
		Vector3 flat = node.position - transform.position;
		flat.y = 0;
		if(flat.magnitude < m_ReachDistance)
			m_NodeIndex = (m_NodeIndex + 1) % Nodes.Count;

		// GetRankState 0: the player's score (laps and checkpoints still to go) is higher, so the
		// player is behind this car.
		float motor = 1;
		if(m_UserCarFallow && speedGameMain != null && speedGameMain.myCar != null && speedGameMain.GetRankState(m_AICarObj) == 0)
			motor = 0.8f;
		DriveTo((CarControl)GetComponent(typeof(CarControl)), (Nodes[m_NodeIndex] as Transform).position, motor);
	}

	public static int NearestNode(Vector3 pos, ArrayList nodes)
	{
		int best = 0;
		for(int i = 1; i < nodes.Count; i++)
			if(Vector3.Distance(pos, (nodes[i] as Transform).position) < Vector3.Distance(pos, (nodes[best] as Transform).position))
				best = i;
		return best;
	}

	/// <summary>
	/// The first node ahead of the car: the nearest one, or the one after it when the car is already
	/// nearer to that than the nearest node is (the car has passed the nearest node).
	/// </summary>
	public static int GetStartNode(Transform car, ArrayList nodes)
	{
		int best = NearestNode(car.position, nodes);
		Vector3 next = (nodes[(best + 1) % nodes.Count] as Transform).position;
		if(Vector3.Distance(car.position, next) < Vector3.Distance((nodes[best] as Transform).position, next))
			best = (best + 1) % nodes.Count;
		return best;
	}

	/// <summary>
	/// Steers toward target (full lock at 45 degrees off the nose) and drives forward with motor,
	/// cutting the throttle above the car's maxSpeed (km/h).
	/// </summary>
	public static void DriveTo(CarControl car, Vector3 target, float motor)
	{
		Vector3 local = car.transform.InverseTransformPoint(target);
		float angle = Mathf.Atan2(local.x, local.z) * Mathf.Rad2Deg;
		car.steerInput = Mathf.Clamp(angle / 45, -1, 1);
		car.gearInput = 1;
		car.motorInput = car.rigidbody.velocity.magnitude * 3.6f > car.maxSpeed ? 0 : motor;
		car.brakeInput = 0;
		car.handbrakeInput = 0;
	}
}
