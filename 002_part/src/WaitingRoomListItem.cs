using UnityEngine;

/// <summary>
/// A room in the list of open rooms. The room sprite tells the map an observer follows into a
/// running game (MultiRoomMain(Online).StartObserverProcess).
/// </summary>
[System.Serializable]
public class WaitingRoomListItem : MonoBehaviour
{
	public UISprite m_SelectedMap;
}
