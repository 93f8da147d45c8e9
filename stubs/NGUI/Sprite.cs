// Stand-in for NGUI 2.x's sprites (UISprite, UISlicedSprite, UIFilledSprite), UITexture and UIAtlas:
// they keep the sprite name, atlas, texture and fill amount; nothing is drawn. Atlases are blank here.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UISprite : UIWidget
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName = "";

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { if (mAtlas != value) { mAtlas = value; mChanged = true; } }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set
		{
			if (value == null) value = "";
			if (mSpriteName != value) { mSpriteName = value; mChanged = true; }
		}
	}

	/// <summary>
	/// The atlas entry of spriteName; null without an atlas or a name.
	/// </summary>
	public UIAtlas.Sprite sprite
	{
		get { return (mAtlas != null && !string.IsNullOrEmpty(mSpriteName)) ? mAtlas.GetSprite(mSpriteName) : null; }
	}

	/// <summary>
	/// Rounds the position and, when the sprite has a size in the atlas, scales the widget to it in pixels.
	/// </summary>
	public override void MakePixelPerfect()
	{
		UIAtlas.Sprite sp = sprite;
		if (sp != null && sp.outer.width > 0f && sp.outer.height > 0f)
		{
			Transform t = cachedTransform;
			t.localScale = new Vector3((float)Math.Round(sp.outer.width), (float)Math.Round(sp.outer.height), 1f);
		}
		base.MakePixelPerfect();
	}
}

public class UISlicedSprite : UISprite
{
}

public class UIFilledSprite : UISprite
{
	[SerializeField] float mFillAmount = 1f;

	/// <summary>
	/// How much of the sprite is shown, 0 to 1.
	/// </summary>
	public float fillAmount
	{
		get { return mFillAmount; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mFillAmount != v) { mFillAmount = v; mChanged = true; }
		}
	}
}

public class UITexture : UIWidget
{
	[SerializeField] Texture mTexture;
	[SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);

	/// <summary>
	/// The texture shown: the one given, else the material's.
	/// </summary>
	public override Texture mainTexture
	{
		get
		{
			if (mTexture != null) return mTexture;
			Material mat = material;
			return (mat != null) ? mat.mainTexture : null;
		}
		set
		{
			if (mTexture != value) { mTexture = value; mChanged = true; }
			if (mDynamicMat != null) mDynamicMat.mainTexture = value;
		}
	}

	Material mDynamicMat;

	/// <summary>
	/// The material given, else, as NGUI 2.x makes one for a texture, a material of its own that holds the texture.
	/// </summary>
	public override Material material
	{
		get
		{
			if (base.material == null && mTexture != null)
			{
				mDynamicMat = new Material();
				mDynamicMat.shader = Shader.Find("Unlit/Texture");
				mDynamicMat.mainTexture = mTexture;
				base.material = mDynamicMat;
			}
			return base.material;
		}
		set { base.material = value; }
	}

	/// <summary>
	/// Part of the texture shown, in UV coordinates.
	/// </summary>
	public Rect uvRect
	{
		get { return mRect; }
		set { if (!mRect.Equals(value)) { mRect = value; mChanged = true; } }
	}

	/// <summary>
	/// Rounds the position and scales the widget to the shown part of the texture, in pixels.
	/// </summary>
	public override void MakePixelPerfect()
	{
		Texture tex = mainTexture;
		if (tex != null && tex.width > 0 && tex.height > 0)
		{
			Transform t = cachedTransform;
			Vector3 scale = t.localScale;
			scale.x = (float)Math.Round(tex.width * mRect.width);
			scale.y = (float)Math.Round(tex.height * mRect.height);
			t.localScale = scale;
		}
		base.MakePixelPerfect();
	}
}

public class UIAtlas : MonoBehaviour
{
	public class Sprite
	{
		public string name = "";
		public Rect outer = new Rect(0f, 0f, 1f, 1f);
		public Rect inner = new Rect(0f, 0f, 1f, 1f);
	}

	[SerializeField] List<Sprite> _sprites = new List<Sprite>();

	/// <summary>
	/// The entry of that name. There is no art here: an atlas that lists nothing (a blank one) answers
	/// every name with a blank entry of zero size, kept from then on; a listing atlas answers null for a
	/// name it lacks, as NGUI does.
	/// </summary>
	public Sprite GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		for (int i = 0; i < _sprites.Count; ++i)
		{
			if (_sprites[i] != null && _sprites[i].name == name) return _sprites[i];
		}
		if (_isBlank || _sprites.Count == 0)
		{
			_isBlank = true;
			Sprite sp = new Sprite { name = name, outer = new Rect(0f, 0f, 0f, 0f), inner = new Rect(0f, 0f, 0f, 0f) };
			_sprites.Add(sp);
			return sp;
		}
		return null;
	}

	bool _isBlank;
}
