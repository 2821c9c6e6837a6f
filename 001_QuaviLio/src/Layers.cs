/// <summary>
/// Unity layer indices within Unity's 0 to 31 range; the bit mask for layer n is 1 &lt;&lt; n, so
/// POPUPS gives 1024.
/// </summary>
public static class Layers
{
    public const int DEFAULT = 0;
    public const int TRANSPARENT_FX = 1;
    public const int IGNORE_RAYCAST = 2;
    public const int WATER = 4;
    public const int ITEM_BOMB_EXPLOSION = 8;
    public const int POPUPS = 10;
    public const int NGUI_FOREGROUND = 9;
    public const int NGUI_BACKGROUND = 13;
    public const int HIDDEN = 14;
}
