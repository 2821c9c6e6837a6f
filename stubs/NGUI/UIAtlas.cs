// Stand-in for NGUI's UIAtlas and UISpriteData (not in the repo): a texture with named sprite rectangles;
// the stand-in holds the list of sprites so that sprite names can be looked up and sized.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class UISpriteData
{
    public string name = "Sprite";
    public int x, y, width, height;
    public int borderLeft, borderRight, borderTop, borderBottom;
    public int paddingLeft, paddingRight, paddingTop, paddingBottom;
}

public class UIAtlas : MonoBehaviour
{
    /// The sprites of the atlas.
    public List<UISpriteData> spriteList = new List<UISpriteData>();
    /// The atlas texture.
    public Texture texture;
    public Material spriteMaterial;
    /// Another atlas that this one stands for (NGUI's reference atlas).
    public UIAtlas replacement;

    /// The sprite of that name, or null.
    public UISpriteData GetSprite(string name)
    {
        if (replacement != null) return replacement.GetSprite(name);
        if (string.IsNullOrEmpty(name)) return null;
        foreach (UISpriteData s in spriteList) if (s != null && s.name == name) return s;
        return null;
    }
    /// The names of all sprites, sorted.
    public List<string> GetListOfSprites()
    {
        if (replacement != null) return replacement.GetListOfSprites();
        var names = new List<string>();
        foreach (UISpriteData s in spriteList) if (s != null) names.Add(s.name);
        names.Sort(StringComparer.Ordinal);
        return names;
    }
    public void MarkAsChanged() { }
}
