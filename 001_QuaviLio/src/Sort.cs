using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Class to compare game objects by their names.
/// </summary> 
public class ComparableGameObject : IComparable
{
	private GameObject m_game_object;
	
	/// <summary>
	/// Constructor
	/// </summary>
	public ComparableGameObject (GameObject game_object)
	{
		m_game_object = game_object;
	}
	
	/// <summary>
	///  Easy accessor/setter.
	/// </summary> 
	public GameObject GameObject
	{
		get { return m_game_object; }
		set { m_game_object = value; }
	}
	
	#region IComparable implementation
	/// <summary>
	/// Delegated function that compares the names of two game objects.
	/// </summary> 
	public int CompareTo (object obj)
	{
		// Null sorts before any game object.
		if (obj == null)
		{
			return 1;
		}
		
		// If this was called from an IEnumerable.Sort, the object will need to be cast
		// from the IEnumerable to this type.
		ComparableGameObject another_comparable_game_object = obj as ComparableGameObject;
		if (another_comparable_game_object != null)
		{
			// Ordering uses string CompareTo, which is culture-sensitive, not ordinal. Two objects
			// with equal names compare as equal.
			return m_game_object.name.CompareTo (another_comparable_game_object.m_game_object.name);
		}
		
		// Comparing with any other type throws an exception instead of returning an order.
		throw new ArgumentException ("Object is not a ComparableGameObject");
	}
	#endregion
}

/// <summary>
/// Class to compare one color to another.
/// </summary> 
public class ComparableColor : IComparable
{
	private Color m_color;
	
	/// <summary>
	/// Constructor
	/// </summary>
	public ComparableColor(Color color)
	{
		m_color = color;
	}
	
	/// <summary>
	/// Easy accessor/settero.
	/// </summary> 
	public Color Color
	{
		get { return m_color; }
		set { m_color = value; }
	}
	
	#region IComparable implementation
	/// <summary>
	/// For our purposes, let greater red component value = greater than.
	/// </summary> 
	public int CompareTo (object obj)
	{
		if (obj == null)
		{
			return 1;
		}
		
		// If this was called from an IEnumerable.Sort, the object will need to be cast
		// from the IEnumerable to this type.
		ComparableColor a = obj as ComparableColor;
		if (a != null)
		{
			Color c0 = Color;
			// Only the red channel is compared, so colors with the same red value but different
			// green, blue or alpha compare as equal.
			return (c0.r.CompareTo (a.Color.r));
		}
		
		throw new ArgumentException ("Object is not a ComparableColor");
	}
	#endregion
}
