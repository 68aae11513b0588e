/*
 * Fills a grid with one FriendItem per database friend row, then handles invites. A click on an
 * item not yet invited sends name and phone number through a new SMwww component, which answers in
 * ResSendInvite with the request's table plus its "www" result. On success the invite is stored in
 * the database and the item is marked done.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The mode select screen, as far as its friend invite list: the rows come from the phone's
/// contacts merged with the invites stored in the database, and an invite goes to the web server.
/// </summary>
[Serializable]
public class ModeSelectMain : MonoBehaviour
{
	public GameObject m_ListGridRoot;
	public GameObject m_ListItemPrefab;
	public SharedData m_SharedData;
	public kRacingDB m_Database;

	public virtual void Start()
	{
		GameObject go = GameObject.Find("/SharedData");
		m_SharedData = (SharedData)go.GetComponent(typeof(SharedData));
		m_Database = (kRacingDB)go.GetComponent(typeof(kRacingDB));
		SetFriendsList();
	}

	public virtual void SetFriendsList()
	{
		ArrayList friends = m_Database.GetFriendsList();
		for (int i = 0; i < friends.Count; i++)
		{
			Hashtable friend = (Hashtable)friends[i];
			GameObject item = NGUITools.AddChild(m_ListGridRoot, m_ListItemPrefab);
			FriendItem friendItem = (FriendItem)item.GetComponent(typeof(FriendItem));
			friendItem.m_Target = gameObject;
			friendItem.SetItem((string)friend["name"], (string)friend["phoneno"], (string)friend["invite"]);
		}
		// Sent once, after every item is added, so the grid lays them out together.
		m_ListGridRoot.SendMessage("Reposition", SendMessageOptions.DontRequireReceiver);
	}

	public virtual void OnInviteClick(string name, string phoneNo, FriendItem item)
	{
		if (item.doneInvite)
			return;
		Hashtable para = new Hashtable();
		para["name"] = name;
		para["phoneno"] = phoneNo;
		para["item"] = item;
		// A new SMwww component is added for each invite.
		SMwww www = (SMwww)gameObject.AddComponent(typeof(SMwww));
		www.SendInvite(para, gameObject, "ResSendInvite");
	}

	public virtual void ResSendInvite(Hashtable para)
	{
		WWW www = para["www"] as WWW;
		// The reply fails on a transfer error or when its unescaped text starts with "-1" before
		// the first ':', e.g. "-1:x".
		if (www.error != null || WWW.UnEscapeURL(www.text, System.Text.Encoding.UTF8).Split(':')[0].Equals("-1"))
		{
			SMDebug.Log("ResSendInvite Error = " + (www.error != null ? www.error : www.text));
			return;
		}
		m_Database.SetFriendInvite((string)para["name"], (string)para["phoneno"]);
		// Every row with the same phone number gets invite "true".
		foreach (Hashtable friend in m_Database.GetFriendsList())
			if ((string)friend["phoneno"] == (string)para["phoneno"])
				friend["invite"] = "true";
		((FriendItem)para["item"]).SetInviteDone();
	}
}
