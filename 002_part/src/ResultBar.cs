/*
 * Lays out one result row for the screen size and fills it with a car, name, time, coin count and
 * rank. Start derives a bar width in a space treated as 800 units tall, scales the back and front
 * bars to it, then places each child along x from the bar's edges. The Set methods only write
 * text, materials or textures into the children's UILabel and UITexture components.
 */
using UnityEngine;

[System.Serializable]
public class ResultBar : MonoBehaviour
{
	public GameObject[] m_ResultBar; // 0 == back, 1 == front
	public Texture[] m_ResultCountTex;
	public GameObject m_ResultCoin;
	public GameObject m_ResultMulti;
	public GameObject m_ResultMultiShadow;
	public GameObject m_ResultCoinNum;
	public GameObject m_ResultCoinNumShadow;
	public GameObject m_ResultCount;
	public GameObject m_ResultCar;
	public GameObject m_ResultName;
	public GameObject m_ResultNameShadow;
	public GameObject m_ResultTime;
	public GameObject m_ResultTimeShadow;

	public Material[] m_ResultCarTypeMtrl;

	public virtual void Start () {
		float width = Screen.width;
		float height = Screen.height;
		// For 1024x768, vw is 1.0417, outWidth 533.3 and backWidth 1018.7.
		float vw = 800.0f/height;
		int tmppos = (int)(400*1.0f); 
		float outWidth = width*vw*0.5f;
		float inWidth = outWidth * 0.5f;
		float midHeight = tmppos * 0.5f;
		// Capped at 1200: on 1920x1080, 1422.2 - 48 exceeds the cap, so 1200 is used.
		float backWidth = outWidth*2-48 <= 1200.0f ? outWidth*2-48 : 1200.0f;

		{
			float backScale	= backWidth;
			Vector3 localscale 	= m_ResultBar[0].transform.localScale;
			localscale.x 	= backScale;
			m_ResultBar[0].transform.localScale = localscale;
		}

		{
			// The front bar is 72 units narrower than the back bar.
			float frontScale = backWidth - 72.0f;
			Vector3 localscale = m_ResultBar[1].transform.localScale;
			localscale.x = frontScale;
			m_ResultBar[1].transform.localScale = localscale;
		}
		
		{
			//カウント位置(ポジション x の正規化に必要なのでスケールが決まってからじゃないと表記ずれる)
			float resultCountPos = -(backWidth/2-20)+m_ResultCount.transform.localScale.x*0.5f+3;
			Vector3 resultCountLocalPos = m_ResultCount.transform.localPosition;
			resultCountLocalPos.x = resultCountPos;
			m_ResultCount.transform.localPosition = resultCountLocalPos;
			
			
			// The car stays at x = 0 whatever the bar width.
			float carPos = 0;
			Vector3 carLocal = m_ResultCar.transform.localPosition;
			carLocal.x = carPos;
			m_ResultCar.transform.localPosition = carLocal; 
			
			// -(backWidth/2-20) is the left edge inset by 20, and the name sits 160 past it.
			float namePos = -(backWidth/2-20)+160;
			Vector3 nameLocal = m_ResultName.transform.localPosition;
			nameLocal.x = namePos;
			m_ResultName.transform.localPosition = nameLocal;
			
			// Shadows sit 1.6 to the right of their labels, here and for time, multiplier and coin
			// number.
			float nameSPos = -(backWidth/2-20)+160+1.6f;
			Vector3 nameSLocal = m_ResultNameShadow.transform.localPosition;
			nameSLocal.x = nameSPos;
			m_ResultNameShadow.transform.localPosition = nameSLocal;
			
			
			
			
			float timePos = backWidth/2-20-7.5f;
			Vector3 timeLocal = m_ResultTime.transform.localPosition;
			timeLocal.x = timePos;
			m_ResultTime.transform.localPosition = timeLocal;
			
			
			
			float timeSPos = backWidth/2-20-7.5f+1.6f;
			Vector3 timeSLocal = m_ResultTimeShadow.transform.localPosition;
			timeSLocal.x = timeSPos;
			m_ResultTimeShadow.transform.localPosition = timeSLocal;
			
			// When a coin object is assigned, the multiplier and coin-number objects and their
			// shadows must be assigned too.
			if(m_ResultCoin != null)
			{
				// With backWidth 1200 the coin lands at 600 - 20 - 290 = 290.
				float coinPos = backWidth/2-20-290;
				Vector3 coinLocal = m_ResultCoin.transform.localPosition;
				coinLocal.x = coinPos;
				m_ResultCoin.transform.localPosition = coinLocal;
				
				float multiPos = backWidth/2-20-250;
				Vector3 multiLocal = m_ResultMulti.transform.localPosition;
				multiLocal.x = multiPos;
				m_ResultMulti.transform.localPosition = multiLocal;
				
				float multiSPos = backWidth/2-20-250+1.6f;
				Vector3 multiSLocal = m_ResultMultiShadow.transform.localPosition;
				multiSLocal.x = multiSPos;
				m_ResultMultiShadow.transform.localPosition = multiSLocal;
				
				float coinNumPos = backWidth/2-20-235;
				Vector3 coinNumLocal = m_ResultCoinNum.transform.localPosition;
				coinNumLocal.x = coinNumPos;
				m_ResultCoinNum.transform.localPosition = coinNumLocal;
				
				float coinNumSPos = backWidth/2-20-235+1.6f;
				Vector3 coinNumSLocal = m_ResultCoinNumShadow.transform.localPosition;
				coinNumSLocal.x = coinNumSPos;
				m_ResultCoinNumShadow.transform.localPosition = coinNumSLocal;
			}
		}
	}

	/// <summary>
	/// A negative type hides the whole row and its children, and otherwise it indexes
	/// m_ResultCarTypeMtrl.
	/// </summary>
	public virtual void SetCar (int type) {
		if (type < 0)
			this.gameObject.SetActiveRecursively (false); 
		else 
			((UITexture)m_ResultCar.GetComponent(typeof(UITexture))).material = m_ResultCarTypeMtrl [type];
	}
	
	public virtual void SetName(string name) {
		((UILabel)m_ResultName.GetComponent(typeof(UILabel))).text = name;
		((UILabel)m_ResultNameShadow.GetComponent(typeof(UILabel))).text = name;
	}

	/// <summary>
	/// Writes the count as plain decimal text.
	/// </summary>
	public virtual void SetCoin(int count) {
		((UILabel)m_ResultCoinNum.GetComponent(typeof(UILabel))).text = string.Format("{0}", count);
		((UILabel)m_ResultCoinNumShadow.GetComponent(typeof(UILabel))).text = string.Format("{0}", count);
	}

	public virtual void SetRank(int rank) {
		// Ranks at or past the texture count, or an inactive count object, leave the image
		// unchanged.
		if (m_ResultCountTex.Length <= rank || !m_ResultCount.active) return;
		((UITexture)m_ResultCount.GetComponent(typeof(UITexture))).material.SetTexture("_MainTex", m_ResultCountTex[rank]);
	}
	
	/// <summary>
	/// Label and shadow get the same text.
	/// </summary>
	public virtual void SetTime(string time) {
		((UILabel)m_ResultTime.GetComponent(typeof(UILabel))).text = time;
		((UILabel)m_ResultTimeShadow.GetComponent(typeof(UILabel))).text = time;
	}

	public virtual void Main () {
	}
}
