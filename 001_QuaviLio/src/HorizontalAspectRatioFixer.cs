/*
 * Scales this transform on X and/or Y by the ratio of the UI camera's current aspect to a target
 * aspect, starting from the scale captured at Awake. The component runs in edit mode but only
 * rescales in play mode, each time the object is enabled.
 */
using UnityEngine;

[ExecuteInEditMode]
public class HorizontalAspectRatioFixer : MonoBehaviour
{
	[SerializeField]    private float m_target_aspect_ratio = 1.777f;
	[SerializeField]    private bool  m_inverse = false;
	[SerializeField]    private bool  m_scale_x = true;
	[SerializeField]    private bool  m_scale_y = true;

    private Transform m_transform;
    public Vector3 DefaultScale { get; private set; }

    private void Awake()
    {
        m_transform = transform;
        // Captured once, so each enable computes from the original scale instead of compounding
        // the previous result.
        DefaultScale = m_transform.localScale;
    }

    private void OnEnable()
    {
        if (Application.isPlaying)
            update_scale();
    }

    private void update_scale()
    {
        var camera = UICamera.mainCamera;
        float camera_width   = camera.pixelWidth;
        float camera_height  = camera.pixelHeight;
        // A 1920 by 1080 camera gives about 1.778. A 2340 by 1080 camera gives about 2.167, so
        // with the default target the X factor is about 1.219.
        float current_aspect = camera_width / camera_height;

        var localScale = transform.localScale;
        float new_scale_x = localScale.x;
        float new_scale_y = localScale.y;

		if (m_scale_x)
		{	
	        // Example: target 1.777 on a 16:9 screen (about 1.777) gives a factor of about 1
	        // over the default scale. Inverse turns that into its reciprocal.
	        new_scale_x = DefaultScale.x * (current_aspect / m_target_aspect_ratio);
	        // A zero result skips the reciprocal and stays zero.
	        if (m_inverse && !MathHelper.is_zero(new_scale_x))
	            new_scale_x = 1.0f / new_scale_x;
		}

		if (m_scale_y)
		{
	        new_scale_y = DefaultScale.y * (current_aspect / m_target_aspect_ratio);
	        if (m_inverse && !MathHelper.is_zero(new_scale_y))
	            new_scale_y = 1.0f / new_scale_y;
		}
        // Z, and any axis whose scaling is off, keeps its current value.
        transform.localScale = new Vector3(new_scale_x, new_scale_y, localScale.z);
    }
}
