/*
 * Tags a control-point child and holds a reference to the BezierPath that created it;
 * validate_transforms keeps only children carrying this component.
 */
using UnityEngine;

public class BezierControlPoint : MonoBehaviour
{
	[SerializeField] [HideInInspector] private BezierPath m_bezier_path = null;

	//-----------------------------------------------------------------------------------------------------------------
	public BezierPath BezierPath
	{
		get { return m_bezier_path; }
		set { m_bezier_path = value; }
	}
}
