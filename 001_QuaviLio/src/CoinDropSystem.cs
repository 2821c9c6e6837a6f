/*
 * Handles a player's request to drop a coin at a hit position and publishes the limiter's drop
 * counts as registry-backed static values. drop_coin prepares the machine, then asks
 * can_user_drop_coin whether the player can afford the default coin and whether a drop indicator
 * is free. A drop spends the cost and an indicator, spawns the coin (possibly as a gift) and
 * raises coin_drop_event. A refused drop triggers the out-of-coins or out-of-drops feedback
 * instead. Update copies the limiter's totals into the named values each frame, and a coroutine
 * briefly suppresses the out-of-coins dialog after the balance reaches zero.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CoinDropSystem : MonoBehaviourSingleton<CoinDropSystem> {

  #region Enums
  private enum CanDropCoinResult {
    CanDropNormalCoin,
    CanDropGiftCoin,
    NoCoins,
    NoDropIndicators
  }

  /// <summary>
  /// How long after the balance reaches exactly zero the out-of-coins offer or dialog stays
  /// suppressed.
  /// </summary>
  private const float OUT_OF_COINS_STATUS_DURATION_IN_SECONDS = 1.0f;
  #endregion

  #region Private Variables
  private const float MINIMUM_SPAWN_POSITION_Z = 0.6f;
  private const float FORCED_SPAWN_GIFT_COIN_Z_SCALE = 1.5f;
  private const float FORCED_SPAWN_GIFT_COIN_XY_SCALE = 1.25f;
  /// <summary>
  /// While true, on_no_coins_left_for_player_to_drop still sets the effect, plays the sound and
  /// raises on_out_of_coins_event, but opens no offer or dialog.
  /// </summary>
  private bool m_show_out_of_coins_dialog_cooldown_period_active = false;




  /// <summary>
  /// Added to the hit position, so a coin tapped at (x, 0, z) spawns at (x, 0.75, z).
  /// </summary>
  private static readonly Vector3 COIN_DROP_OFFSET = new Vector3(0f, 0.75f, 0f);

  /// <summary>
  /// These are created in Awake, so the static properties below can be used only after Awake has
  /// run.
  /// </summary>
  private static NamedValueBool s_out_of_coins_effect_active;
  private static NamedValueBool s_out_of_drops_effect_active;
  private static NamedValueInt s_max_coin_drops;
  private static NamedValueInt s_available_coin_drops;

  #endregion

  #region Public Events
  public static event Action<int> coin_available_event;
  #endregion


  public static bool OutOfCoinsEffectActive {
    get => s_out_of_coins_effect_active.get_value();
    private set => s_out_of_coins_effect_active.set_value(value);
  }

  public static bool OutOfDropsEffectActive {
    get => s_out_of_drops_effect_active.get_value();
    private set => s_out_of_drops_effect_active.set_value(value);
  }

  public static int MaxCoinDrops {
    get => s_max_coin_drops.get_value();
    private set => s_max_coin_drops.set_value(value);
  }

  public static int AvailableCoinDrops {
    get => s_available_coin_drops.get_value();
    // Every assignment raises coin_available_event, even when the value is unchanged. Update
    // assigns this each frame, so listeners are called every frame.
    private set {
      s_available_coin_drops.set_value(value);
      coin_available_event?.Invoke(value);
    }
  }

  private void Awake() {
    MonoBehaviourSingleton<CoinDropSystem>.Instance = this;
    // Each value is registered with its default, so a new Awake resets all four to false or 0.
    s_out_of_drops_effect_active = NamedValueRegistry.Root.set_bool("CoinDropSystem.OutOfDropsEffectActive", false);
    s_max_coin_drops = NamedValueRegistry.Root.set_int("CoinDropSystem.MaxCoinDrops", 0);
    s_available_coin_drops = NamedValueRegistry.Root.set_int("CoinDropSystem.AvailableCoinDrops", 0);
    s_out_of_coins_effect_active = NamedValueRegistry.Root.set_bool("CoinDropSystem.OutOfCoinsEffectActive", false);
    PlayerResource.on_player_resource_changed_event += on_player_resource_changed_listener;
  }

  private void on_player_resource_changed_listener(
    PlayerResourceType resource_type,
    int amount,
    int delta,
    PlayerResourceChangeType change_type,
    string metrics_source,
    string metrics_id) {
    // Only respond to changes of the primary currency.
    if (resource_type != PlayerResourceType.PrimaryCurrency) return;

    // If the user now has more coins, disable the out of coins effect.
    if (amount > 0) OutOfCoinsEffectActive = false;
  }

  public static event Action<Coin> coin_drop_event;

  private void Update() {
    // MaxCoinDrops is written only when it differs from the limiter, unlike AvailableCoinDrops,
    // which Update assigns each frame.
    if (MaxCoinDrops != MonoBehaviourSingleton<CoinDropLimiter>.Instance.TotalIndicators) MaxCoinDrops = MonoBehaviourSingleton<CoinDropLimiter>.Instance.TotalIndicators;
    AvailableCoinDrops = MonoBehaviourSingleton<CoinDropLimiter>.Instance.NumAvailableIndicators;
  }

  /// <summary>
  /// drop_coin calls this before the affordability check, so it also runs for drops that are then
  /// refused.
  /// </summary>
  private void on_before_coin_drop() {
    MonoBehaviourSingleton<ShakeSystem>.Instance.ShakeViaAccelerometerEnabled = true;
    MachineProxy.CurrentMachine.pause(false, true, "CoinDrop");
  }

  public static event Action on_out_of_coins_event;

  private void on_no_coins_left_for_player_to_drop() {
    // Out-of-coins effect.
    OutOfCoinsEffectActive = true;

    // Play sound.
    MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.CoinSideDrop);

    // A drop that leaves the balance at exactly zero starts this cooldown. A tap within the next
    // second shows the effect but no dialog.
    if (!m_show_out_of_coins_dialog_cooldown_period_active) {
      // Cross Promotion Offer Pack - Attempt to show placement on Out of Coins. We'll show default not enough coins UI if no placement is shown.
      if (!MonoBehaviourSingleton<OfferPackManager>.Instance.show_placement_out_of_coins()) {
        // Open the "not enough currency" dialog.
        MonoBehaviourSingleton<NotEnoughCurrencyDialogManager>.Instance.open_not_enough_currency_dialog(
          NotEnoughCurrencyDialogManager.CurrencyType.Primary,
          "CoinDrop",
          -1,
          false
        );
      }
    }

    if (CoinDropSystem.on_out_of_coins_event != null)
      CoinDropSystem.on_out_of_coins_event();
  }

  /// <summary>
  /// Called by consume_gold_coin only when the balance is exactly zero after spending. It starts
  /// the dialog cooldown and requests the interstitial.
  /// </summary>
  private void on_player_consumed_all_coins() {
    StartCoroutine(start_out_of_coins_temporary_status_coroutine());

    MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.out_of_coins_interstitial();
  }

  private bool should_drop_gold_coin_w_box() {
    // Range(0, 100) returns 0-99 and the comparison is exclusive, so a chance of N succeeds N times
    // in 100.
    return (UnityEngine.Random.Range(0, 100) < MachineProxy.CurrentMachine.BoxColliderDropChance);
  }

  private IEnumerator start_out_of_coins_temporary_status_coroutine() {
    m_show_out_of_coins_dialog_cooldown_period_active = true;
    yield return new WaitForSeconds(OUT_OF_COINS_STATUS_DURATION_IN_SECONDS);
    m_show_out_of_coins_dialog_cooldown_period_active = false;
  }

  /// <summary>
  /// Currency is checked first, so a player who has neither coins nor free indicators gets NoCoins,
  /// not NoDropIndicators.
  /// </summary>
  private CanDropCoinResult can_user_drop_coin(Vector3 hit_position_vector3, int cost_to_drop) {
    if (MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.PrimaryCurrency) < cost_to_drop)
      return CanDropCoinResult.NoCoins;

    if (MonoBehaviourSingleton<CoinDropLimiter>.Instance.NumAvailableIndicators < 1)
      return CanDropCoinResult.NoDropIndicators;

    return CanDropCoinResult.CanDropNormalCoin;
  }

  public void drop_coin(Vector3 hit_position_vector) {
    if (!MachineProxy.HasCurrentMachine) return;

    on_before_coin_drop();

    var default_prefab = MachineProxy.CurrentMachine.get_default_coin_prefab();
    var default_prefab_component = default_prefab.GetComponent<Coin>();
    Coin resulting_coin = null;

    // Only the default coin prefab's CostToDrop is considered, both for the check and for the
    // charge.
    switch (can_user_drop_coin(hit_position_vector, default_prefab_component.CostToDrop)) {
      case CanDropCoinResult.CanDropNormalCoin:
        // The cost and an indicator are spent before spawning, so they are consumed even if the
        // coin is later converted on landing.
        consume_gold_coin(default_prefab_component.CostToDrop);
        // With a BoxColliderDropChance of 25, random values 0 to 24 make this a gift spawn.
        var should_be_spawned_as_gift_coin = should_drop_gold_coin_w_box();
        resulting_coin = Coin.spawn(
          default_prefab,
          hit_position_vector + COIN_DROP_OFFSET,
          MachineProxy.CurrentMachine.get_named_transform("ItemSpawnTransform").rotation,
          Coin.CoinSpawnType.Normal,
          false,
          should_be_spawned_as_gift_coin);

        resulting_coin.gameObject.transform.Rotate(
          0f,
          UnityEngine.Random.Range(0f, 360f),
          0f);

        break;

      case CanDropCoinResult.NoCoins:
        on_no_coins_left_for_player_to_drop();
        return;
      case CanDropCoinResult.NoDropIndicators:
        MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.MaxCoinsPlaced);
        OutOfDropsEffectActive = true;
        return;
      default:
        return;
    }

    // The gift check reads CoinType from the spawned coin, not the flag passed to spawn. Example:
    // a local scale of (1, 1, 1) becomes (1.25, 1.25, 1.5), because z is replaced rather than
    // multiplied.
    if (resulting_coin.CoinType == "Gift") {
      var transform = resulting_coin.transform;
      var local_scale = transform.localScale;
      local_scale.x *= FORCED_SPAWN_GIFT_COIN_XY_SCALE;
      local_scale.y *= FORCED_SPAWN_GIFT_COIN_XY_SCALE;
      local_scale.z = FORCED_SPAWN_GIFT_COIN_Z_SCALE;
      transform.localScale = local_scale;
    }

    // Refused drops return earlier, so this event fires only for coins that were actually spawned.
    if (coin_drop_event != null)
      coin_drop_event(resulting_coin);
  }


  /// <summary>
  /// The indicator is removed before the currency, and the zero-balance check runs after the
  /// charge. A balance of 1 with a cost of 1 therefore ends at 0 and starts the out-of-coins
  /// handling.
  /// </summary>
  private void consume_gold_coin(int coin_cost) {
    MonoBehaviourSingleton<CoinDropLimiter>.Instance.remove_indicator();
    MonoBehaviourSingleton<PlayerResourceManager>.Instance.remove_amount(PlayerResourceType.PrimaryCurrency, coin_cost, PlayerResourceChangeType.CoinDrop);
    if (MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.PrimaryCurrency) == 0)
      on_player_consumed_all_coins();
  }
}
