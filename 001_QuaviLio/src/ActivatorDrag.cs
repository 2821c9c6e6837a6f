using UnityEngine;
using System.Collections;

public class ActivatorDrag : Activator
{
	[SerializeField]private float m_drag_delay;
	[SerializeField]private TemporaryDragEffect.Options m_drag_effect_settings;

	protected override void validity_checks()
	{

	}

	protected override void activate()
	{
		StartCoroutine(play_effect());
	}

	/// <summary>
	/// Stops a pending delayed effect and removes this component; an effect already added keeps
	/// running.
	/// </summary>
	public void terminate()
	{
		StopAllCoroutines();
		Component.Destroy(this); // any setting of the scale, position or rotation should be handle in the drag effect options (does not effect the shake)
	}

	private IEnumerator play_effect()
	{
		yield return new WaitForSeconds(m_drag_delay);

		// A new TemporaryDragEffect is added on each activation.
		TemporaryDragEffect effect = gameObject.AddComponent<TemporaryDragEffect>();
		if (effect != null)
		{
			effect.play(m_drag_effect_settings);
		}
	}
}
