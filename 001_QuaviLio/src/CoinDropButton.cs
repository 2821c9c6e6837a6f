/*
 * Turns Began touches on this object into drop points. init subscribes to InputManager's touch
 * results and shutdown unsubscribes. Each matching touch has its hit z clamped between the drop
 * zones' cached z positions before on_button_down_event is raised with it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using UnityEngine;

public class CoinDropButton : MonoBehaviour
{
	private const float DROP_POINT_Z_ADJUST = 0.0f;
    
    [SerializeField]
    private GameObject m_drop_zone_front;
    [SerializeField]
    private GameObject m_drop_zone_back;
    
    private float m_drop_zone_front_z;
    private float m_drop_zone_back_z;

    public Action<Vector3> on_button_down_event;

	/// <summary>
	/// Zone z values are read once here, so moving the zones later does not change the clamp range.
	/// </summary>
	private void Awake()
	{
        m_drop_zone_front_z = m_drop_zone_front.transform.position.z;
        m_drop_zone_back_z = m_drop_zone_back.transform.position.z;
	}
	
	[Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		if (m_drop_zone_front == null)
		{
			UnityEngine.Debug.LogError("m_drop_zone_front is not hooked up!", this);
		}
		
		if (m_drop_zone_back == null)
		{
			UnityEngine.Debug.LogError("m_drop_zone_back is not hooked up!", this);
		}
	}
	
	public void init()
	{
		InputManager.OnTouchResultEvent += on_touched_event_listener;
	}
	
	public void shutdown()
	{
		InputManager.OnTouchResultEvent -= on_touched_event_listener;
	}

    private void on_touched_event_listener(List<TouchResult> touch_results)
    {
		int count = touch_results.Count;
		for (int i = 0; i < count; ++i)
        {
			// Every Began touch on this object in one batch raises its own event.
			if (touch_results[i].TouchedObject == gameObject && touch_results[i].Phase == TouchPhase.Began)
            {
				button_down(touch_results[i].RaycastIntersectionPosition);
            }
        }
    }

    private void button_down(Vector3 intersection_point_vector3)
    {
        // Assumes front z is not above back z. Example: a hit z of 2.3 with front 0.5 and back 1.8
        // becomes 1.8.
        intersection_point_vector3.z = Mathf.Clamp(intersection_point_vector3.z, m_drop_zone_front_z, m_drop_zone_back_z);
        
        if (on_button_down_event != null)
        {
            on_button_down_event(intersection_point_vector3);
        }
    }
}
