using UnityEngine;
using System.Collections;
using Wellezo.Core.Util;

/// <summary>
/// Each piece's mass falls as it moves along z and its angular drag drops near the end, so it
/// settles there.
/// </summary>
public class RidePieceBehavior : MonoBehaviour
{
	private Transform m_transform;
	private Rigidbody m_rigid_body;

	private const float MASS_START_POSITION = 0.0898982f;
	private const float MASS_END_POSITION = -2.011883f;

	private const float STARTING_MASS = 17.0f;
	private const float ENDING_MASS = 6.0f;

    private const float DRAG_ENDING_POSITION = -1.798442f;
    private const float ANGULAR_DRAG_START = 15.0f;
    private const float ANGULAR_DRAG_END = 5.0f;
	private const float MIN_MASS = 0.1f;

	private const float RIDE_PIECE_PHYSICS_UPDATE_INTERVAL = 1.0f;
	
    void Awake()
    {
		m_transform = transform;
		m_rigid_body = GetComponent<Rigidbody>();
    }

    void Start()
    {
    	StartCoroutine(update_physics_properties_coroutine());
    }

    IEnumerator update_physics_properties_coroutine()
    {
	    while (true)
	    {
	    	// The wait comes first, so mass and drag keep their prefab values for the first
	    	// second.
	    	yield return new WaitForSeconds(RIDE_PIECE_PHYSICS_UPDATE_INTERVAL);
	    	if (m_rigid_body == null)
	    	{
	    		continue;
	    	}

	    	// Mass follows z linearly: at z 0.0899 it is 17, at -2.0119 it is 6, and halfway,
	    	// about -0.961, it is 11.5.
	    	m_rigid_body.mass = calculate_mass(m_transform.position.z, MASS_START_POSITION, MASS_END_POSITION,
													STARTING_MASS, ENDING_MASS);
	    	m_rigid_body.angularDrag = calculate_angular_drag(m_transform.position.z, DRAG_ENDING_POSITION,
													ANGULAR_DRAG_START, ANGULAR_DRAG_END);
		}
    }

	private float calculate_mass(float current_pos, float starting_pos, float ending_pos, float starting_mass, float ending_mass)
    {
    	// The range runs toward negative z, so the distance is negative and the percentage is
    	// positive along the track.
    	float delta_distance = ending_pos - starting_pos;
    	// Equal start and end positions would divide by zero, so the ending mass is used.
    	if (MathHelper.is_zero(delta_distance))
    	{
    		return ending_mass;
    	}
    	float percentage = (current_pos - starting_pos) / delta_distance;
    	// Past the end the line keeps falling (one track length past gives -5), so the clamp holds
    	// mass at 0.1 or more.
    	return Mathf.Clamp(starting_mass + (percentage * (ending_mass - starting_mass)), MIN_MASS, Mathf.Infinity);
    }

    private float calculate_angular_drag(float current_pos, float ending_pos_for_drag, float starting_angular_drag, float ending_angular_drag)
    {
    	// This static threshold is an iPhone game hack for being able to stop a log quickly on the end without changing
    	// the physics throughout the entire track. The reason it is included in the function for calculating angular drag
    	// is to maintain the same code path with mass, in case we want to revert quickly.
    	if (current_pos >= ending_pos_for_drag)
    	{
    		// Only two values: 15 down to z -1.798442, then 5 beyond it, with no blend between.
    		return starting_angular_drag;
    	}
    	else
    	{
    		return ending_angular_drag;
    	}
    }
}
