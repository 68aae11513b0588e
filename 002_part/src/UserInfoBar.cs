/*
 * Fills the player name, level and point labels from the "UserInfo" and "NickName" data on the
 * SharedData object. It also sets the experience bar to exp divided by the experience for the
 * current level, taken from the database component's arrayLevelExp.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class UserInfoBar : MonoBehaviour {
	public UILabel		m_PlayerName;
	public UILabel		m_Level;
	public UILabel		m_Kpoint;

	public void Start() {
		SharedData info			= (SharedData)GameObject.Find("/SharedData").GetComponent(typeof(SharedData));
		Hashtable userData		= (Hashtable)info.getData("UserInfo");
		
		kRacingDB db		= (kRacingDB)info.GetComponent(typeof(kRacingDB));
		
		m_PlayerName.text		= (string)info.getData("NickName");
		m_Level.text			= string.Format(ChangeLanguagePack.GetText(TextType.LEVEL_TEXT), userData["level"], ChangeLanguagePack.GetLevelString(System.Convert.ToInt32(userData["level"])));
		m_Kpoint.text			= string.Format("{0}", userData["kpoint"]);
		
		UISlider levelExpbar	= (UISlider)GameObject.Find("Anchor - ScreenTopLeft/Offset - ExpBar/ExpBar").GetComponent(typeof(UISlider));
		UILabel label			= (UILabel)GameObject.Find("Anchor - ScreenTopLeft/Offset - ExpBar/ExpBar/ExpBarLabel").GetComponent(typeof(UILabel));
		
		int level				= System.Convert.ToInt32(userData["level"]);
		// Indexed directly by the player's level.
		float levelExp			= db.arrayLevelExp[level];
		float exp				= System.Convert.ToSingle(userData["exp"]);
		
		// A required experience of zero or less shows a fixed 0.1 fill instead of dividing.
		// Example: 150 of 600 gives 0.25.
		levelExpbar.sliderValue		= (levelExp <= 0) ? 0.1f : exp / levelExp;
		label.text					= exp.ToString() + "/" + levelExp.ToString();
	}
}
