/*
 * Decides yes/no outcomes that are pulled toward a target success rate. Running counts of attempts
 * and successes are loaded from SaveSystemHelper under the process name plus a suffix and written
 * back after every call, so the correction carries across sessions.
 */
using UnityEngine;

public class RubberbandedRandomProcess
{
  private const string ATTEMPTS_SAVE_KEY = ".attempts";
  private const string SUCCESSES_SAVE_KEY = ".successes";
  private int m_total_attempts;
  private int m_total_successes;
  private string m_name = string.Empty;
  private float m_desired_percentage = 0.5f;
  private float m_max_deviation = 0.05f;
  public RubberbandedRandomProcess(string name, float desired_percentage, float max_deviation)
  {
    Name = name;
    DesiredPercentage = desired_percentage;
    MaxDeviation = max_deviation;
    m_total_attempts = SaveSystemHelper.get_int(Name + ATTEMPTS_SAVE_KEY);
    m_total_successes = SaveSystemHelper.get_int(Name + SUCCESSES_SAVE_KEY);
  }
  public string Name
  {
    get { return m_name; }
    protected set { m_name = value; }
  }
  public float DesiredPercentage
  {
    get { return m_desired_percentage; }
    set { m_desired_percentage = value; }
  }
  public float MaxDeviation
  {
    get { return m_max_deviation; }
    set { m_max_deviation = value; }
  }
  public bool get_random_chance(float multiplier = 1.0f)
  {
    float chance = DesiredPercentage;
    // Correction starts only once at least one success is recorded; until then the chance stays at
    // DesiredPercentage and the multiplier is not applied. With 0.5 desired and 0.05 deviation, 6
    // of 10 gives 0.6, above 0.55, so the chance is 0; 4 of 10 gives 0.4, below 0.45, so the
    // chance is 1.
    if(m_total_attempts > 0 && m_total_successes > 0)
    {
      float actual_percentage = (float)m_total_successes / (float)m_total_attempts;
      if(actual_percentage > DesiredPercentage + MaxDeviation)
      {
        chance = 0.0f;
      }
      else if(actual_percentage < DesiredPercentage - MaxDeviation)
      {
        chance = 1.0f;
      }
      else
      {
        chance = Mathf.Clamp01(chance * multiplier);
      }
    }
    bool random_chance = UnityHelper.get_random_chance_from_0_to_1(chance);
    m_total_attempts += 1;
    SaveSystemHelper.set_int(Name + ATTEMPTS_SAVE_KEY, m_total_attempts);
    if(random_chance)
    {
      m_total_successes += 1;
      SaveSystemHelper.set_int(Name + SUCCESSES_SAVE_KEY, m_total_successes);
    }
    return random_chance;
  }
}
