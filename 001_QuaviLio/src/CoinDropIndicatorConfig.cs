/*
 * Holds one inspector flag for the coin drop limiter, on by default.
 */
using UnityEngine;

public class CoinDropIndicatorConfig : MonoBehaviour
{
    [SerializeField] private bool m_has_coin_drop_limiter = true;

    public bool HasCoinDropLimiter { get { return m_has_coin_drop_limiter; } }
}
