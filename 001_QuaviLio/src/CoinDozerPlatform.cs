/*
 * Serializable platform and pro flag that match only when both equal the running build's values.
 */
using System;
using UnityEngine;

[Serializable]
public class CoinDozerPlatform
{
	[SerializeField]
	public Platform m_platform = Platform.CoinDozerOriginal;

	[SerializeField]
	public bool m_pro;

	public bool is_correct_platform()
	{
		return Platforms.platform == m_platform && CoinDozerPlatforms.IsPro == m_pro;
	}
}
