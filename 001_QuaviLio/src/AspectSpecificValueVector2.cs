/*
 * Inspector-editable pair of a Vector2 value and an aspect ratio, defaulting to _3_2.
 */
using UnityEngine;
using System;

[Serializable]
public class AspectSpecificValueVector2
{
	[SerializeField] public Vector2 m_value = MathHelper.VECTOR2_ZERO;
	[SerializeField] public MPTKAspectRatio m_aspect_ratio = MPTKAspectRatio._3_2;
}
