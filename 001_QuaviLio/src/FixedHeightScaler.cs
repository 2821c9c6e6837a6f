/*
 * Each frame, scales this object in x and y by the screen's height-to-width ratio divided by the
 * design ratio; e.g. a 1080×1920 screen against 624×1024 gives 1.778 / 1.641 ≈ 1.08.
 */
using UnityEngine;

public class FixedHeightScaler : MonoBehaviour
{
    [SerializeField] private int m_pixel_height = 1024;
    [SerializeField] private int m_pixel_width = 624;

    private void Update()
    {
        float screen_ratio = (float)Screen.height / (float)Screen.width;
        float game_ratio = (float)m_pixel_height / (float)m_pixel_width;
        float scale_factor = screen_ratio / game_ratio;

        Vector3 new_scale = MathHelper.VECTOR3_ONE;
        new_scale.Set(scale_factor, scale_factor, 1);
        transform.localScale = new_scale;
    }
}
