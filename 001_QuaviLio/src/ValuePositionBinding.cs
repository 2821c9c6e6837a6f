/*
 * Moves serialized transforms between two set positions: trigger_binding picks NewPosition for
 * true and OldPosition for false, and writes it as a local or world position for each entry.
 */
using System;
using System.Diagnostics;

using UnityEngine;


public class ValuePositionBinding : ValueBoolBinding
{
	[Serializable]
	private class PositionChangeData
	{
		public Transform		Transform					= null;

		public PositionType		PositionType				= PositionType.Local;

		public Vector3			OldPosition					= MathHelper.VECTOR3_ZERO;
		public Vector3			NewPosition					= MathHelper.VECTOR3_ZERO;
	}	// end PositionChangeData

	private enum PositionType
	{
		Local,
		Global,
	}	// end PositionType

	[SerializeField]
	private PositionChangeData[] m_position_changes = null;

	#region Core_Functionality
	[Conditional ("DEBUG")]		// only compiles in debug mode
	[Conditional ("UNITY_EDITOR")]
	void validity_checks ()
	{
	}

	public override void Awake()
	{
		base.Awake();
	}

    /// <summary>
    /// Handles the message from the name value.
    /// </summary>
    protected override void trigger_binding(GameObject game_object, bool enabled_status)
    {
		foreach ( var position_change in m_position_changes)
		{
			// For example, OldPosition (0,0,0) and NewPosition (0,5,0) put the transform at y=5
			// while the value is true, and back at the origin when it is false.
			Vector3 new_position = enabled_status ? position_change.NewPosition : position_change.OldPosition;
			if (position_change.PositionType == PositionType.Local)
				position_change.Transform.localPosition = new_position;
			else
				position_change.Transform.position = new_position;
		}
    }	// end trigger_binding()
	#endregion  //Core_Functionality

}	// end ValuePositionBinding
