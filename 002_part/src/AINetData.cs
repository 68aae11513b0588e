using UnityEngine;
using System;
using System.Collections;

/*
 * 네트워크 데이터 
 */
[Serializable]
public class NetData{

	public int	numNode			 	;			//노드 숫자
	public int	numLink				;			//링크 숫자
	public int	maxLeg				;			//최대 +
	public LinkData[]	Links		;			//다음 링크들 부터 끝까지 링크 번호
	public ArrayList	Nodes		;			//노드 정보
	public int[]	A1				;			//다음 링크들 부터 끝까지 노드 번호
	public int[]	A2				;			//A1 안에서 각 링크별 갯수
	public int[]	A3				;			//A1 안에서 시작 번호
	public int[]	answerList		;			//답 정보
	public int[]	freeNodes		;			//이상한 것 먹으면 올려보내기
	
}
[Serializable]
public class AINetData : MonoBehaviour
{
	public	int	numLink				= 133;			// 링크 총 갯수 
	public	int	numNode			 	= 38;			// 노드 총 갯수 
	public  int maxLeg				= 5;			//
	/// <summary>
	/// The array length should match numLink.
	/// </summary>
	public	LinkData[]	Links		= new LinkData[133];			//
	public int[]	answerList		= new int[12];	//
	public int[]	FreeNodes		= new int[20];
	
	private ArrayList	Nodes		= new ArrayList();
	private ShortestPath m_ShortestPath;
	private int[]		A1;			//다음 링크들 부터 끝까지 노드 번호
	private int[]		A2;			//A1 안에서 각 링크별 갯수
	private int[]		A3;			//A1 안에서 시작 번호 
	private NetData 	netData = new NetData();

	public virtual int getNumLink(){		return numLink;}
	public virtual int getNumNode(){		return numNode;}
	public virtual int getMaxLeg(){			return maxLeg;}
	public virtual LinkData[] getLinks(){	return Links;}
	public virtual ArrayList getNodes(){	return Nodes;}
	public virtual int[] getFreeNodes(){ 	return FreeNodes;}
	public virtual NetData getNetData(){  	return netData; }

	/// <summary>
	/// Links must already be sorted by I, as SetLinkLen does. For each run of equal I, A1 holds the
	/// node, A3 the index of its first link and A2 its link count. For example, I = 0,0,1 gives A1
	/// [0,1], A3 [0,2] and A2 [2,1].
	/// </summary>
	public virtual void  DataInit()
	{
	    int 	i = 0;
	    int 	k = 0;    
		int		prevNode=0;
		int		inGroup=0;	
		int		group = 0;
		int		node = 0;	
		int		extraLinks = 0;	
	
		// There can be at most numNode+1 distinct start nodes.
		A1 = new int[numNode+1];
		A2 = new int[numNode+1];
		A3 = new int[numNode+1];

	
		for(i=0;i<=numNode;i++)
		{
		       A1[i]=0;
		       A2[i]=0;
		       A3[i]=0;
		}
	   
		//링크 구조체의 첫번쨰 노드를 기준으로 두번째 노드 정리
		group=0;   
		for(i=0;i<Links.Length;i++)
		{        
			node = Links[i].I;   
		
			if( inGroup == 1 )  
			{
				if( node != prevNode )       
				{//새로운 것
				         A2[group++] = ++extraLinks;  
				         extraLinks=0;
				         inGroup=0;    
				}
				else
				{//동일한 것
				         extraLinks++;
				         k++;
				}
			}

			if( inGroup == 0 )
			{
				  A1[group] = Links[i].I;
				  A3[group] = k++;
				  prevNode = node;
				  inGroup=1;
			}
		}
		   
		// The loop leaves the last group's count open, so it is closed here.
		A2[group] = ++extraLinks;        
	 

	//정보 저장
		netData.numNode		= numNode;						// 총 노드 갯수
		netData.numLink		= numLink;						// 총 링크 갯수
		netData.maxLeg		= maxLeg;						// 노드간 최대 갯수
		netData.Links		= Links;
		netData.Nodes		= Nodes;
		
		netData.A1			= A1;
		netData.A2			= A2;
		netData.A3			= A3;
		netData.answerList	= answerList;
		netData.freeNodes	= FreeNodes;

	}
   
	public virtual void SetLinkLen(ArrayList nodes)
	{
		Transform tmpNode1 = null;
		Transform tmpNode2 = null;
		Vector3 N1 = new Vector3();
		Vector3 N2 = new Vector3();
	
		//기존 구조체 링크를 정리
		quickSort(Links);
	
		int i;
				
		//간선 길이 설정
		if (nodes.Count > 0) 
		{
			Nodes = nodes;
	
			for (i = 0; i < Links.Length; i++) {
				tmpNode1 = Nodes[Links[i].I] as Transform;
	
				N1 = tmpNode1.position;
				tmpNode2 = Nodes[Links[i].J] as Transform;
				N2 = tmpNode2.position;
				// Only x and z count, so height is ignored. For example, (0,5,0) to (3,0,4) gives
				// 5.
				Links[i].Len = Mathf.Sqrt((N1.x - N2.x) * (N1.x - N2.x) + (N1.z - N2.z) * (N1.z - N2.z));
			}
		}
		DataInit();
	}
	  
	public virtual void quickSort(LinkData[] link)
	{
		int	count = link.Length;
		q_sort(link, 0, count - 1);
	}
	public virtual void q_sort(LinkData[] link, int left, int right)
	{
		LinkData tmp = null;
		int 	L;
		int		R;
		LinkData pivot = null;


		if( left < right )
		{
	   		L = left;
	   		R = right;
	   		pivot = link[left];
	   
	   		while( L < R )
	   		{
	               while( link[R].I * 1000 + link[R].J  > pivot.I * 1000 + pivot.J) R--;
	               while((L < R) && (link[L].I * 1000 + link[L].J <= pivot.I * 1000 + pivot.J)) L++;
	               
	               tmp = link[L];
	               link[L] = link[R];
	               link[R] = tmp;
	   		}
	   
					// Puts the pivot at its final slot L, then sorts each side.
					link[left] = link[L];
					link[L] = pivot;
	               q_sort(link, left, L-1);
	               q_sort(link, L+1, right);
		}
	}
}
