/*
 * Singleton component that sets itself as Instance in Awake and then runs init.
 */
using System;
using UnityEngine;

public class ForceLoadConditions : MonoBehaviourSingleton<ForceLoadConditions>
{
	// =========================================================================================
	// Member Classes...
	// =========================================================================================
	public enum DataType
	{
		Int,
		Float,
		String,
		Bool
	}
	
	/// <summary>
	/// One entry: a key name, a flag for whether it applies, and a value kept as text whose meaning
	/// is given by Type.
	/// </summary>
	[Serializable]
	public struct save_key_data
	{
		[SerializeField]
		public string Name;
		[SerializeField]
		public bool Apply;
		[SerializeField]
		public DataType Type;	
		[SerializeField]
		public string Value;	
	}
	
	// =========================================================================================
	// Public Functions...
	// =========================================================================================
	public void Awake()
	{
		// Set in Awake so that Instance is assigned before any Start call can read it.
		Instance = this;
		init();
	}
	// =========================================================================================
	// Private Functions...
	// =========================================================================================	
	private void init()
	{
	}
	
}
