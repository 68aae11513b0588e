using UnityEngine;

/// <summary>
/// The eye or mouth of a car's face. Its texture holds the expressions side by side; a frame is
/// shown by moving the texture offset. SetCarDeco sets the lasting expression, SetCarDecoTime
/// shows one for a while and then goes back to it.
/// </summary>
[System.Serializable]
public class CarDecorate : MonoBehaviour
{
	public int m_FrameNum = 6;
	public int m_BaseDeco = 0;
	public int m_CurDeco = 0;
	public float m_DecoTime = 0;

	public virtual void Update()
	{
		if (m_DecoTime > 0)
		{
			m_DecoTime -= Time.deltaTime;
			if (m_DecoTime <= 0)
				ResetTime();
		}
	}

	public virtual void SetCarDeco(int idx)
	{
		m_BaseDeco = idx;
		if (m_DecoTime <= 0)
			ShowDeco(idx);
	}

	public virtual void SetCarDecoTime(int idx, float time)
	{
		m_DecoTime = time;
		ShowDeco(idx);
	}

	public virtual void ResetTime()
	{
		m_DecoTime = 0;
		ShowDeco(m_BaseDeco);
	}

	public virtual void ShowDeco(int idx)
	{
		m_CurDeco = idx;
		if (renderer != null)
			renderer.material.SetTextureOffset("_MainTex", new Vector2((float)idx / m_FrameNum, 0));
	}
}
