using System;
using UnityEngine;

public class CoinLandingTrigger : MonoBehaviour {
  private const float SECONDS_TO_DECREASE_FRICTION = 1f;

  public static event Action<Coin> on_coin_landed_event;

  private void OnTriggerEnter(Collider other_collider) {
    var other_coin = other_collider.GetComponent<Coin>();
    if (other_coin == null)
      return;

    // Prevents repeated landing effects when a coin re-enters the trigger.
    if (other_coin.HasLanded)
      return;

    var landed_coin = other_coin;
    if (other_coin.CoinType == "Giant") {
      // Giant coins start effect when spawned but start their animation when landing.
      MonoBehaviourSingleton<EarthquakeSystem>.Instance.do_earthquake_effect();
      other_coin.do_giant_coin_landing_effects();
    } else if (other_coin.IsCategoryBasicCoin) {
      // On Miplay, decrease the friction of the Coin and Table while it bounces
      if (Platforms.platform == Platform.MiPlay)
        other_coin.temporarily_decrease_friction(SECONDS_TO_DECREASE_FRICTION);

      // If trying to land a non-gold coin in the limitless coin slot, we need to do some handling here to handle the conversion.
      if (MachineProxy.HasCurrentMachine) {
        // Listeners receive the converted coin, while activators below still receive the original
        // one.
        landed_coin = MachineProxy.CurrentMachine.handle_basic_coin_landing_conversion(other_coin);
      }
    }

    Activator.activate_all_activators(other_coin, Activator.TriggerType.OnLanding);
    // Flagged after activators run, so they see the coin as not yet landed.
    other_coin.HasLanded = true;

    on_coin_landed_event?.Invoke(landed_coin);
  }
}
