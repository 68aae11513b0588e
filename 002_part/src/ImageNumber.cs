/*
 * Shows an integer with a row of UITexture digit sprites. SetNumber splits the number into digits
 * stored lowest first. SetTexture points each sprite's UV rect at that digit's cell on the strip.
 * SetTransform shows only as many sprites as there are digits and places them by pivot. m_Number
 * needs at least as many entries as the number has digits.
 */
using UnityEngine;

[System.Serializable]
public class ImageNumber : MonoBehaviour
{
	public GameObject[] m_Number;
	public float m_TextureWidth = 32;
	public float m_TilingX = 0.001953125f;
	public float m_TilingY = 0.36f;
	public float m_TilingXOffset = 0.06640625f;
	public float m_OffsetX = 0.0625f;
	public float m_OffsetY = 0.625f;
	public float m_SpaceBTWLetters = -5;
	public enum Pivot 	{ Left,Right,Center};
	public Pivot m_Pivot = Pivot.Center;
	
	public virtual void  SetNumber ( int  number  ){
		
		//Transform number to char array
		string numberStr = number.ToString();
		if(!string.IsNullOrEmpty(numberStr))
		{
			char[] numberChar = numberStr.ToCharArray();
			int[] numberRevArray = new int[numberChar.Length]; 
			for(int i = 0;i < numberChar.Length;i++)
				numberRevArray[numberRevArray.Length - i - 1] = (int)numberChar[i] - 48;
			
			SetTexture(numberRevArray);			
			SetTransform(numberRevArray);
		}
	}

	public virtual void  SetTexture ( int[] numberArray  ){

		if(numberArray != null )
		{
			for(int i = 0;i < numberArray.Length;i++)
			{
				Rect rect;
				// The strip runs 1 to 9 then 0, so 0 uses cell 9 and digit n uses cell n-1.
				if(numberArray[i] == 0)
					rect = new Rect(m_TilingX + 9 * m_TilingXOffset,m_TilingY,m_OffsetX,m_OffsetY);
				else
					rect = new Rect(m_TilingX + (numberArray[i] - 1) * m_TilingXOffset,m_TilingY,m_OffsetX,m_OffsetY);
					
				(m_Number[i].GetComponent(typeof(UITexture)) as UITexture).uvRect = rect;
			}
		}
	}
	
	public virtual void  SetTransform ( int[] numberArray  ){

		if(numberArray != null )
		{
			int i = 0;
			for(;i < m_Number.Length;i++)
			{
				if(i < numberArray.Length)
					m_Number[i].SetActiveRecursively(true);
				else
					m_Number[i].SetActiveRecursively(false);
			}

			float[] numberTextureSize = new float[numberArray.Length]; 
			for(i = 0;i < numberArray.Length;i++)
				numberTextureSize[i] = (numberArray[i] != 1 ? m_TextureWidth * 0.5f : m_TextureWidth * 0.4f);
			
			float startPos = 0;
			switch(m_Pivot)
			{
			// Example for 12 at width 32 and gap -5: Left puts the tens digit's centre at 0 and
			// the ones at 23.8; Center spans -26.3 to 26.3; Right puts the ones digit at 0 and the
			// tens at -23.8.
			case Pivot.Left:
				startPos = 0;
				for(i = 0;i < numberTextureSize.Length;i++)
					startPos += numberTextureSize[i] * 2;
				startPos += (numberTextureSize.Length - 1) * m_SpaceBTWLetters;
				if(numberTextureSize.Length == 1)
					startPos = numberTextureSize[0];
				else
					startPos -= numberTextureSize[numberTextureSize.Length - 1];
				break;
			case Pivot.Center:
				startPos = 0;
				for(i = 0;i < numberTextureSize.Length;i++)
					startPos += numberTextureSize[i] * 2;
				startPos += (numberTextureSize.Length - 1) * m_SpaceBTWLetters;
				startPos *= 0.5f;
				break;
			case Pivot.Right:
				startPos = numberTextureSize[0];
				break;
			}
			
			for(i = 0;i < numberArray.Length;i++)
			{
				float numberPos = startPos - numberTextureSize[i];
				Vector3 position = m_Number[i].transform.localPosition;
			
				position.x = numberPos;
				m_Number[i].transform.localPosition = position;
				// Steps left by this digit's full width plus the gap; a negative gap makes digits
				// overlap.
				startPos -= numberTextureSize[i] * 2 + m_SpaceBTWLetters;
			}
		}
	}
	
	public virtual void  SetColor ( Color  color  ){
		if(m_Number != null )
			for(int i = 0;i < m_Number.Length;i++)
				(m_Number[i].GetComponent(typeof(UITexture)) as UITexture).color = color;
	}
}
