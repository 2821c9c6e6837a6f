/// <summary>
/// After init, each level change reported by Progression asks PopupManager for the LevelUp popup in
/// the center slot, queued behind any popup already showing.
/// </summary>
public class ProgressionUI : MonoBehaviourSingleton<ProgressionUI>
{
	private const string LEVEL_UP_POPUP = "LevelUp";

	public void init()
	{
		StopwatchHelper.Start(string.Empty);
		Progression.on_level_change_event += on_level_change_listener;
		StopwatchHelper.Stop(string.Empty);
	}

	public void on_level_change_listener(int current_level, int previous_level)
	{
		MonoBehaviourSingleton<PopupManager>.Instance.request_popup(override_current: false, PopupManager.PopupLocations.Center, LEVEL_UP_POPUP);
	}

	private void Awake()
	{
		MonoBehaviourSingleton<ProgressionUI>.Instance = this;
	}
}
