using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Timed boost that scales pusher speed and drop-limiter cooldown, tracking remaining time per
/// machine so a boost resumes after a restart or machine switch.
/// </summary>
public sealed class InstantBoostSpeedDozer : InstantBoostBase {
  [SerializeField] private float m_duration_in_seconds = 20f;
  [SerializeField] private float m_factor_plow_speed = 2f;
  [SerializeField] private float m_factor_drop_limiter_cooldown = 0f;
  private float m_active_factor_plow_speed = 1f;
  private float m_active_factor_drop_limiter_cooldown = 1f;
  private static readonly WaitForSeconds UPDATE_TIMER_WAIT = new WaitForSeconds(0.5f);
  private Dictionary<string, float> m_machine_id_to_time_remaining = new Dictionary<string, float>(2);
  private string m_save_key_machine_id_to_time_remaining;

  public float FactorPlowSpeed => m_factor_plow_speed;
  public float FactorDropLimiterCooldown => m_factor_drop_limiter_cooldown;
  public float ActiveFactorPlowSpeed => m_active_factor_plow_speed;
  public float ActiveFactorDropLimiterCooldown => m_active_factor_drop_limiter_cooldown;

  public override void init() {
    base.init();
    m_save_key_machine_id_to_time_remaining = string.Format("{0}.{1}", Type, "MachineIDToTimeRemaining");
  }

  public override void load() {
    base.load();
    load_dict(m_save_key_machine_id_to_time_remaining, m_machine_id_to_time_remaining);
  }

  public override void save() {
    base.save();
    save_dict(m_save_key_machine_id_to_time_remaining, m_machine_id_to_time_remaining);
  }

  protected override void on_activate(Machine machine) {
    // Effective factors include the current multiplier, e.g. plow factor 2 with multiplier 1.5
    // gives 3x pusher speed.
    m_active_factor_plow_speed = m_factor_plow_speed * m_current_factor_multiplier;
    m_active_factor_drop_limiter_cooldown = m_factor_drop_limiter_cooldown * m_current_factor_multiplier;
  }

  protected override void on_deactivate(Machine machine) {
    // 1 is the neutral factor, so consumers can always multiply by these values whether or not the
    // boost is active.
    m_active_factor_plow_speed = 1f;
    m_active_factor_drop_limiter_cooldown = 1f;
  }

  protected override IEnumerator on_activate_coroutine(Machine machine) {
    // Calculate the time remaining. If we're starting fresh (no saved data), the time remaining
    // will be set to the entire duration.
    var time_remaining = get_time_remaining_for_machine_id(machine.Identifier);
    // A saved positive value means an interrupted boost is resumed with its leftover time rather
    // than restarted at full duration.
    if (time_remaining <= 0f) {
      time_remaining = m_duration_in_seconds;
      m_machine_id_to_time_remaining[machine.Identifier] = time_remaining;
    }

    // Process the effect's countdown.
    while (time_remaining > 0f) {
      // Wait the interval between timer updates... then mark the time that just elapsed.
      var time_before = Time.time;
      // The countdown only advances every half second, so saved time can be up to about 0.5 s
      // behind the real remaining time.
      yield return UPDATE_TIMER_WAIT;

      // When the machine is paused, halt the effect by skipping the countdown.
      if (machine.IsPaused) continue;

      // Decrement the countdown and store the value so it can be used after a restart.
      time_remaining -= Time.time - time_before;
      m_machine_id_to_time_remaining[machine.Identifier] = time_remaining;
    }

    // Clears the entry so a later activation starts a fresh full duration instead of resuming.
    m_machine_id_to_time_remaining[machine.Identifier] = 0f;
  }

  protected override void on_post_machine_set_listener(Machine machine, string load_type) {
    // Stops the countdown for the previous machine before deciding how to handle the newly set
    // one.
    StopAllCoroutines();

    if (get_time_remaining_for_machine_id(machine.Identifier) > 0f) {
      GameHelper.wait_to_call(this, () => activate(machine));
    } else {
      GameHelper.wait_to_call(this, () => try_start_pending_boost(machine));
    }
  }

  public float get_time_remaining_for_machine_id(string machine_id) {
    // Missing machine IDs yield 0, which callers treat as "no boost running".
    m_machine_id_to_time_remaining.TryGetValue(machine_id, out var time_remaining);
    return time_remaining;
  }
}
