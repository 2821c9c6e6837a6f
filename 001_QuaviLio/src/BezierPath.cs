/*
 * Moves a target transform along a smooth path through a list of local-space points, either
 * sampled through get_position or driven over time by play. The points live in m_points and mirror
 * child control-point transforms: validate_transforms keeps those children in step with
 * m_num_points, refresh_points copies child positions into the array, and refresh_transforms
 * copies the array back out. play stores an Options value, pins the first and last points to the
 * optional Start and End, adds jitter, then advances t each frame by deltaTime / Duration and
 * calls evaluate, which places the target and optionally turns or flips it. When t passes its end
 * the object is deactivated and the finished event fires.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

[ExecuteInEditMode]
public class BezierPath : MonoBehaviour
{
	/// <summary>
	/// Per-run settings passed to play or reset_to_beginning; non-zero jitter vectors and a
	/// positive Duration here take precedence over the serialized fields, and a fresh default value
	/// replaces them when a run finishes.
	/// </summary>
	public struct Options
	{
		/// <summary>
		/// Start and End may hold a Transform or a boxed Vector3 in world space; either is
		/// converted into the path's local space, while null or any other value leaves that
		/// endpoint as it is.
		/// </summary>
		public object Start;
		public object End;

		public Vector3 JitterStart;
		public Vector3 JitterWaypoints;
		public Vector3 JitterEnd;

		/// <summary>
		/// A null T_Start means 0 and a null T_End means 1.75, as read in play_coroutine.
		/// </summary>
		public float? T_Start;
		public float? T_End;
		public float Duration;

		/// <summary>
		/// IsEndMoving makes evaluate re-read End while the target is on the last curved segment,
		/// so the end of the path can follow a moving object.
		/// </summary>
		public bool IsEndMoving;
		public bool FaceNextPoint;
		public bool LookAtPath;

		public event Action OnPlayEvent;
		public event Action OnFinishedEvent;

		internal void execute_on_play_event()
		{
			if ( OnPlayEvent != null )
			{
				OnPlayEvent();
			}
		}

		internal void execute_on_finished_event()
		{
			if ( OnFinishedEvent != null )
			{
				OnFinishedEvent();
			}
		}
	}

	private const string CONTROL_POINT = "ControlPoint";

	[SerializeField][Range( 0.0f, 1.0f )] private float m_t = 0.0f;
	
	/// <summary>
	/// Control points in this object's local space; index 0 and the last index are the endpoints,
	/// and the rest act as curve controls.
	/// </summary>
	[SerializeField][HideInInspector] private Vector3[] m_points = null;
	[SerializeField][HideInInspector] private List< Transform > m_transforms = null;
	
	/// <summary>
	/// validate_transforms creates or destroys ControlPoint children to match this count.
	/// </summary>
	[SerializeField] [Range( 3, 40 )] int m_num_points = 3;
	[SerializeField] private Transform m_target = null;

	[SerializeField] private bool m_look_at_path = false;

	[SerializeField] private Vector3 m_jitter_start = Vector3.zero;
	[SerializeField] private Vector3 m_jitter_waypoints = Vector3.zero;
	[SerializeField] private Vector3 m_jitter_end = Vector3.zero;

	[SerializeField] private float m_duration = 0.0f;

	private Options m_options = new Options();

	//-----------------------------------------------------------------------------------------------------------------
	public bool Playing { get; private set; }

	//-----------------------------------------------------------------------------------------------------------------
	public float Duration
	{
		// A per-run Duration of 0 or less falls back to the serialized m_duration.
		get { return ( m_options.Duration > 0.0f ) ? m_options.Duration : m_duration; }
	}

	//-----------------------------------------------------------------------------------------------------------------
	public Vector3[] Points
	{
		get { return m_points; }
		// Assigning points also resizes the control-point children and moves them onto the new
		// positions.
		set { m_points = value; m_num_points = m_points.Length; refresh_transforms(); }
	}

	//-----------------------------------------------------------------------------------------------------------------
	public Transform Target
	{
		get { return m_target; }
		set { m_target = value; }
	}

	//-----------------------------------------------------------------------------------------------------------------
	public void validate_jitter()
	{
		MathHelper.abs( ref m_jitter_start );
		MathHelper.abs( ref m_jitter_waypoints );
	}

	//-----------------------------------------------------------------------------------------------------------------
	public void validate_transforms( bool use_transforms = true )
	{
		// Nothing is rebuilt when the point array exists and the child list already matches the
		// point count.
		if ( m_points != null && m_transforms != null && ( m_num_points == m_transforms.Count ) )
		{
			return;
		}

		m_transforms = new List< Transform >();
		// This includes inactive descendants at any depth; the path's own transform is returned
		// too and is removed next.
		m_transforms.AddRange( GetComponentsInChildren< Transform >( true ) );
		m_transforms.Remove( transform );

		for ( int i = 0; i < m_transforms.Count; ++i )
		{
			// Any descendant whose name doesn't start with ControlPoint, or that lacks a
			// BezierControlPoint, is destroyed, so no other object can stay parented under the
			// path. DestroyImmediate also works in edit mode, where this component runs.
			if ( m_transforms[ i ].name.IndexOf( CONTROL_POINT ) != 0 || m_transforms[ i ].GetComponent< BezierControlPoint >() == null )
			{
				DestroyImmediate( m_transforms[ i ].gameObject );
			}
		}
		// Destroyed Unity objects compare equal to null, so this drops the entries destroyed
		// above.
		m_transforms.RemoveAll( x => x == null );

		// The two-digit suffix makes name order match index order, e.g. ControlPoint02 sorts
		// before ControlPoint10.
		m_transforms.Sort( ( x, y ) => x.name.CompareTo( y.name ) );

		// After sorting, any children past m_num_points are surplus and are destroyed.
		for ( int i = m_num_points; i < m_transforms.Count; ++i )
		{
			DestroyImmediate( m_transforms[ i ].gameObject );
		}
		m_transforms.RemoveAll( x => x == null );

		for ( int i = 0; i < m_num_points; ++i )
		{
			if ( i >= m_transforms.Count )
			{
				// Each missing control point is created at the path's origin with a
				// BezierControlPoint that points back to this path, so it passes the checks above
				// next time.
				GameObject control_point = new GameObject( CONTROL_POINT + i.ToString( "00" ) );
				control_point.transform.parent = transform;
				GameHelper.reset_locals( control_point.transform );
				control_point.AddComponent<BezierControlPoint>().BezierPath = this;

				m_transforms.Add( control_point.transform );
			};
		}
	}

	//-----------------------------------------------------------------------------------------------------------------
	public Vector3 get_position( float t )
	{
		// Samples the path in local space without moving the target; t runs from 0 to 1 over the
		// whole path.
		Vector3 position = Vector3.zero;
		Vector3 direction = Vector3.zero;
		evaluate( t, out position, out direction );

		return position;
	}

	//-----------------------------------------------------------------------------------------------------------------
	public void refresh_points()
	{
		// Reads child positions into a new array; unlike refresh_transforms it doesn't call
		// validate_transforms, so m_transforms must already hold at least m_num_points entries.
		m_points = new Vector3[ m_num_points ];
		for ( int i = 0; i < m_num_points; ++i )
		{
			// Scale and rotation of each control point are reset, since only its position is used.
			m_transforms[ i ].localScale = Vector3.one;
			m_transforms[ i ].localRotation = Quaternion.identity;
			m_points[ i ] = m_transforms[ i ].transform.localPosition;
		}
	}

	//-----------------------------------------------------------------------------------------------------------------
	public void refresh_transforms()
	{
		validate_transforms();

		for ( int i = 0; i < m_num_points; ++i )
		{
			m_transforms[ i ].localScale = Vector3.one;
			m_transforms[ i ].localRotation = Quaternion.identity;
			m_transforms[ i ].transform.localPosition = m_points[ i ];
		}
	}

	//-----------------------------------------------------------------------------------------------------------------
	public void reset_to_beginning( Options bezier_params )
	{
		// Stores the run's options, pins the endpoints and places the target at t = 0; jitter is
		// skipped here unless Playing is still true.
		m_options = bezier_params;

		refresh_start();
		refresh_end();
		evaluate( 0.0f );
	}

	//-----------------------------------------------------------------------------------------------------------------
	public void play( Options bezier_params )
	{
		// The object must be active before StartCoroutine can run, and StopAllCoroutines cancels
		// any run already in progress.
		gameObject.SetActive( true );
		StopAllCoroutines();

		reset_to_beginning( bezier_params );

		StartCoroutine( play_coroutine() );
	}

	//-----------------------------------------------------------------------------------------------------------------
	private void apply_waypoint_jitter()
	{
		// Skipped when neither jitter source is set, which leaves the interior points as they are.
		if ( ( m_jitter_waypoints == Vector3.zero ) && ( m_options.JitterWaypoints == Vector3.zero ) )
		{
			return;
		}

		for ( int i = 1; i < m_num_points - 1; ++i )
		{
			// Each interior point is reloaded from its control-point child before jittering, so
			// jitter from an earlier run doesn't build up.
			m_points[ i ] = m_transforms[ i ].transform.localPosition;
			if ( m_options.JitterWaypoints != Vector3.zero ) MathHelper.jitter( ref m_points[ i ], m_options.JitterWaypoints );
			else if ( m_jitter_waypoints != Vector3.zero ) MathHelper.jitter( ref m_points[ i ], m_jitter_waypoints );
		}
	}

	//-----------------------------------------------------------------------------------------------------------------
	private void refresh_start()
	{
		if ( m_options.Start != null )
		{
			Transform transform_start = m_options.Start as Transform;
			if ( transform_start != null )
			{
				m_points[ 0 ] = transform.InverseTransformPoint( transform_start.position );
			}
			else if ( m_options.Start is Vector3? )
			{
				m_points[ 0 ] = transform.InverseTransformPoint( ( m_options.Start as Vector3? ).Value );
			}
		}

		// play_coroutine calls refresh_start again after Playing is set, and that second call is
		// where start jitter takes effect.
		if ( Playing )
		{
			if ( m_options.JitterStart != Vector3.zero )
			{
				MathHelper.jitter( ref m_points[ 0 ], m_options.JitterStart );
			}
			else if ( m_jitter_start != Vector3.zero )
			{
				MathHelper.jitter( ref m_points[ 0 ], m_jitter_start );
			}
		}
	}

	//-----------------------------------------------------------------------------------------------------------------
	private void refresh_end()
	{
		if ( m_options.End == null )
		{
			return;
		}

		Transform transform_end = m_options.End as Transform;
		if ( transform_end != null )
		{
			m_points[ m_points.Length - 1 ] = transform.InverseTransformPoint( transform_end.position );
		}
		else if ( m_options.End is Vector3? )
		{
			m_points[ m_points.Length - 1 ] = transform.InverseTransformPoint( ( m_options.End as Vector3? ).Value );
		}

		// End jitter needs Playing; during a run, refresh_end is reached only from the IsEndMoving
		// branch of evaluate.
		if ( Playing )
		{
			if ( m_options.JitterEnd != Vector3.zero )
			{
				MathHelper.jitter( ref m_points[ m_points.Length - 1 ], m_options.JitterEnd );
			}
			else if ( m_jitter_end != Vector3.zero )
			{
				MathHelper.jitter( ref m_points[ m_points.Length - 1 ], m_jitter_end );
			}
		}
	}

	//-----------------------------------------------------------------------------------------------------------------
	private IEnumerator play_coroutine()
	{
		Playing = true;
		m_options.execute_on_play_event();

		refresh_start();
		apply_waypoint_jitter();

		// dt is the t gained per second; e.g. a Duration of 2 gives 0.5, so t goes from 0 to 1 in
		// 2 seconds. A Duration of 0 or less counts as 1 second.
		float dt = 1.0f / ( ( Duration > 0.0f ) ? Duration : 1.0f );
		float t = ( m_options.T_Start != null ) ? m_options.T_Start.Value : 0.0f;
		// Past t = 1, evaluate holds the target on the last point, so the default end of 1.75
		// keeps it there for another 0.75 × Duration, which is 1.5 seconds in the example above.
		float t_end = ( m_options.T_End != null ) ? m_options.T_End.Value : 1.75f;

		// The do-while evaluates at least once, even when T_Start is already at or past T_End.
		do
		{
			evaluate( t );
			t += Time.deltaTime * dt;

			yield return null;
		}
		while( t < t_end );

		// One last evaluate puts the target exactly at t_end, since the loop's final step can
		// overshoot it.
		evaluate( t_end );

		gameObject.SetActive( false );
		Playing = false;

		// Options are reset after the finished event, so handlers still run under this run's
		// options and later calls start from defaults.
		m_options.execute_on_finished_event();
		m_options = new Options();
	}

	//-----------------------------------------------------------------------------------------------------------------
	private void evaluate( float t )
	{
		// Without a target this does nothing, but get_position still works.
		if ( m_target == null )
		{
			return;
		}

		Vector3 position = Vector3.zero;
		Vector3 direction = Vector3.zero;
		evaluate( t, out position, out direction );

		// The path-local position is written to the target's localPosition; LookAtPath takes
		// priority over FaceNextPoint.
		m_target.localPosition = position;
		if ( m_look_at_path || m_options.LookAtPath )
		{
			m_target.rotation = Quaternion.LookRotation( direction );
		}
		else if ( m_options.FaceNextPoint )
		{
			Vector3 scale = m_target.localScale;
			// Flips the target horizontally by the sign of the direction's x, keeping the current
			// width.
			m_target.localScale = new Vector3( ( direction.x < 0.0f ) ? -Mathf.Abs( scale.x ) : Mathf.Abs( scale.x ), scale.y, scale.z );
		}
	}

	//-----------------------------------------------------------------------------------------------------------------
	private void evaluate( float raw_t, out Vector3 position, out Vector3 direction )
	{

		// Each of the N points owns an equal share of t: raw_t × N picks the segment idx, and t
		// becomes the fraction inside it. With N = 3 and raw_t = 0.5, raw_t becomes 1.5, idx is 1
		// and t is 0.5.
		raw_t *= m_points.Length;

		int idx = Mathf.Clamp( Mathf.FloorToInt( raw_t ), 0, m_points.Length - 1 );
		float t = raw_t - idx;

		Vector3 start = Vector3.zero;
		Vector3 end = Vector3.zero;
		Vector3 control = Vector3.zero;

		// The first share runs straight from point 0 to the midpoint of points 0 and 1; Lerp
		// clamps t, so a raw_t below 0 stays on point 0.
		if ( idx == 0 )
		{
			start = m_points[ 0 ];
			end = ( m_points[ 1 ] + m_points[ 0 ] ) * 0.5f;
			position = Vector3.Lerp( start, end, t );
			direction = end - start;
		}
		else if ( idx == ( m_points.Length - 1 ) )
		{
			// The last share runs straight from the midpoint of the last two points to the last
			// point; raw_t of 1 or more clamps to this idx, and Lerp's clamp holds the position at
			// the end.
			int last_idx = m_points.Length - 1;
			start = ( m_points[ last_idx - 1 ] + m_points[ last_idx ] ) * 0.5f;
			end = m_points[ last_idx ];
			position = Vector3.Lerp( start, end, t );
			direction = end - start;
		}
		else
		{
			// On the last curved segment, a moving End is re-read before the midpoint is taken.
			if ( m_options.IsEndMoving && ( idx == m_num_points - 2 ) )
			{
				refresh_end();
			}

			// Interior shares are quadratic curves from one midpoint to the next, with the point
			// itself as control, so neighbouring pieces meet with the same tangent direction; in
			// the example above, position = 0.25·mid(p0,p1) + 0.5·p1 + 0.25·mid(p1,p2).
			start = ( m_points[ idx - 1 ] + m_points[ idx ] ) * 0.5f;
			end = ( m_points[ idx + 1 ] + m_points[ idx ] ) * 0.5f;
			control = m_points[ idx ];
			position = bezier_interpolate( start, end, control, t );
			direction = bezier_direction( start, end, control, t );
		}
	}

	//-----------------------------------------------------------------------------------------------------------------
	private Vector3 bezier_direction( Vector3 start, Vector3 end, Vector3 control, float t )
	{
		// This is the derivative of the quadratic Bezier, 2(1−t)(control−start) + 2t(end−control),
		// written out in expanded form; it feeds LookRotation and the facing flip.
		return ( ( 2.0f * start - 4.0f * control + 2.0f * end ) * t + 2.0f * control - 2.0f * start );
	}

	//-----------------------------------------------------------------------------------------------------------------
	private Vector3 bezier_interpolate( Vector3 start, Vector3 end, Vector3 control, float t )
	{
		// Quadratic Bezier: (1−t)²·start + 2(1−t)t·control + t²·end.
		float omt = 1.0f - t;
		return ( omt * omt * start + 2.0f * omt * t * control + t * t * end );
	}
}
