using UnityEngine;

public class SimpleTextFlyoff : MonoBehaviour
{
	public bool IsPlaying { get; private set; }

	// Set me in the GameObject that holds this component.
	[SerializeField] private UILabel m_label = null;

	// This is an animation like the one that fades the ones that you got.
	[SerializeField] private UIPlayTween m_tween = null;

	public void show( string text_value )
	{
		if ( m_label == null )
		{
			return;
		}
		if ( m_tween == null )
		{
			return;
		}

		IsPlaying = true;
		m_label.text = text_value;
		m_tween.Play( true );
	}

	/// <summary>
	/// Deactivates the object, so a later show needs the caller to reactivate it first.
	/// </summary>
	public void on_tweens_finished()
	{
		gameObject.SetActive( false );
		IsPlaying = false;
	}
}
