/*
 * Loads each HUD bonus-button section from its ResourceLoader, one per frame in array order. After
 * every section has loaded, it asks BonusItemSlideInButtonsManager to load the bonus buttons.
 */
using System.Collections;
using UnityEngine;

public class HUDBonusButtonsLoader : MonoBehaviour
{
    [SerializeField] private ResourceLoader[] m_hud_layout_bonus_button_loaders;

    private void Awake()
    {
        StartCoroutine(load_hud_bonus_buttons());
    }

    private IEnumerator load_hud_bonus_buttons()
    {
        // A single WaitForEndOfFrame instance is reused for every yield.
        YieldInstruction wait_for_end_of_frame = new WaitForEndOfFrame();

        for (int i = 0; i < m_hud_layout_bonus_button_loaders.Length; i++)
        {
            GameObject bonus_button_section = m_hud_layout_bonus_button_loaders[i].load();
            yield return wait_for_end_of_frame;
        }

        MonoBehaviourSingleton<BonusItemSlideInButtonsManager>.Instance.load_bonus_buttons();
    }
}
