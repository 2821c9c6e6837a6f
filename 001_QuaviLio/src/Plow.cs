using UnityEngine;
using System;

[RequireComponent(typeof(Rigidbody))]
public class Plow : MonoBehaviour
{
    /// <summary>
    /// Forward means moving toward MaxZ, which is the smaller z value.
    /// </summary>
    public enum PlowState
    {
        Backward,
        Forward
    }

    // Update this value if the speed changes.
    private const float SPEED_MULTIPLIER = 1.05f;

    [SerializeField]
    private float m_speed = 0.55f;
    [SerializeField]
    private float m_max_z = 0.43f;
    [SerializeField]
    private float m_min_z = 1.48f;
    /// <summary>
    /// A speed-up (the speed coin) multiplies the speed by this for m_speed_up_duration seconds of
    /// plow movement; another speed-up meanwhile adds its time.
    /// </summary>
    [SerializeField]
    private float m_speed_up_factor = 2f;
    [SerializeField]
    private float m_speed_up_duration = 10f;

    private Transform m_cached_transform;
    private Rigidbody m_cached_rigidbody;
    private Plow.PlowState m_current_state;
    private Vector3 m_new_position = MathHelper.VECTOR3_ZERO;
    private float m_current_speed;
    private float m_speed_up_remaining;
    
    public static event Action<Plow> on_plow_fully_extended_event;
    public static event Action<Plow> on_plow_fully_retracted_event;

    public bool Paused { get; set; }
    public bool Disabled { get; private set; }

    public Vector3 PlowCenterBottomWorldPosition
    {
        get
        {
            return m_cached_transform.position;
        }
    }

    public float CurrentZ
    {
        get
        {
            return m_cached_transform.position.z;
        }
    }


    public float MaxZ
    {
        get
        {
            return m_max_z;
        }
    }

    public float MinZ
    {
        get
        {
            return m_min_z;
        }
    }

    public Plow.PlowState CurrentState
    {
        get
        {
            return this.m_current_state;
        }
    }

    public float CycleTime
    {
        get
        {
            // This is the time for one forward and one backward pass at base speed. For example,
            // |0.43 - 1.48| = 1.05 and 0.55 * 1.05 = 0.5775, giving 2 * 1.05 / 0.5775 ≈ 3.64 s.
            // Boosts are not included.
            return 2 * Mathf.Abs(this.m_max_z - this.m_min_z) / (this.m_current_speed * SPEED_MULTIPLIER);
        }
    }

    protected void Awake()
    {
        this.m_cached_rigidbody = this.GetComponent<Rigidbody>();
        this.m_cached_transform = this.transform;
        // Only the z value is rewritten each step, so x and y stay at the starting world position
        // and are passed to MovePosition as world values.
        this.m_new_position = m_cached_transform.position;

        this.m_current_speed = this.m_speed;

        this.Paused = false;
    }

    protected void FixedUpdate()
    {
        if (this.Paused)
        {
            return;
        }

        // A speed-up runs out only while the plow moves.
        if (this.m_speed_up_remaining > 0f)
        {
            this.m_speed_up_remaining -= Time.deltaTime;
            if (this.m_speed_up_remaining <= 0f)
            {
                this.m_speed_up_remaining = 0f;
                this.m_current_speed = this.m_speed;
            }
        }

        InstantBoostSpeedDozer boost_speed_dozer = BoostManager.get_boost(BoostType.InstantBoostSpeedDozer) as InstantBoostSpeedDozer;
        // Speed is scaled by SPEED_MULTIPLIER and by the dozer boost factor when that boost
        // exists. CycleTime applies the same multiplier.
        float speed = this.m_current_speed * SPEED_MULTIPLIER * (boost_speed_dozer == null ? 1 : boost_speed_dozer.ActiveFactorPlowSpeed);

        float new_max_z;
        InstantBoostMegaPushWithCoinWave mega_boost = BoostManager.get_boost(BoostType.InstantBoostMegaPushWithCoinWave) as InstantBoostMegaPushWithCoinWave;
        if (mega_boost != null && mega_boost.CurrentMegaPushState == InstantBoostMegaPushWithCoinWave.MegaPushState.Active)
        {
            speed *= mega_boost.PlowSpeedMultiplier;
            new_max_z = mega_boost.PlowMaxZ;
        }
        else
        {
            new_max_z = this.m_max_z;
        }

        // Forward moves toward smaller z, so the plow extends toward m_max_z and retracts toward
        // m_min_z. MovePosition keeps the rigidbody pushing coins instead of teleporting through
        // them.
        this.m_new_position.z = this.m_cached_transform.position.z + (Time.deltaTime * speed * (this.m_current_state == Plow.PlowState.Forward ? -1 : 1));
        this.m_cached_rigidbody.MovePosition(this.m_new_position);

        // We want to send the event before we check to see if we are disabled so that we can announce the plow at least once more.
        if (this.m_current_state == Plow.PlowState.Forward && this.m_cached_transform.position.z <= new_max_z)
        {
            this.m_current_state = Plow.PlowState.Backward;

            if (Plow.on_plow_fully_extended_event != null)
            {
                Plow.on_plow_fully_extended_event(this);
            }
        }
        else if (this.m_current_state == Plow.PlowState.Backward && this.m_cached_transform.position.z >= this.m_min_z)
        {
            this.m_current_state = Plow.PlowState.Forward;

            if (Plow.on_plow_fully_retracted_event != null)
            {
                Plow.on_plow_fully_retracted_event(this);
            }

            // If we are disabled, check paused so that the plow can be restarted after the coins burst.
            if (this.Disabled)
            {
                this.Paused = true;
            }
        }
    }

    /// <summary>
    /// Speeds the plow up for a while (the speed coin); a speed-up while one runs adds its time.
    /// </summary>
    public void speed_up()
    {
        this.m_speed_up_remaining += this.m_speed_up_duration;
        this.m_current_speed = this.m_speed * this.m_speed_up_factor;
    }

    /// <summary>
    /// Disabling does not stop the plow at once. It keeps moving until the next full retraction and
    /// then pauses itself.
    /// </summary>
    public void disable()
    {
        this.Disabled = true;
    }

    /// <summary>
    /// This clears both flags so a plow that paused after being disabled starts moving again.
    /// </summary>
    public void enable()
    {
        this.Disabled = false;
        this.Paused = false;
    }
}
