// Stand-in for NGUI's UISprite, UITexture, UISpriteAnimation, UIAtlas, UISpriteData and UIFont:
// image widgets keep the sprite name, atlas, fill and texture set on them; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UISprite : UIWidget
{
    public enum Type
    {
        Simple,
        Sliced,
        Tiled,
        Filled,
        Advanced,
    }

    public UIAtlas atlas;
    public Type type = Type.Simple;
    public bool invert;

    [SerializeField]
    private string mSpriteName;
    [SerializeField]
    private float mFillAmount = 1f;

    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value; }
    }

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01(value); }
    }

    public UISpriteData GetAtlasSprite()
    {
        return atlas != null ? atlas.GetSprite(mSpriteName) : null;
    }

    public override void MakePixelPerfect()
    {
        UISpriteData sprite = GetAtlasSprite();
        if (sprite != null)
        {
            SetDimensions(sprite.width, sprite.height);
        }
    }
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
    public Rect uvRect = new Rect(0f, 0f, 1f, 1f);

    public override void MakePixelPerfect()
    {
        if (mainTexture != null)
        {
            SetDimensions(mainTexture.width, mainTexture.height);
        }
    }
}

/// <summary>
/// Empty here. NGUI's UISpriteAnimation steps its sprite through the atlas's frames at a set rate.
/// </summary>
public class UISpriteAnimation : MonoBehaviour { }

public class UISpriteData
{
    public string name;
    public int x;
    public int y;
    public int width;
    public int height;
}

public class UIAtlas : MonoBehaviour
{
    public Material spriteMaterial;
    public List<UISpriteData> spriteList = new List<UISpriteData>();

    public UISpriteData GetSprite(string name)
    {
        foreach (UISpriteData sprite in spriteList)
        {
            if (sprite.name == name)
            {
                return sprite;
            }
        }
        return null;
    }
}

/// <summary>
/// Empty here. NGUI's UIFont holds a bitmap font's glyphs and atlas.
/// </summary>
public class UIFont : MonoBehaviour { }
