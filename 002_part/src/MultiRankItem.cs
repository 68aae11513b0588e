/*
 * Fills one row of a rank list from a zero-based rank, a car index, a user ID and win/loss counts.
 * SetRankItem picks a medal sprite or a number for the position, then chooses and tints a car
 * sprite. It builds a games, wins and win-rate line through the language pack and colors the row
 * when it is the player's own.
 */
using UnityEngine;

[System.Serializable]
public class MultiRankItem : MonoBehaviour 
{
	// rank 아이템 - 전체 매치
	// rank 아이템 - 친구 매치
	public UISprite m_RankSprite;		// 1등에서 3등까지
	public ImageNumber	m_RankImageNumber;	// 3등이상부터
	public UISprite m_CarSprite;

	public UILabel m_UserID;
	public UILabel m_UserRating;
	public UILabel m_UserRatingShadow;

	public GameObject m_RankMe;	// 본인 표시 - 전체 매치
	public GameObject m_DotTop;
	public GameObject m_DotBtm;

	/// <summary>
	/// Indexed by zero-based rank 0 to 2.
	/// </summary>
	string[] rankSpriteName = new string[]{"rank_1st", "rank_2nd", "rank_3rd"};
	/// <summary>
	/// carID indexes this array directly, so it must be 0 to 11.
	/// </summary>
	string[] carSpriteName = new string[]{"k3", "k5", "morning", "ray", "sorento_r", "sportage_r", "pride", "gt",
					"k7", "k9", "mohave", "soul"};

	public void SetRankItem (int rank, int carID, string userID, int userWin, int userLose, bool isMine)
	{
		transform.name = string.Format("Rank{0}", rank);
		if(m_DotTop != null) m_DotTop.SetActiveRecursively(false);
		if(m_DotBtm != null) m_DotBtm.SetActiveRecursively(false);

		// Negative ranks show the "none" sprite. Ranks 3 and up show a number one higher, so rank
		// 3 displays 4.
		if(rank < 3)
		{
			if(rank < 0)
			{
				if(m_RankSprite != null) m_RankSprite.spriteName = "rank_number_none";
			}
			else
			{
				if(m_RankSprite != null) m_RankSprite.spriteName = rankSpriteName[rank];
			}
			
			
			if(m_RankImageNumber != null) m_RankImageNumber.gameObject.SetActiveRecursively(false);
		}
		else
		{
			rank = rank + 1;

			if(m_RankImageNumber != null) m_RankImageNumber.SetNumber(rank);
			if(m_RankSprite != null) m_RankSprite.gameObject.SetActiveRecursively(false);
		}

		if(m_RankSprite != null) m_RankSprite.MakePixelPerfect();

		// rank is still -1 here because only ranks of 3 or more were incremented.
		if(userID == "-" || rank == -1)
		{
			if(!isMine)
			{
				// Unknown entries from other users show car index 1 tinted black.
				carID = 1;
				m_CarSprite.color = new Color(0, 0, 0, 1);
			}
			else
			{
				m_CarSprite.color = new Color(1, 1, 1, 1);
			}
		}
		else
		{
			m_CarSprite.color = new Color(1, 1, 1, 1);
		}

		m_CarSprite.spriteName = carSpriteName[carID];
		m_UserID.text = userID;
		string ratingFormat = "{0}{1} / {2}{3} ({4} {5}%)";
		// Truncated to a whole percent: 3 wins and 1 loss give 75, and zero games give 0.
		var winRate = (int)( (userWin + userLose) != 0 ? ((float.Parse(userWin.ToString()) / float.Parse((userWin + userLose).ToString()))) *100 : 0);
		m_UserRating.text = string.Format(ratingFormat, userWin + userLose, ChangeLanguagePack.GetText( TextType.ROUND ), userWin, ChangeLanguagePack.GetText( TextType.WIN ), ChangeLanguagePack.GetText( TextType.RATING ), winRate);

		if(isMine)
		{
			// Marks the player's own row.
			Color color = new Color(1, (float)185/255, (float)33/255, 1);
			if(m_RankImageNumber != null) m_RankImageNumber.SetColor(color);
			m_UserID.color = color;
			m_UserRating.color = color;
		}
		else
		{
			Color color = new Color(1, 1, 1, 1);
			// The own-rank marker is only hidden here.
			if(m_RankMe != null) m_RankMe.SetActiveRecursively(false);
			if(m_RankImageNumber != null) m_RankImageNumber.SetColor(color);
			m_UserID.color = color;
			m_UserRating.color = color;
		}
	
	}
}
