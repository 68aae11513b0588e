using System;
using UnityEngine;

/// <summary>
/// Text of the old HUD: _userStr is the string it shows (colour buttons keep their colour name in it).
/// </summary>
[Serializable]
public class ExText : MonoBehaviour
{
	public string _userStr;

	public virtual void SetText(string txt)
	{
		_userStr = txt;
	}
}
