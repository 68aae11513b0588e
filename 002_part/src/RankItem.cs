using UnityEngine;
using System;
using LitJson;
using Mono.Data.Sqlite;

[Serializable]
#if UNITY_EDITOR
public
#else
internal
#endif
class RankItem
{
	public int index;
	public int rank;
	public int carID;
	public string userID;
	public int userWin;
	public int userLose;
	
	// 생성자;
	public RankItem() { this.rank = -1;  this.carID = 0;   this.userID = "-"; this.userWin = 0; this.userLose = 0;  }
	public RankItem(int rank, int carID, string userID, int userWin, int userLose)	{ this.rank = rank; this.carID = carID; this.userID = userID; this.userWin = userWin; this.userLose = userLose; }
	public RankItem(int index, int rank, int carID, string userID, int userWin, int userLose) { this.index = index; this.rank = rank; this.carID = carID; this.userID = userID; this.userWin = userWin; this.userLose = userLose;}
};
