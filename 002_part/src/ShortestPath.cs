using System;
using System.Collections;
using UnityEngine;

/// Remind
/// 1. 함수의 인자 값은 입력 ( 중요한 Flag 값이 생기면 해당 객체의 멤버변수로 존재 ) 
/// 2. 함수의 리턴 값은 출력 ( 여러개 일 경우 Reference 인자로 출력 )
/// 3. 그 외의 구문(ex.Local 변수 선언) 은 되도록 받지 않기
/// if need, reference arg

[Serializable]
public class LinkData
{

	public int I;
	public int J;
	public float Len;
}

[Serializable]
public class ShortPathReq
{

	public CarExternalInputSMAI car;
	public int src;
	public int des;
}

[Serializable]
public class BackNodeList
{

	public int src;
	public int[] backNode;
	
	public BackNodeList()
	{ src = -1; }
}

[Serializable]
public class ShortestPath : MonoBehaviour
{

	public ArrayList m_Cars = new ArrayList();

	private ArrayList Nodes = new ArrayList();
	private AINetData m_aiNet;
	private NetData m_net;
	/// <summary>
	/// Defaults until SetNetData replaces them.
	/// </summary>
	private int numLink = 133;
	private int numNode = 38;
	private int maxLeg = 5;

	private LinkData[] Links;

	private int m_type = 2;

	// For BackNodeList
	private int[] OldBackNode;
	/// 이전 목적지 
	/// 이전 목적지 까지의 노드 리스트
	private BackNodeList[] BackNodeArray;

	private UnityScript.Lang.Array ShortPathReqQueue = new UnityScript.Lang.Array();

	// For GetPathList
	private int BackNode_SrcNo = -1;

	public NodePoint[] NodePoints;
	
	private int[] A1;
	private int[] A2;
	private int[] A3;
	
	private float SearchDelayTime = 0.02f;
	
	public virtual void  AddCar ( GameObject car  ){
		m_Cars.Add(car);
	}

	
	public virtual int getNumLink(){
		return numLink;
	}
	
	public virtual int getNumNode(){
		return numNode;
	}
	
	public virtual LinkData[] getLinks(){
		return Links;
	}

	public virtual void  SetNetData ( AINetData net  ){
		m_aiNet = net;
		m_net = m_aiNet.getNetData();
		
		numLink = m_net.numLink;
		numNode = m_net.numNode;
		maxLeg = m_net.maxLeg;
		Links = m_net.Links;
		
		
		Nodes = m_net.Nodes;
		
		A1 = m_net.A1;
		A2 = m_net.A2;
		A3 = m_net.A3;
		
		int i = 0;
		int j = 0;
		
		// Sized numNode+1 so ids 0..numNode index directly; src -1 means no cached search for that
		// source.
		BackNodeArray = new BackNodeList[numNode + 1];
		for (i = 0; i <= numNode; i++)
		{
		    BackNodeArray[i] = new BackNodeList();
		    BackNodeArray[i].backNode = new int[numNode + 1];
		    BackNodeArray[i].src = -1;
		    for (j = 0; j <= numNode; j++)
		        BackNodeArray[i].backNode[j] = -1;
		}
	}
	
	/// <summary>
	/// Shortest search from src, following node i's links A3[i]..A3[i]+A2[i]-1. Stores each node's
	/// predecessor in BackNodeArray[src].backNode, and 9999 means unreached.
	/// </summary>
	private int ShortPath ( int src  ){
		var i = new int();
		var cf_1 = new int();
		var pstop = 0;
		/// pstop: 탐색 평선상의 마지막 노드의 인덱스 
		var NQ = 1;
		/// NQ: 탐색 평선 상에 놓인 노드 갯수 
		float BigNum = 9999;
		var leastLen = new float();
		/// 탐색 평선 상에서의 최소 길이 
		var LL = new int[2 * (numNode + 1)];
		/// LL: 탐색 평선 (탐색이 필요한 지역 표시, 비트 0 : 탐색 필요, 비트 1 : 탐색 완료)(최단경로 길이 정보를 탐색 평선에서 관리) 
		var TmpDistance = new float[(numNode + 1)];
		/// TmpDistance: 지역의 최단경로 길이 정보(원소의 인덱스가 지역 번호) 
		var BackNode = BackNodeArray[src].backNode;

		for (i = 0; i <= numNode; i++)
		    TmpDistance[i] = BigNum;
		
		for (i = 0; i < ((numNode + 1) * 2); i++)
		    LL[i] = 0;
		    
		// Slot 0 holds src, so the frontier scan starts at slot 1.
		LL[pstop++] = src;
		
		i = src;
		TmpDistance[i] = 0;
		LL[i] = 0;
		var toArea = -1;
		var exArea = -1;
		var preArea = -1;
		
		while (NQ != 0)
		{
		    cf_1 = A3[i];

		    for (; cf_1 <= (A2[i] + A3[i] - 1); cf_1++)
		    {
		        toArea = Links[cf_1].J;
		        exArea = Links[cf_1].I;
		        
		        // The first reach appends the node to the frontier; a later shorter route only
		        // updates distance and predecessor.
		        if (TmpDistance[toArea] >= BigNum)
		        {
		            BackNode[toArea] = exArea;
		            TmpDistance[toArea] = TmpDistance[exArea] + Links[cf_1].Len;
		            LL[pstop++] = toArea;
		        }
		        else if (TmpDistance[toArea] > (TmpDistance[exArea] + Links[cf_1].Len))
		        {
		            BackNode[toArea] = exArea;
		            TmpDistance[toArea] = TmpDistance[exArea] + Links[cf_1].Len;
		        }
		    }
		    
		    leastLen = BigNum;
		    NQ = 0;
		    cf_1 = 1;
		    // Picks the unsettled slot with the least distance, with ties going to the lower id.
		    // NQ is 0 when none is left, which ends the loop.
		    for (; cf_1 < pstop; ++cf_1)
		    {
		        preArea = LL[cf_1];
		        
		        if (preArea == -1)
		            continue;
		        
		        if (TmpDistance[preArea] < leastLen)
		        {
		            i = preArea;
		            leastLen = TmpDistance[preArea];
		            NQ = cf_1;
		        }
		        else if (TmpDistance[preArea] == leastLen && preArea < i)
		        {
		            i = preArea;
		            NQ = cf_1;
		        }
		    }
		    
		    // A -1 entry marks the slot settled; node 0 is a node like any other.
		    LL[NQ] = -1;
		}
		
		// Save BackNode
		BackNodeArray[src].src = src;

		return src;
	}
	
	/// <summary>
	/// Returns nodes from src to des, padded with -1; when des equals src the result is just [des].
	/// </summary>
	private int[] GetPathList ( int src  ,   int des  ){
		var SResult = new int[numNode + 1];
	    var TmpResult = new int[numNode + 1];
	    int[] back = null;

		var i = 0;
		var J = new int();
		
		var backCnt = 0;
	    
		for ( i = 0; i <= numNode; i++ )
		    TmpResult[i] = -1;
		    
		if (des == src) {
		    TmpResult[0] = des;
		    return TmpResult;
		}
		
		if (BackNodeArray[src].src != src)
		    ShortPath(src);
		back = BackNodeArray[src].backNode;
		  
		for (i = 1; i <= numNode; i++)
			SResult[i] = -1;
		    
		SResult[0] = des;
		J = des;
		
		// Follows predecessors back from des, at most numNode steps. For example, back[5]=3 and
		// back[3]=1 with src 1 give SResult [3,1].
		for (i = 0; J != src && i < numNode; SResult[i++] = J = back[J])
		    ;
		    
		backCnt = i - 1;
		J = 0;
		
		// Reverses the list and appends des, so the example yields [1,3,5,-1,...].
		for (i = backCnt; i >= 0; i--)
		    TmpResult[J++] = SResult[i];
		    
		TmpResult[J] = des;
		return TmpResult;
	}
	
	/// <summary>
	/// Queued; the car receives the result later through SetPathList.
	/// </summary>
	public virtual void  PathListReq ( int src  ,   int des  ,   CarExternalInputSMAI car  ){
		var req = new ShortPathReq();
		req.src = src;
		req.des = des;
		req.car = car;
		ShortPathReqQueue.push(req);
		// Each new request restarts the 0.02 s delay, so a burst postpones processing.
		SearchDelayTime = 0.02f;
	}
	
	public virtual void  FixedUpdate (){
		SearchDelayTime -= Time.deltaTime;
		// Handles at most one request per step and only after the delay lapses, spreading searches
		// over frames.
		if (ShortPathReqQueue.length<=0 || SearchDelayTime >= 0)
			return;
    
	    ShortPathReq req =  ShortPathReqQueue[0] as ShortPathReq;
	    ShortPathReqQueue.shift();
		
		int src = req.src;
		int des = req.des;
		// Requests outside 0..numNode-1 are dropped and the car gets no reply.
		if (src >= 0 && src < numNode && des >= 0 && des < numNode)
		   req.car.SetPathList(src, des, GetPathList(src, des));
		SearchDelayTime = 0.02f;
	}
}
