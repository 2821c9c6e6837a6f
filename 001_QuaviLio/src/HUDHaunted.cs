/*
 * Loads the haunted HUD layout on Awake and publishes, as a named bool, whether it carries a
 * CoinDropIndicatorConfig with a coin drop limiter.
 */
using UnityEngine;

public class HUDHaunted : MonoBehaviour
{
    [SerializeField] private ResourceLoader m_hud_layout_loader;

    private void Awake()
    {
        var hud_haunted = m_hud_layout_loader.load();

        // When the load returns null, the named value is never set.
        if (hud_haunted == null)
            return;

        var coin_drop_indicator_config = hud_haunted.GetComponent<CoinDropIndicatorConfig>();
        NamedValueRegistry.Root.set_bool("HUDHaunted.HasCoinDropIndicator", coin_drop_indicator_config != null && coin_drop_indicator_config.HasCoinDropLimiter);
    }
}
