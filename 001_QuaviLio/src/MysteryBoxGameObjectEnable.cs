/*
 * Shows this object only when the current mystery box reward's Identifier equals m_reward_id. With
 * no current reward, the object's active state is left as it is.
 */
using UnityEngine;

public class MysteryBoxGameObjectEnable : MonoBehaviour
{
    [SerializeField] private string m_reward_id;

    #region Engine

    private void Awake()
    {
        if (MonoBehaviourSingleton<MysteryBoxManager>.Instance.CurrentReward == null)
        {
            return;
        }

        gameObject.SetActive(MonoBehaviourSingleton<MysteryBoxManager>.Instance.CurrentReward.Identifier == m_reward_id);
    }

    #endregion
}
