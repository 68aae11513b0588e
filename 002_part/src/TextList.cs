using System.Collections;
using UnityEngine;

/// <summary>
/// The game's texts by id, read once from Resources/TextList.txt: lines "id TAB Korean TAB English".
/// </summary>
public class TextList
{
	private static Hashtable m_Texts;

	public static string GetText(int id, Language lang)
	{
		if (m_Texts == null)
		{
			m_Texts = new Hashtable();
			TextAsset table = (TextAsset)Resources.Load("TextList", typeof(TextAsset));
			foreach (string line in table.text.Split('\n'))
			{
				string[] fields = line.TrimEnd('\r').Split('\t');
				int key;
				if (fields.Length > 2 && int.TryParse(fields[0], out key))
					m_Texts[key] = fields;
			}
		}
		string[] texts = (string[])m_Texts[id];
		if (texts == null)
		{
			SMDebug.LogWarning("TextList: no text " + id);
			return string.Empty;
		}
		// Unknown languages fall back to English, as ChangeLanguagePack does.
		return lang == Language.KOR ? texts[1] : texts[2];
	}
}
