/**
Purpose: This class is added to objects that require an offset on Y if a mobile device shows an Ad Banner.
         It should be added to objects with UIAnchor that are anchored BottomLeft, Bottom and BottomRight.
*/

using UnityEngine;

/// <summary>
/// When ShopManager reports the remove-ads purchase, clears the vertical relative offset of a
/// bottom, bottom-left or bottom-right UIAnchor on the same object each time it is enabled.
/// Otherwise the offset is left as set.
/// </summary>
public class BottomAnchorBannerOffset : MonoBehaviour
{
    private void OnEnable()
    {
        // If the player purchased AdFree, reset their displacement back to 0.
        if (ShopManager.RemoveAdsPurchased)
        {
            UIAnchor anchor = gameObject.GetComponent<UIAnchor>();
            if (anchor != null)
            {
                // Anchors on other sides keep their offset.
                if (anchor.side == UIAnchor.Side.Bottom || anchor.side == UIAnchor.Side.BottomLeft || anchor.side == UIAnchor.Side.BottomRight)
                {
                    anchor.relativeOffset.y = 0;
                }
            }
        }
    }
}
