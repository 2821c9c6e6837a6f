using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// A/B variables: defaults from the table, override files in the persistent data folder read when
/// A/B testing is set up, lookups by name, unit test presets and the export of the variable state.
/// </summary>
public class ABVariableTests : EngineTestBase
{
	/// <summary>
	/// Writes an override file into this test's persistent data folder.
	/// </summary>
	private static void write_file(string file_name, string json)
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(Path.Combine(Application.persistentDataPath, file_name), json);
	}

	/// <summary>
	/// Sets A/B testing up as the login does and tells whether the download finished.
	/// </summary>
	private static bool initialize()
	{
		bool finished = false;
		System.Action listener = () => finished = true;
		ABTestManager.OnDownloadsFinished += listener;
		ABTestManager.Instance.initialize("device", new Dictionary<string, object> { { "NewLeanplumConversion", "True" } }, "user");
		ABTestManager.OnDownloadsFinished -= listener;
		return finished;
	}

	[Fact]
	public void override_file_changes_variables()
	{
		write_file("ABVariables.json",
			"{ \"Toast.Global.Cooldown\": 12.5, \"Crafting\": { \"ChestCost\": { \"Key\": [4, 3, 2, 1] } }," +
			" \"Casino.PitCollider.Sigmoid\": \"0, 1, 3, 2\", \"ImpulseSave.Type\": \"Disabled\" }");

		Assert.True(initialize());

		Assert.Equal(12.5f, ABVariables.TOAST_GLOBAL_COOLDOWN.Value);
		Assert.True(ABVariables.TOAST_GLOBAL_COOLDOWN.OverrideEnabled);
		Assert.Equal(new[] { 4, 3, 2, 1 }, ABVariables.CRAFTING_CHEST_COST_KEY.Value);
		Assert.Equal(0.5f, ABVariables.CASINO_PIT_COLLIDER_SIGMOID.value(3f), 3);
		Assert.False(ABVariables.IsImpulseSaveEnabled);
		Assert.Equal(0, Debug.ErrorCount);
	}

	[Fact]
	public void dashboard_file_wins_over_local_file_and_bad_values_are_passed_over()
	{
		write_file("ABVariables.Cached.json", "{ \"MysteryBox.UnlockLevel\": 7, \"Puzzles.UnlockLevel\": 9 }");
		write_file("ABVariables.json", "{ \"MysteryBox.UnlockLevel\": 11, \"Puzzles.UnlockLevel\": \"soon\" }");

		initialize();

		Assert.Equal(11, ABVariables.MYSTERY_BOX_UNLOCK_LEVEL.Value);
		// "soon" is no number, so the value falls back past both files to the default.
		Assert.Equal(ABVariables.PUZZLE_UNLOCK_LEVEL.DefaultValue, ABVariables.PUZZLE_UNLOCK_LEVEL.Value);
		Assert.False(ABVariables.PUZZLE_UNLOCK_LEVEL.OverrideEnabled);
	}

	[Fact]
	public void broken_override_file_is_skipped()
	{
		write_file("ABVariables.json", "{ \"MysteryBox.UnlockLevel\": ");

		Assert.True(initialize());

		Assert.Equal(ABVariables.MYSTERY_BOX_UNLOCK_LEVEL.DefaultValue, ABVariables.MYSTERY_BOX_UNLOCK_LEVEL.Value);
		Assert.Equal(0, Debug.ErrorCount);
	}

	[Fact]
	public void lookup_by_name_matches_the_variable()
	{
		write_file("ABVariables.json", "{ \"Toast.Global.MinLevel\": 6, \"IncentivizedValues.Shop.Cooldown\": 90 }");
		initialize();

		Assert.Equal(ABVariables.MYSTERY_BOX_UNLOCK_LEVEL.Value, ABVariables.get_int("MysteryBox.UnlockLevel"));
		Assert.Equal(6, ABVariables.get_int("Toast.Global.MinLevel"));
		Assert.Equal(ABVariables.TOAST_GLOBAL_MIN_LEVEL.Value, ABVariables.get_int("Toast.Global.MinLevel", 1));
		Assert.Equal(ABVariables.STARTER_PACK_VARIATION.Value, ABVariables.get_string("StarterPack.Variation"));
		Assert.Same(ABVariables.GDPR_PROMPT_ENABLED, ABVariables.find("GDPR.PromptEnabled"));
		// A name without a variable of its own: the override file, else the caller's default.
		Assert.Equal(90, ABVariables.get_int("IncentivizedValues.Shop.Cooldown", 30));
		Assert.Equal(30, ABVariables.get_int("IncentivizedValues.Other.Cooldown", 30));
		Assert.Null(ABVariables.get_string("No.Such.Variable", null));
		Assert.Equal("True", ABVariables.get_string("NewLeanplumConversion"));
		// Cross promo lookups read the table's per-promo variables.
		Assert.False(ABVariables.get_toast_enabled("BoA"));
		Assert.Equal(8f, ABVariables.get_toast_duration("BoA"));
	}

	[Fact]
	public void unit_test_presets_force_and_clear_values()
	{
		PresetABVarsForUnitTests.set_ab_var_override("Prizes.Prizelines.Refactor.Enabled", true);
		ABVariableBool variable = ABVariableBase.find("Prizes.Prizelines.Refactor.Enabled") as ABVariableBool;
		Assert.True(variable.Value);
		Assert.True(variable.OverrideEnabled);

		PresetABVarsForUnitTests.clear_ab_var_overrides();
		Assert.False(variable.Value);
		Assert.False(variable.OverrideEnabled);
	}

	[Fact]
	public void exported_local_state_reads_back_as_overrides()
	{
		write_file("ABVariables.json", "{ \"Shop.SaleText\": \"HALF OFF\" }");
		initialize();

		Singleton<ABVariableFileOverrides>.Instance.export_variable_state(string.Empty, ABTestManager.VariableValueType.LocalValue);

		string path = Path.Combine(Application.persistentDataPath, "ABVariables.Cached.json");
		using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(path)))
		{
			Assert.Equal("HALF OFF", document.RootElement.GetProperty("Shop.SaleText").GetString());
			Assert.Equal(5, document.RootElement.GetProperty("Toast.Global.Cooldown").GetDouble());
		}
		List<string> dashboard = ABTestManager.get_all_variables_as_json(int.MaxValue, ABTestManager.VariableValueType.Dashboard);
		Assert.Single(dashboard);
		Assert.Contains("\"Toast.Global.Cooldown\":null", dashboard[0]);
		Assert.True(ABTestManager.get_all_variables_as_json(200, ABTestManager.VariableValueType.Local).Count > 1);
	}
}
