// Stand-in for the UI toolkit's (NGUI) widgets: UIWidget, UILabel, UISprite, UITexture and UIAtlas.
// They keep the text, sprite names, colours and depths the scripts set; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int depth;

	public float alpha { get { return color.a; } set { Color c = color; c.a = value; color = c; } }

	// Snaps the widget onto whole pixels.
	public virtual void MakePixelPerfect()
	{
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), p.z);
	}
}

public class UILabel : UIWidget
{
	public string text = "";
	public bool password;
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;

	// Scales the sprite to its size in the atlas, as a pixel-perfect sprite is.
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		UIAtlas.Sprite s = atlas != null ? atlas.GetSprite(spriteName) : null;
		if (s != null && s.outer.width > 0f && s.outer.height > 0f)
			transform.localScale = new Vector3(s.outer.width, s.outer.height, 1f);
	}
}

public class UITexture : UIWidget
{
	public Material material;
	public Texture mainTexture;
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
}

public class UIAtlas : MonoBehaviour
{
	[System.Serializable]
	public class Sprite
	{
		public string name = "Unity Bug";
		public Rect outer = new Rect(0f, 0f, 1f, 1f);
	}

	public List<Sprite> spriteList = new List<Sprite>();

	public Sprite GetSprite(string name)
	{
		foreach (Sprite s in spriteList) if (s.name == name) return s;
		return null;
	}
}
