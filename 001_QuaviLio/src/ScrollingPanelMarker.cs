/*
 * Marks a point in a ScrollingPanel's content, either as a named seek target or as a full stop
 * that bounds scrolling. It registers itself with the nearest ScrollingPanel found on its own
 * object or on an ancestor.
 */
using UnityEngine;


public class ScrollingPanelMarker : MonoBehaviour
{
	public enum MarkerType
	{
		Invalid = 0,
		NamedPosition = 1,
		FullStopTop = 2,
		FullStopBottom = 3,
		FullStopLeft = 4,
		FullStopRight = 5
	}

	[SerializeField] private string m_target_name;
	[SerializeField] private MarkerType m_type = MarkerType.FullStopTop;

	private Vector2 m_position = MathHelper.VECTOR2_ZERO;

	public string TargetName
	{
		get { return m_target_name; }
		set { if ( !string.IsNullOrEmpty( value ) ) { m_target_name = value; } }
	}

	public MarkerType Type
	{
		get { return m_type; }
		set { m_type = value; }
	}

	public Vector2 Position
	{
		get { return m_position; }
		private set { m_position = value; }
	}

	/// <summary>
	/// Position is the local x and y captured once here, so later moves are not seen. The upward
	/// walk checks this object first.
	/// </summary>
	private void Awake()
	{
		Transform transform = gameObject.transform;
		m_position.Set( transform.localPosition.x, transform.localPosition.y );

		ScrollingPanel parent_panel = null;
		GameObject parent_game_object = gameObject;
		while ( parent_game_object != null && parent_panel == null )
		{
			parent_panel = parent_game_object.GetComponent<ScrollingPanel>();
			parent_game_object = ( parent_game_object.transform.parent == null ? null : parent_game_object.transform.parent.gameObject );
		}
		if ( parent_panel != null )
		{
			parent_panel.add_marker( this );
		}
	}
	
	private void Update()
	{
	}
}
