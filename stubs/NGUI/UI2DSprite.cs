// Stand-in for NGUI's UI2DSprite (not in the repo): a widget that shows a Unity Sprite; it holds the sprite.
using UnityEngine;

public class UI2DSprite : UIBasicSprite
{
    [SerializeField] private Sprite mSprite;
    [SerializeField] private Material mMat;
    /// The sprite shown.
    public Sprite sprite2D { get { return mSprite; } set { mSprite = value; } }
    /// A sprite that replaces sprite2D on the next update (NGUI's swap).
    public Sprite nextSprite;
    public override Material material { get { return mMat; } set { mMat = value; } }
    public override Texture mainTexture { get { return mSprite != null ? mSprite.texture : null; } set { } }

    private void Update()
    {
        if (nextSprite != null) { mSprite = nextSprite; nextSprite = null; }
    }
}
