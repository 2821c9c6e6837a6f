using UnityEngine;

/// <summary>
/// The scene object that puts items on the machine; the shake system it drives is switched off
/// while the game is paused behind an ad and on again afterwards.
/// </summary>
public class Spawner : MonoBehaviour
{
	[SerializeField] Behaviour m_shake_system = null;

	public void enable_shake_system()
	{
		set_shake_system_enabled(true);
	}

	public void disable_shake_system()
	{
		set_shake_system_enabled(false);
	}

	void set_shake_system_enabled(bool enable)
	{
		if (m_shake_system == null)
		{
			Debug.LogError("Spawner: m_shake_system not hooked up!", this);
			return;
		}
		m_shake_system.enabled = enable;
	}
}
