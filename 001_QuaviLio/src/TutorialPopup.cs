using UnityEngine;

/// <summary>
/// The older tutorial popup switch, bound to the UI through the view model. Tutorial popups show
/// only while IsTutorialActive is on (automated input runs turn it off); the first-time tutorial
/// counts as running until its done flag is saved.
/// </summary>
public class TutorialPopup : MonoBehaviourSingleton<TutorialPopup>
{
	private const string FTUE_TUTORIAL_DONE_SAVE_KEY = "TutorialPopup.FTUETutorialDone";

	/// <summary>
	/// Whether tutorial popups may show at all; on by default.
	/// </summary>
	public bool IsTutorialActive { get; set; }

	/// <summary>
	/// The saved flag of the finished first-time tutorial.
	/// </summary>
	public bool IsFTUETutorialDone
	{
		get { return SaveSystemHelper.load_bool(FTUE_TUTORIAL_DONE_SAVE_KEY, false); }
	}

	/// <summary>
	/// True while tutorials are on and the first-time tutorial is not yet done.
	/// </summary>
	public bool IsNewTutorialActive
	{
		get { return IsTutorialActive && !IsFTUETutorialDone; }
	}

	private void Awake()
	{
		Instance = this;
		IsTutorialActive = true;
	}
}
