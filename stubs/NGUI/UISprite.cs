// Stand-in for NGUI's UISprite (not in the repo): a widget that shows a named sprite of a UIAtlas; it holds
// the atlas and sprite name and tells listeners when the atlas changes (the maker's on_atlas_changed_event).
using System;
using UnityEngine;

public class UISprite : UIBasicSprite
{
    [SerializeField] private UIAtlas mAtlas;
    [SerializeField] private string mSpriteName;

    /// Raised after the atlas was replaced by a different one.
    public event Action on_atlas_changed_event;

    public UIAtlas atlas
    {
        get { return mAtlas; }
        set
        {
            if (mAtlas == value) return;
            mAtlas = value;
            on_atlas_changed_event?.Invoke();
        }
    }
    public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
    /// True when the atlas has a sprite of the current name.
    public bool isValid { get { return GetAtlasSprite() != null; } }
    public override Texture mainTexture { get { return mAtlas != null ? mAtlas.texture : null; } set { } }
    public override Material material { get { return mAtlas != null ? mAtlas.spriteMaterial : null; } set { } }

    /// The atlas' data for the current sprite name, or null.
    public UISpriteData GetAtlasSprite() { return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null; }

    /// Takes the size of the sprite in the atlas (when known) and rounds the position.
    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        UISpriteData sp = GetAtlasSprite();
        if (sp == null || mType == Type.Sliced || mType == Type.Tiled) return;
        int w = sp.width + sp.paddingLeft + sp.paddingRight;
        int h = sp.height + sp.paddingTop + sp.paddingBottom;
        if (w > 0 && h > 0) { mWidth = w; mHeight = h; }
    }
}
