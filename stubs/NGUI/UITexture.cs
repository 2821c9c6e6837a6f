// Stand-in for NGUI's UITexture (not in the repo): a widget that shows a whole texture; it holds the texture
// and its UV rectangle and can take the texture's size.
using UnityEngine;

public class UITexture : UIBasicSprite
{
    [SerializeField] private Texture mTexture;
    [SerializeField] private Material mMat;
    [SerializeField] private Shader mShader;
    [SerializeField] private Rect mRect = new Rect(0f, 0f, 1f, 1f);

    public override Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
    public override Material material { get { return mMat; } set { mMat = value; } }
    public Shader shader { get { return mShader; } set { mShader = value; } }
    public Rect uvRect { get { return mRect; } set { mRect = value; } }

    /// Takes the texture's size (when there is one) and rounds the position.
    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        if (mTexture == null || mType == Type.Sliced || mType == Type.Tiled) return;
        int w = Mathf.RoundToInt(mTexture.width * mRect.width), h = Mathf.RoundToInt(mTexture.height * mRect.height);
        if (w > 0 && h > 0) { mWidth = w; mHeight = h; }
    }
}
