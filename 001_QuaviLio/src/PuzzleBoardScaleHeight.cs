/*
 * Sets this object's y scale once on Awake, so a background of the given height fills the half
 * screen height left after the banner, stretched by how much taller the screen is than the base
 * aspect ratio.
 */
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public class PuzzleBoardScaleHeight : MonoBehaviour
{
	[SerializeField] private float m_base_height = 1024f;
	[SerializeField] private float m_banner_height = 80.5f;
	[SerializeField] private float m_base_aspect_ratio = 1.65f;
	[SerializeField] private float m_bg_height = 671.2029f;
	[SerializeField] private float m_bg_offset_y  = 28f;

	private void Awake()
	{
		float screen_ratio = (float)Screen.height / (float)Screen.width;
		float scale_factor = screen_ratio / m_base_aspect_ratio;
		// With the defaults on a 1080x1920 screen, the ratio is 1.778 and the factor 1.077, giving
		// 1103; then the available half height is 551.5-80.5+28 = 499, and the y scale is
		// 499/335.6 ≈ 1.49.
		float adjust_screen_y = Mathf.RoundToInt(m_base_height * scale_factor);
		float available_half_height = adjust_screen_y * 0.5f - m_banner_height + m_bg_offset_y;
		float half_bg_height = m_bg_height * 0.5f;
		float fin_scale = available_half_height / half_bg_height;

		Transform tmp_trans = transform;
		Vector3 scale_vec = tmp_trans.localScale;
		// Only y changes; x and z keep their current scale.
		scale_vec.y = fin_scale;
		tmp_trans.localScale = scale_vec;
	}

	/// <summary>
	/// Exists only in editor builds and guards the two divisors Awake uses.
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		if(Mathf.Approximately(m_base_aspect_ratio, 0f))
		{
			Debug.LogError("m_base_aspect_ratio cannot be 0.", this);
		}

		if(Mathf.Approximately(m_bg_height, 0f))
		{
			Debug.LogError("m_bg_height cannot be 0.", this);
		}

		if(m_base_height <= 1f)
		{
			Debug.LogError("m_base_height is invalid.", this);
		}
	}
}
