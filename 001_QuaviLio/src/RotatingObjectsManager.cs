/*
 * Turns device accelerometer readings into a rotation that other code reads through the static
 * CurrentRotation. The count and rotation are static, but the sample buffer and base state live on
 * the singleton instance, so Start must have run before RotationCount is first raised; otherwise
 * reset_accelerometer and Update touch a null buffer. Each active frame stores one sample, sums
 * and normalizes the buffer, subtracts that from the base state, then scales and clamps x and y.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The RotatingObjectsManager handles the accelerometer-based rotation logic for preview objects.
/// Accelerometer samples are smoothed through a ring buffer and turned into a clamped rotation
/// relative to the device orientation at the moment rotation was switched on.
/// The rotation only updates while RotationCount is above zero.
/// </summary>
public class RotatingObjectsManager : MonoBehaviourSingleton<RotatingObjectsManager>
{
    /// <summary>
    /// Caps the x and y rotation in either direction; z is not clamped because ACCELERATION_SCALE
    /// zeroes it.
    /// </summary>
    private const float MAXIMUM_ROTATION          = 60.0f;
    private const int   DIRECTION_BUFFER_SIZE     = 16;


    /// <summary>
    /// The zero z factor keeps the rotation's z at 0. Example: a difference of (0.1, -0.5, 0.3)
    /// scales to (18, -90, 0), and clamping gives (18, -60, 0).
    /// </summary>
    private static readonly Vector3 ACCELERATION_SCALE = new Vector3(180, 180, 0);

    private static int m_current_rotation_count = 0;
    private static Vector3 m_current_rotation = MathHelper.VECTOR3_ZERO;

    private List<Vector3> m_accelerometer_buffer;
    private int m_current_accelerometer_buffer_index;
    private Vector3 m_accelerometer_base_state  = MathHelper.VECTOR3_DOWN;
    private Vector3 m_current_acceleration      = MathHelper.VECTOR3_ZERO;

    //-------------------------------------------------------------------------
    // Accessors
    //-------------------------------------------------------------------------
    public static int RotationCount
    {
        get { return m_current_rotation_count; }
        set
        {
            // Negative values are floored at 0, so extra decrements cannot push the count below
            // zero and a later increment still counts as switching on.
            if (value < 0)
            {
                value = 0;
            }

            // Off / On switch
            if (m_current_rotation_count == 0 && value > 0)
            {
                // The reset runs only on the step from 0 to a positive count; going from 1 to 2
                // keeps the existing base state and rotation.
                MonoBehaviourSingleton<RotatingObjectsManager>.Instance.reset_accelerometer();
            }

            // Dropping back to 0 leaves CurrentRotation at its last value, since Update then
            // returns early.
            m_current_rotation_count = value;
        }
    }

    public static Vector3 CurrentRotation
    {
        get { return m_current_rotation; }
        private set { m_current_rotation = value; }
    }

    //-------------------------------------------------------------------------
    // Unity Lifecycle
    //-------------------------------------------------------------------------
    private void Start()
    {
        initialize();
    }

    //-------------------------------------------------------------------------
    // Public Methods
    //-------------------------------------------------------------------------
    private void initialize()
    {
        // Every slot starts at zero, and the write index starts at 0.
        m_accelerometer_buffer = Enumerable.Repeat(MathHelper.VECTOR3_ZERO, DIRECTION_BUFFER_SIZE).ToList();
    }

    public void reset_accelerometer()
    {
        for (int i = 0; i < m_accelerometer_buffer.Count; i++)
        {
            // Zeroed slots add nothing to the sum, so right after a reset the normalized sum
            // reflects only the samples gathered since.
            m_accelerometer_buffer[i] = MathHelper.VECTOR3_ZERO;
        }

        // The base state is one raw reading, while Update subtracts a normalized buffer sum from
        // it.
        m_accelerometer_base_state = get_acceleration();
        CurrentRotation = MathHelper.VECTOR3_ZERO;
    }

    //-------------------------------------------------------------------------
    private void Update()
    {
        if (RotationCount == 0)
        {
            return;
        }

        update_acceleration_buffer();
        process_new_acceleration_data(
            m_accelerometer_base_state - get_normalized_acceleration_from_buffer());
    }

    //-------------------------------------------------------------------------
    // Internal
    //-------------------------------------------------------------------------
    private void update_acceleration_buffer()
    {
        // The write index is not reset on reset_accelerometer; writing resumes where it stopped,
        // which is harmless because every slot was cleared.
        m_accelerometer_buffer[m_current_accelerometer_buffer_index++] = get_acceleration();
        if (m_current_accelerometer_buffer_index >= m_accelerometer_buffer.Count)
        {
            m_current_accelerometer_buffer_index = 0;
        }
    }

    private Vector3 get_acceleration()
    {
        // Axes are remapped: new x is minus device y, new y is device x, and z is kept.
        m_current_acceleration.Set(-Input.acceleration.y,
                          Input.acceleration.x,
                          Input.acceleration.z);
        // Vector3 is a struct, so the caller gets a copy and buffer entries do not share the
        // field.
        return m_current_acceleration;
    }

    private Vector3 get_normalized_acceleration_from_buffer()
    {
        Vector3 acceleration = MathHelper.VECTOR3_ZERO;
        for (int i = 0; i < m_accelerometer_buffer.Count; i++)
        {
            acceleration += m_accelerometer_buffer[i];
        }
        return acceleration.normalized;
    }

    //-------------------------------------------------------------------------
    private void process_new_acceleration_data(Vector3 acceleration_values)
    {
        acceleration_values.Scale(ACCELERATION_SCALE);

        clamp_acceleration_value(ref acceleration_values.x);
        clamp_acceleration_value(ref acceleration_values.y);

        CurrentRotation = acceleration_values;
    }

    //-------------------------------------------------------------------------
    private void clamp_acceleration_value(ref float acceleration_value)
    {
        // Keeps the sign and caps the magnitude: -75 becomes -60, and 30 stays 30.
        acceleration_value = Mathf.Sign(acceleration_value) * Mathf.Min(
                             Mathf.Abs(acceleration_value), MAXIMUM_ROTATION);
    }
}
