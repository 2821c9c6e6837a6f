using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// QA override files for the A/B variables, in the persistent data folder (debug builds only):
/// ABVariables.json (the dashboard state) and ABVariables.Cached.json (the local state), the two
/// files that "Export Dashboard/Local Variable State" in the debug menu and the feedback mail write.
/// Each maps Leanplum names to values, flat ("Toast.Global.Cooldown": 5) or nested
/// ({"Toast": {"Global": {"Cooldown": 5}}}); a value in either file forces that variable.
/// ABVariables.json wins where both name a variable, and null values force nothing. The files are
/// read when A/B testing is set up or downloads again, and when the persistent data folder changes.
/// </summary>
public class ABVariableFileOverrides : Singleton<ABVariableFileOverrides>
{
	/// <summary>
	/// The dashboard state file, read last so that its values win.
	/// </summary>
	public const string FILE_NAME_DASHBOARD = "ABVariables.json";

	/// <summary>
	/// The local state file.
	/// </summary>
	public const string FILE_NAME_LOCAL = "ABVariables.Cached.json";

	/// <summary>
	/// The forced values by Leanplum name.
	/// </summary>
	private Dictionary<string, object> m_overrides = new Dictionary<string, object>(StringComparer.Ordinal);

	/// <summary>
	/// The folder the overrides were read from, null before the first read.
	/// </summary>
	private string m_loaded_folder;

	/// <summary>
	/// The value an override file forces for that name, null when none does.
	/// </summary>
	public object get_override(string leanplum_name)
	{
		ensure_loaded();
		object value;
		return leanplum_name != null && m_overrides.TryGetValue(leanplum_name, out value) ? value : null;
	}

	/// <summary>
	/// Every forced name with its value.
	/// </summary>
	public Dictionary<string, object> get_all_overrides()
	{
		ensure_loaded();
		return new Dictionary<string, object>(m_overrides, StringComparer.Ordinal);
	}

	/// <summary>
	/// Reads the override files again. In a release build there are no overrides. A file that is not
	/// a JSON object is skipped with a warning.
	/// </summary>
	public void load()
	{
		string folder = Application.persistentDataPath;
		Dictionary<string, object> overrides = new Dictionary<string, object>(StringComparer.Ordinal);
		if (Debug.isDebugBuild && !string.IsNullOrEmpty(folder))
		{
			read_file(Path.Combine(folder, FILE_NAME_LOCAL), overrides);
			read_file(Path.Combine(folder, FILE_NAME_DASHBOARD), overrides);
		}
		m_overrides = overrides;
		m_loaded_folder = folder;
	}

	/// <summary>
	/// Writes the variables' dashboard or local values to a file in the override format. An empty
	/// path writes the override file of that kind (ABVariables.json for the dashboard values,
	/// ABVariables.Cached.json for the local ones) in the persistent data folder.
	/// </summary>
	public void export_variable_state(string file_path, ABTestManager.VariableValueType value_type)
	{
		if (string.IsNullOrEmpty(file_path))
		{
			string file_name = value_type == ABTestManager.VariableValueType.Dashboard ? FILE_NAME_DASHBOARD : FILE_NAME_LOCAL;
			file_path = Path.Combine(Application.persistentDataPath, file_name);
		}

		List<string> json = ABTestManager.get_all_variables_as_json(int.MaxValue, value_type);
		string text = json.Count == 0 ? "{}" : JSONFormatter.format(json[0], "    ");
		try
		{
			File.WriteAllText(file_path, text);
			Debug.Log("ABVariableFileOverrides: exported " + value_type + " variable state to " + file_path);
		}
		catch (Exception e)
		{
			Debug.LogWarning("ABVariableFileOverrides: could not write " + file_path + ": " + e.Message);
		}
	}

	/// <summary>
	/// Reads the files unless they were read for the current persistent data folder.
	/// </summary>
	private void ensure_loaded()
	{
		if (m_loaded_folder == null || m_loaded_folder != Application.persistentDataPath)
		{
			load();
		}
	}

	/// <summary>
	/// Adds the values of one file, when it exists, over those already read.
	/// </summary>
	private static void read_file(string path, Dictionary<string, object> overrides)
	{
		if (!File.Exists(path))
		{
			return;
		}
		try
		{
			using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(path), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
			{
				if (document.RootElement.ValueKind != JsonValueKind.Object)
				{
					Debug.LogWarning("ABVariableFileOverrides: " + path + " is not a JSON object, skipped.");
					return;
				}
				add_values(document.RootElement, string.Empty, overrides);
			}
		}
		catch (Exception e)
		{
			Debug.LogWarning("ABVariableFileOverrides: " + path + " could not be read, skipped: " + e.Message);
		}
	}

	/// <summary>
	/// Adds the values of a JSON object under the name prefix; nested objects add their values under
	/// "prefix.name.".
	/// </summary>
	private static void add_values(JsonElement element, string prefix, Dictionary<string, object> overrides)
	{
		foreach (JsonProperty property in element.EnumerateObject())
		{
			string name = prefix + property.Name;
			if (property.Value.ValueKind == JsonValueKind.Object)
			{
				add_values(property.Value, name + ".", overrides);
				continue;
			}
			object value = ABVariableBase.from_json(property.Value);
			if (value != null)
			{
				overrides[name] = value;
			}
		}
	}
}
