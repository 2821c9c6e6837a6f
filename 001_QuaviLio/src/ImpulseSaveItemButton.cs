/*
 * Bonus item button that also shows or hides a dozer dollar button according to the
 * MultivariativeTestManager.ImpulseSaveDozerDollar test flag, applied each time init runs.
 */
using UnityEngine;

public class ImpulseSaveItemButton : BonusItemButton
{
    [SerializeField] private GameObject m_dozer_dollar_button;

    public override void init()
    {
        base.init();
        m_dozer_dollar_button.SetActive(MultivariativeTestManager.ImpulseSaveDozerDollar);
    }

    public override void Awake()
    {
        m_callbacks.register_callback("ButtonClicked", button_clicked);
        m_callbacks.register_callback("WatchAdButtonClicked", watch_ad_button_clicked);
        init();
    }
}
