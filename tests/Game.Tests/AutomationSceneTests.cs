using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// B12: the Automation scene from its start: the QA picks a case of a case study, the start button loads Loading and
/// then Main, where AutomationSetup goes on with the chosen case in the player prefs.
/// </summary>
public class AutomationSceneTests
{
	[Fact]
	public void the_automation_scene_saves_the_chosen_case_and_its_start_button_starts_the_game_with_it()
	{
		string data = Play.new_data();
		FreshStart.run(typeof(AutomationSceneTests), nameof(choose_a_case_and_start), data);
	}

	public static object choose_a_case_and_start(string data)
	{
		Debug.WriteToConsole = false;
		Application.persistentDataPath = data;
		Program.start("Automation", true);
		Play.frames(2);
		AutomationSetup setup = MonoBehaviourSingleton<AutomationSetup>.Instance;
		Assert.StartsWith("-------------------------- New Run", File.ReadAllText(AutomationSetup.MetricsFileName));

		// The case study's list, as the scene's bindings drive it: open the study, pick a case, change it, pick the
		// same one again (nothing changes), apply.
		CaseStudyItem study = setup.CaseStudiesList.GetItem(0);
		Assert.Equal("None", study.CurrentCaseName);
		study.open_case_study();
		study.CaseList.GetItem(2).set_case();
		study.CaseList.GetItem(1).set_case();
		study.CaseList.GetItem(1).set_case();
		Assert.Equal("TapJoy", study.CurrentCaseName);
		setup.apply_player_pref_changes();

		UICamera.Click(Object.FindObjectOfType<AutomationStartGameButton>().gameObject);
		Play.until_initialized();
		Assert.Equal("RedBrick", MachineProxy.CurrentMachineIdentifier);
		Assert.Same(setup, MonoBehaviourSingleton<AutomationSetup>.Instance);
		Assert.True((bool)typeof(AutomationSetup).GetField("m_in_main_scene", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(setup));
		Assert.Equal((int)OfferWallProviders.TapJoy, PlayerPrefs.GetInt("OFFERWALL_TEST_CASE"));
		Play.frames(60);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}
}
