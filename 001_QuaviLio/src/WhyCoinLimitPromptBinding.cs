using UnityEngine;

/// <summary>
/// The tutorial prompt that explains the coin limit; the welcome screen's Why button shows it by
/// activating its object.
/// </summary>
public class WhyCoinLimitPromptBinding : MonoBehaviour
{
}
