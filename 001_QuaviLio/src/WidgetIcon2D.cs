/*
 * Wraps an NGUI UISprite or UITexture found on this object. validate picks one of them as the
 * shared UIBasicSprite, and the widget is resized to fit the configured maximum width and height.
 * The change methods activate the object, swap the image and reclamp, then hand the same image to
 * an optional silhouette icon, which is held to the same limits. validate runs lazily from the
 * members that touch the image, and each run also pushes the current image to the silhouette.
 */
using UnityEngine;

// This class is used to centralize common uses of Sprites and Textures
// This is especially useful for overlays like the Tick, Play, NEW! graphics
public class WidgetIcon2D : MonoBehaviour
{
    [SerializeField] [HideInInspector] private UISprite    m_sprite;
    [SerializeField] [HideInInspector] private UITexture   m_texture;
    [SerializeField]                   private WidgetIcon2D m_silhouette;
    
    [SerializeField]                   private int    m_max_width;
    [SerializeField]                   private int    m_max_height;
    [SerializeField]                   private bool   m_clamp_scale;
    private UIBasicSprite m_basic_sprite;
    private Transform m_center;

    /// <summary>
    /// Reading through validate means the component lookup happens on first access, even before any
    /// change call.
    /// </summary>
    public UISprite Sprite  { get { validate(); return m_sprite;  } }
    public UITexture Texture { get { validate(); return m_texture; } }
    public int MaxWidth  { get { return m_max_width;  } set { m_max_width = value;  clamp_size(); } }
    public int MaxHeight { get { return m_max_height; } set { m_max_height = value; clamp_size(); } }

    public Transform Center
    {
        get
        {
            // Lazy instantiation so that we don't do it for anything that doesn't need it
            if (m_center == null)
                m_center = GameHelper.add_child<Transform>(this, "Center");
            
            // Recomputed from the sprite on every read, so the child's position tracks the
            // sprite's current size.
            m_center.transform.localPosition = UIHelper.local_center(Sprite);
            
            return m_center;
        }
    }

    public void change_sprite(string sprite_name, UIAtlas atlas = null)
    {
        // A null or empty name leaves both this icon and the silhouette untouched.
        if (string.IsNullOrEmpty(sprite_name))
            return;
        
        if (!validate())
            return;
        
        if (atlas != null)
            m_sprite.atlas = atlas;
        
        NGUITools.SetActive(gameObject, true);
        m_sprite.spriteName = sprite_name;
        clamp_size();

        if (m_silhouette != null)
            m_silhouette.change_sprite(sprite_name, atlas);
    }

    public void change_texture(string texture_name)
    {
        if (!validate())
            return;
        
        NGUITools.SetActive(gameObject, true);
        // Resources.Load returns null for a missing asset, so an unknown name leaves the texture
        // empty.
        m_texture.mainTexture = Resources.Load(texture_name, typeof(Texture2D)) as Texture2D;
        clamp_size();

        // The silhouette receives this icon's UITexture and copies its mainTexture, so it does not
        // load the asset again.
        if (m_silhouette != null)
            m_silhouette.change_texture(m_texture);
    }

    public void change_texture(UITexture texture)
    {
        if (texture == null)
            return;
        
        if (!validate())
            return;
        
        NGUITools.SetActive(gameObject, true);
        m_texture.mainTexture = texture.mainTexture;
        clamp_size();
        
        if (m_silhouette != null)
            m_silhouette.change_texture(texture);
    }

    public void unload_texture()
    {
        if (m_texture == null)
            return;
        
        Texture texture = m_texture.mainTexture;
        // The texture is detached from the widget before the asset is unloaded.
        m_texture.mainTexture = null;
        Resources.UnloadAsset(texture);
    }

    public void clamp_size()
    {
        if (!validate())
            return;

        m_basic_sprite.keepAspectRatio = UIWidget.AspectRatioSource.Free;
        // Each clamp starts from the size MakePixelPerfect sets, not from the previous clamp.
        m_basic_sprite.MakePixelPerfect();
        float scale_factor = 1;
        
        if (m_max_width > 0)
            scale_factor = (float)m_max_width / m_basic_sprite.width;
        
        // Example: a 200 by 100 image with maximum 100 by 80 gives 0.5 from width and 0.8 from
        // height. The smaller, 0.5, wins, for 100 by 50. With only a maximum height of 80, the
        // factor is just 0.8.
        if (m_max_height > 0)
            scale_factor = Mathf.Min(m_max_width > 0 ? scale_factor : float.MaxValue, (float)m_max_height / m_basic_sprite.height);

        // With clamping on, a factor above 1 is cut to 1, so small images are never enlarged.
        if (m_clamp_scale)
            scale_factor = Mathf.Clamp01(scale_factor);

        // Flooring can drop up to one pixel from each dimension.
        m_basic_sprite.width  = Mathf.FloorToInt(m_basic_sprite.width  * scale_factor);
        m_basic_sprite.height = Mathf.FloorToInt(m_basic_sprite.height * scale_factor);

        // Sillhouettes have the same max height and width
        if (m_silhouette != null)
        {
            // These setters call clamp_size on the silhouette, which reclamps it with the same
            // limits.
            m_silhouette.MaxWidth = m_max_width;
            m_silhouette.MaxHeight = m_max_height;
        }
    }

    private bool validate()
    {
        if (m_basic_sprite == null)
        {
            if (m_sprite == null)
                m_sprite = GetComponent<UISprite>();
            
            if (m_sprite != null)
            {
                // The sprite is forced to the Simple type before it becomes the sized widget.
                m_sprite.type = UIBasicSprite.Type.Simple;
                m_basic_sprite = m_sprite;
            }
            
            if (m_texture == null)
                m_texture = GetComponent<UITexture>();
            
            // When both components exist, the texture becomes m_basic_sprite. m_sprite stays set,
            // and it is what change_sprite and the silhouette copy use.
            if (m_texture != null)
                m_basic_sprite = m_texture;
        }

        // Clear silhouette if it's on this same game object
        if (m_silhouette != null && m_silhouette.gameObject == this.gameObject)
            m_silhouette = null;
        
        // Copy sprite/texture name to silhouettes
        if (m_silhouette != null)
        {
            // Runs on every validate call, so each access to Sprite, Texture or clamp_size sends
            // the image to the silhouette again.
            if (m_sprite != null)
                m_silhouette.change_sprite(m_sprite.spriteName);
            else
                m_silhouette.change_texture(m_texture);
        }

        // Returns false when neither component was found, which makes every caller return early.
        return m_basic_sprite != null;
    }
}
