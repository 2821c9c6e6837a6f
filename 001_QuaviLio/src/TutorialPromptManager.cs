using UnityEngine;

/// <summary>
/// Scene holder of the older tutorial prompts, found through get_instance.
/// </summary>
public class TutorialPromptManager : MonoBehaviour
{
	private static TutorialPromptManager s_instance = null;

	[SerializeField] private WhyCoinLimitPromptBinding m_why_coin_limit_prompt = null;

	/// <summary>
	/// The manager placed in the scene, or null before its Awake ran.
	/// </summary>
	public static TutorialPromptManager get_instance()
	{
		return s_instance;
	}

	/// <summary>
	/// The prompt that explains the coin limit.
	/// </summary>
	public WhyCoinLimitPromptBinding get_why_coin_limit_prompt()
	{
		return m_why_coin_limit_prompt;
	}

	private void Awake()
	{
		s_instance = this;
	}
}
