/*
 * Rations coin drops with six indicators held in a singleton. remove_indicator marks one used,
 * recording the current time and the current machine plow's cycle time as its cooldown. Update
 * frees each one once its cooldown, scaled by the active InstantBoostSpeedDozer factor, has
 * elapsed. Used entries sit packed in the first m_num_used_indicators slots of two parallel
 * arrays. Instant regen clears every used indicator and stops new ones being taken.
 */
using System.Diagnostics;

using UnityEngine;

public class CoinDropLimiter : MonoBehaviourSingleton<CoinDropLimiter>
{
    private const int DEFAULT_INDICATOR_LIMIT = 6;

    [SerializeField]
    private PlatformFloat m_indicator_regeneration_time;
    
    private int m_num_used_indicators;
    private float[] m_indicator_start_times = new float[DEFAULT_INDICATOR_LIMIT];
    private float[] m_indicator_cooldowns = new float[DEFAULT_INDICATOR_LIMIT];

    private bool m_is_instant_regen_on;
    /// <summary>
    /// Turning this off leaves the count at 0; indicators taken before it was turned on are not
    /// restored.
    /// </summary>
    public bool IsInstantRegenOn
    {
        get { return m_is_instant_regen_on; }
        set
        {
            m_is_instant_regen_on = value;
            if (m_is_instant_regen_on)
            {
                m_num_used_indicators = 0;
            }
        }
    }

	private void Awake()
	{
		MonoBehaviourSingleton<CoinDropLimiter>.Instance = this;
	}

    private void Start()
    {
    }

	[Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
        if (!m_indicator_regeneration_time.IsValid)
        {
			UnityEngine.Debug.LogError("m_indicator_regeneration_time failed validation", this);
        }
	}
	
    public void remove_indicator()
    {
        // Returns without taking an indicator when there is no current machine, when all six are
        // used, or while instant regen is on.
        if (!MachineProxy.HasCurrentMachine)
        {
            return;
        }
        
        if (m_num_used_indicators >= DEFAULT_INDICATOR_LIMIT)
        {
            return;
        }

        if (m_is_instant_regen_on)
        {
            return;
        }
        
        float now = Time.time;
        m_indicator_start_times[m_num_used_indicators] = now;
        m_indicator_cooldowns[m_num_used_indicators] = MachineProxy.CurrentMachine.Plow.CycleTime;

        m_num_used_indicators++;
    }

    private void Update()
    {
        float now = Time.time;

        float factor_drop_limiter_cooldown;
        InstantBoostSpeedDozer instant_boost_drop_limiter = (InstantBoostSpeedDozer)BoostManager.get_boost(BoostType.InstantBoostSpeedDozer);
        // The factor is 1 without the boost. Example: start 10 s, cooldown 4 s and factor 0.5 free
        // the slot at 12 s.
        factor_drop_limiter_cooldown = instant_boost_drop_limiter == null ? 1.0f : instant_boost_drop_limiter.ActiveFactorDropLimiterCooldown;

        int i = 0;
        while (i < m_num_used_indicators)
        {
            float time_left = m_indicator_start_times[i] + (m_indicator_cooldowns[i] * factor_drop_limiter_cooldown) - now;

            if (time_left <= 0.0f)
            {
                // Removal copies the last used entry into this slot, so slot order does not follow
                // start order.
                m_num_used_indicators--;
                m_indicator_start_times[i] = m_indicator_start_times[m_num_used_indicators];
                m_indicator_cooldowns[i] = m_indicator_cooldowns[m_num_used_indicators];
            }
            else
            {
                i++;    //we are updating the current index before moving to the next one, because the next one has moved to our current index
            }
        }
    }

	/// <summary>
	/// Conditional on DEBUG, so calls to it are dropped in builds without that symbol.
	/// </summary>
	[Conditional("DEBUG")]
    public void toggle_instant_regen()
    {
        IsInstantRegenOn = !IsInstantRegenOn;
    }

    public int TotalIndicators
    {
        get
        {
            return DEFAULT_INDICATOR_LIMIT;
        }
    }

    public int NumAvailableIndicators
    {
        get
        {
            // Max keeps the result from going below 0.
            return Mathf.Max(TotalIndicators - m_num_used_indicators, 0);
        }
    }
    
    public int NumUsedIndicators
    {
        get
        {
            return m_num_used_indicators;
        }
    }

    public float NextFullIndicatorsTime
    {
        get
        {
            // Gives the latest unscaled expiry among used indicators, or negative infinity when
            // none are used.
            float ret_val = float.NegativeInfinity;
            
            for (int i = 0; i < m_num_used_indicators; ++i)
            {
                ret_val = Mathf.Max(m_indicator_start_times[i] + m_indicator_cooldowns[i], ret_val);
            }

            return ret_val;
        }
    }
}
