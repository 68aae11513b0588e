using UnityEngine;

/// <summary>
/// One player slot of the multiplayer room: nickname, car type and ping sprites, and the ready or
/// host mark. State 0 is a guest not yet ready, 1 a ready guest (or this player), 2 the host.
/// </summary>
[System.Serializable]
public class MultiRoomPlayerSlot : MonoBehaviour
{
	public UILabel m_NickLabel;
	public UISprite m_CarTypeSprite;
	public UISprite m_PingSprite;
	public GameObject m_ReadyMark;
	public GameObject m_HostMark;

	public virtual void SetActiveSlot(string nickname, string carTypeSprite, string pingSprite, int state, string guid)
	{
		gameObject.SetActiveRecursively(true);
		m_NickLabel.text = nickname;
		m_CarTypeSprite.spriteName = carTypeSprite;
		m_PingSprite.spriteName = pingSprite;
		m_ReadyMark.SetActiveRecursively(state == 1);
		m_HostMark.SetActiveRecursively(state == 2);
	}

	public virtual void SetUnactiveSlot()
	{
		m_NickLabel.text = string.Empty;
		gameObject.SetActiveRecursively(false);
	}
}
