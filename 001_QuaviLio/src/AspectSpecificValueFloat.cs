/*
 * Inspector-editable pair of a float value and an aspect ratio, defaulting to _3_2.
 */
using UnityEngine;
using System;

[Serializable]
public class AspectSpecificValueFloat
{
	[SerializeField] public float m_value = 0.0f;
	[SerializeField] public MPTKAspectRatio m_aspect_ratio = MPTKAspectRatio._3_2;
}
