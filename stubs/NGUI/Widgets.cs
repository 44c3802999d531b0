// Stand-in for NGUI 2.x widgets: UIWidget and its UILabel, UISprite, UITexture, plus the UIFont asset. Nothing is drawn.
using System;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	Color mColor = Color.white;
	Material mMat;

	public Color color { get { return mColor; } set { mColor = value; } }
	public float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public int depth;

	// A widget without a material gets one on first use, so that material.mainTexture can be set at once.
	public Material material
	{
		get { if (mMat == null) mMat = new Material(Shader.Find("Unlit/Transparent Colored")); return mMat; }
		set { mMat = value; }
	}

	public Texture mainTexture { get { return material.mainTexture; } set { material.mainTexture = value; } }

	public virtual Vector2 relativeSize { get { return Vector2.one; } }

	public void MakePixelPerfect() {}
}

public class UILabel : UIWidget
{
	public string text = "";
	public int lineWidth;

	// Size in font units: the widest line (half a unit per character) and the line count.
	public override Vector2 relativeSize
	{
		get
		{
			string[] lines = (text ?? "").Split('\n');
			int w = 0;
			foreach (string l in lines) w = Math.Max(w, l.Length);
			return new Vector2(w * 0.5f, lines.Length);
		}
	}
}

public class UISprite : UIWidget
{
	public string spriteName;
	public float fillAmount = 1f;
}

public class UITexture : UIWidget
{
	public Shader shader { get { return material.shader; } set { material.shader = value; } }
}

public class UIFont : MonoBehaviour
{
	public int dynamicFontSize = 16;
	public float pixelSize = 1f;
}
