/*
 * Describes one candidate for the boost of the day: the boost it shows, the reward it grants, its
 * base cost in each of the four crafting currencies, and the weight used in the random roll. The
 * weight is fetched lazily by identifier and then cached.
 */
using UnityEngine;

public sealed class CraftingBoostOfTheDayWeightedData : MonoBehaviour, IWeightedObject {
  private const string WEIGHT_VARIABLE_IDENTIFIER_FORMAT ="Crafting.BoostofDay.Weights.{0}";

  [SerializeField] private BoostBase m_boost;

  [SerializeField] private string m_weight_variable_identifier;

  [SerializeField] private int m_base_cost_common;
  [SerializeField] private int m_base_cost_uncommon;
  [SerializeField] private int m_base_cost_rare;
  [SerializeField] private int m_base_cost_super_rare;

  [SerializeField] private RewardBase m_reward;


  /// <summary>
  /// Null until Weight is first read, then it holds the fetched value for the life of the
  /// component.
  /// </summary>
  private float? m_weight;

  public BoostBase Boost { get { return m_boost; } }

  public float Weight {
    get {
      if(m_weight==null) {
        // The identifier is inserted into the key format, and 1.0 is passed as the fallback value.
        m_weight =ABVariables.get_float(string.Format(WEIGHT_VARIABLE_IDENTIFIER_FORMAT,m_weight_variable_identifier), 1.0f);
      }
      return m_weight.Value;
    }
  }

  public int BaseCostCommon    { get { return m_base_cost_common; } }
  public int BaseCostUncommon  { get { return m_base_cost_uncommon; } }
  public int BaseCostRare      { get { return m_base_cost_rare; } }
  public int BaseCostSuperRare { get { return m_base_cost_super_rare; } }

  public RewardBase Reward     { get { return m_reward; } }
}
