using UnityEngine;
using System.Collections;

/// <summary>
/// AI driver of the quiz race: asks ShortestPath for the route from the node it stands on to a
/// target node (the correct answer's node, or a free node after it took a coin) and drives along
/// the path it is handed, writing the CarControl inputs on each physics step.
/// </summary>
public class CarExternalInputSMAI : MonoBehaviour
{
	public ShortestPath m_ShortestPath;
	public ArrayList Nodes = new ArrayList();	// Transforms, indexed by node id
	public int[] m_FreeNodes;
	public int m_CurNode;
	public int m_TargetNode = -1;
	public int[] m_Path;
	public int m_PathIdx;
	public float m_ReachDistance = 5;

	public virtual void SetTarget(int des)
	{
		m_TargetNode = des;
		m_ShortestPath.PathListReq(m_CurNode, des, this);
	}

	/// <summary>
	/// ShortestPath's answer: node ids from src to des, padded with -1.
	/// </summary>
	public virtual void SetPathList(int src, int des, int[] path)
	{
		if(des != m_TargetNode)
			return;
		m_Path = path;
		m_PathIdx = 0;
	}

	/// <summary>
	/// The car took a coin: it leaves for a random free node.
	/// </summary>
	public virtual void Touched()
	{
		if(m_FreeNodes != null && m_FreeNodes.Length > 0)
			SetTarget(m_FreeNodes[Random.Range(0, m_FreeNodes.Length)]);
	}

	public virtual void FixedUpdate()
	{
		CarControl car = (CarControl)GetComponent(typeof(CarControl));
		if(m_Path == null || m_PathIdx >= m_Path.Length || m_Path[m_PathIdx] < 0) {
			car.motorInput = 0;
			car.brakeInput = 1;
			return;
		}
		Transform node = Nodes[m_Path[m_PathIdx]] as Transform;
		Vector3 flat = node.position - transform.position;
		flat.y = 0;
		if(flat.magnitude < m_ReachDistance) {
			m_CurNode = m_Path[m_PathIdx++];
			return;
		}
		CarExternalInputAI.DriveTo(car, node.position, 1);
	}
}
