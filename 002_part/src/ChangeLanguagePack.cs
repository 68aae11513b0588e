/*
 * Switches NGUI sprites between Korean and English atlases and returns level names and UI text in
 * the current language. The static language field is shared by every instance and by the static
 * helpers. An instance with m_IsMain loads the two language atlases once into static fields and
 * calls ChangeLanguage; an instance with m_IsPopup loads the popup atlases. ChangeLanguage swaps
 * matching sprites through ChangeImage, stores the language, then re-runs Init on every
 * ChangeLanguagePack and Awake on each SetTextType found on a UILabel so they pick up the new
 * value.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ChangeLanguagePack : MonoBehaviour
{
	static public UIAtlas m_LangKOR;
	static public UIAtlas m_PopupKOR;
	static public UIAtlas m_LangENG;
	static public UIAtlas m_PopupENG;

	public UIAtlas m_AtlasKOR;
	public UIAtlas m_AtlasENG;
	public bool m_IsMain = false;
	public bool m_AutoChanged = true;
	public bool m_IsPopup = false;
	public bool m_Change = false;

	/// <summary>
	/// Read by GetLevelString, GetText and Init; ChangeLanguage assigns it only after swapping the
	/// atlases.
	/// </summary>
	static public Language language = Language.KOR;
	
	static public string[] arrayLevelNameKor = new string[]
	{
		"루키E",
		"루키D",
		"루키C",
		"루키B",
		"루키A",
		"비기너E",
		"비기너D",
		"비기너C", 
		"비기너B",
		"비기너A",
		"주니어E",
		"주니어D",
		"주니어C",
		"주니어B",
		"주니어A",
		"시니어E",
		"시니어D",
		"시니어C",
		"시니어B",
		"시니어A",
		"아마추어E",
		"아마추어D",
		"아마추어C",
		"아마추어B",
		"아마추어A",
		"프로E",
		"프로D",
		"프로C",
		"프로B",
		"프로A",
		"마스터E",
		"마스터D",
		"마스터C",
		"마스터B",
		"마스터A",
		"슈퍼스타E",
		"슈퍼스타D",
		"슈퍼스타C",
		"슈퍼스타B",
		"슈퍼스타A"
	};

	static public string[] arrayLevelNameEng = new string[]
	{
		"Rookie E",
		"Rookie D",
		"Rookie C",
		"Rookie B",
		"Rookie A",
		"Beginner E",
		"Beginner D",
		"Beginner C", 
		"Beginner B",
		"Beginner A",
		"Junior E",
		"Junior D",
		"Junior C",
		"Junior B",
		"Junior A",
		"Senior E",
		"Senior D",
		"Senior C",
		"Senior B",
		"Senior A",
		"Amateur E",
		"Amateur D",
		"Amateur C",
		"Amateur B",
		"Amateur A",
		"Pro E",
		"Pro D",
		"Pro C",
		"Pro B",
		"Pro A",
		"Master E",
		"Master D",
		"Master C",
		"Master B",
		"Master A",
		"Superstar E",
		"Superstar D",
		"Superstar C",
		"Superstar B",
		"Superstar A"
	};

	/// <summary>
	/// Level is 1-based: level 1 returns the first entry and level 40 the last, while 0 or anything
	/// above 40 throws IndexOutOfRangeException. Every language other than KOR gets the English
	/// names.
	/// </summary>
	static public string GetLevelString(int level)
	{
		if(language == Language.KOR)
			return arrayLevelNameKor[level-1];
		else
			return arrayLevelNameEng[level-1];
		
	}

	/// <summary>
	/// The atlases sit in static fields, so only the first main instance loads them and later ones
	/// skip the load. Init runs for every instance, whether or not it is main or popup.
	/// </summary>
	public virtual void Start()
	{
		if(m_IsMain) 
		{
			if( m_LangKOR == null) 
			{
				// Resources.Load returns null when the asset is missing; that is only logged, and
				// ChangeImage then does nothing for the null atlas.
				m_LangKOR  = (UIAtlas)Resources.Load("LanguagePack/Kor/Lang Atlas/Lang_KOR", typeof(UIAtlas));	
				if(m_LangKOR == null) Debug.Log("Cannot Find (/Resouces/LanguagePack/Kor/Lang Atlas/Lang_KOR, UIAtlas)");
			}
			if( m_LangENG == null) 
			{
				m_LangENG = (UIAtlas)Resources.Load("LanguagePack/Eng/Lang Atlas/Lang_ENG", typeof(UIAtlas));
				if(m_LangENG == null) Debug.Log("Cannot Find (/Resouces/LanguagePack/Eng/Lang Atlas/Lang_ENG, UIAtlas)");
			}
			ChangeLanguage(language);
		}

		if(m_IsPopup)
		{
			if( m_PopupKOR == null) 
			{
				m_PopupKOR  = (UIAtlas)Resources.Load("LanguagePack/Kor/Popup Atlas/Popup_KOR", typeof(UIAtlas));
				if(m_PopupKOR == null) Debug.Log("Cannot Find (/Resouces/LanguagePack/Kor/Popup Atlas/Popup_KOR, UIAtlas)");
			}
			if( m_PopupENG == null) 
			{
				m_PopupENG = (UIAtlas)Resources.Load("LanguagePack/Eng/Popup Atlas/Popup_ENG", typeof(UIAtlas));
				if(m_PopupENG == null) Debug.Log("Cannot Find (/Resouces/LanguagePack/Eng/Popup Atlas/Popup_ENG, UIAtlas)");
			}
		}

		Init();
	}
	

	/// <summary>
	/// The instance's own atlas pair is applied only when both are assigned. A popup instance sets
	/// the atlas of the UISprite on its own object to the shared popup atlas.
	/// </summary>
	public virtual void Init()
	{
		switch (language) 
		{
			case Language.KOR :
			{
				if(m_AtlasKOR && m_AtlasENG)
					ChangeImage(m_AtlasKOR);	
				if(m_IsPopup)
					((UISprite)GetComponent(typeof(UISprite))).atlas = m_PopupKOR;
				break;
			}
			case Language.ENG :
			{
				if(m_AtlasKOR && m_AtlasENG)
					ChangeImage(m_AtlasENG);
				if(m_IsPopup)
					((UISprite)GetComponent(typeof(UISprite))).atlas = m_PopupENG;
				break;
			}
			default :
			{
				// 디폴트는 영어로 하는게 맞는 것 같습니다.
				if(m_AtlasKOR && m_AtlasENG)
					ChangeImage(m_AtlasENG);
				if(m_IsPopup)
					((UISprite)GetComponent(typeof(UISprite))).atlas = m_PopupENG;
				break;
			}
		}
	}
	
	/// <summary>
	/// For each sprite in the atlas, it scans all UISprite objects found by FindObjectsOfTypeAll,
	/// which includes inactive ones, and moves those whose spriteName matches onto this atlas. The
	/// work is sprites times objects, and a null atlas does nothing.
	/// </summary>
	public static void ChangeImage(UIAtlas atlas)
	{
		if (atlas != null) 
		{	
			UnityEngine.Object[] objects = Resources.FindObjectsOfTypeAll (typeof(UISprite));
			
			List<UIAtlas.Sprite> spriteList = atlas.spriteList;
			
			foreach (UIAtlas.Sprite sprite in spriteList) 
			{
				for(int i = 0 ; i < objects.Length ; i++)
				{
					ChangeLanguagePack changeLanguagePack = ((Component)objects[i]).GetComponent(typeof(ChangeLanguagePack)) as ChangeLanguagePack;
					// Sprites without this component are always switched; ones whose component has
					// m_AutoChanged false keep their atlas and are left to their own Init.
					if(changeLanguagePack == null || changeLanguagePack.m_AutoChanged)
					{
						UISprite uiSprite = ((Component)objects[i]).GetComponent(typeof(UISprite)) as UISprite;
					
						if(sprite.name != uiSprite.spriteName) continue;
						
						uiSprite.atlas = atlas;
						// Resizes the sprite to its size in the new atlas, since the two
						// languages' images can differ in size.
						uiSprite.MakePixelPerfect ();

						// UI오브젝트는 평면에 다 붙어있어야 함으로 입체가 뜨는 것을 방지(z값을 컨트롤 해줌)
						int z = -5;
						uiSprite.gameObject.transform.localPosition = new Vector3 (uiSprite.gameObject.transform.localPosition.x, 
						                                                          uiSprite.gameObject.transform.localPosition.y,
						                                                          z);
					}
				}
			}
		}
	}

    /// <summary>
    /// The enum value is used as an integer index into TextList together with the current language.
    /// </summary>
    public static string GetText(TextType text)
    {
        return TextList.GetText((int)text, language);
    }

	/// <summary>
	/// Any value other than KOR or ENG swaps to the English atlas but is still stored as the
	/// language.
	/// </summary>
	public static void ChangeLanguage(Language lang)
	{
		switch(lang)
		{
			case Language.KOR :
				ChangeImage(m_LangKOR);		
				break;
			case Language.ENG :
				ChangeImage(m_LangENG);		
				break;
			default :
				// 디폴트는 영어로 하는게 맞는 것 같습니다.
				ChangeImage(m_LangENG);		
				break;
		}
		// Assigned before the Init and Awake calls below, because they read the static field.
		language = lang;
		UnityEngine.Object[] objects = Resources.FindObjectsOfTypeAll (typeof(ChangeLanguagePack));
		foreach(UnityEngine.Object o in objects)
		{
			ChangeLanguagePack changeLanPack = ((Component)o).GetComponent(typeof(ChangeLanguagePack)) as ChangeLanguagePack;
			changeLanPack.Init();
		}
		// Re-running SetTextType.Awake on labels refreshes their text for the new language.
		objects = Resources.FindObjectsOfTypeAll (typeof(UILabel));
        foreach (UnityEngine.Object o in objects)
        {
            SetTextType settext = ((Component)o).GetComponent(typeof(SetTextType)) as SetTextType;
            if (settext != null) settext.Awake();
        }
	}
}
