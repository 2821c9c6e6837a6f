using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using LeanplumSDK;
using UnityEngine;

/// <summary>
/// A/B testing through Leanplum: sets it up for the player, downloads the variable values the
/// dashboard serves (a variable the dashboard does not serve keeps its default unless an override
/// file forces it), raises OnDownloadsFinished when the download is done, passes user
/// attributes on, and lists and exports the variables for the debug menu and feedback mails.
/// </summary>
public class ABTestManager : Singleton<ABTestManager>
{
	/// <summary>
	/// Which value of the variables to list: the one the dashboard served or the one in use.
	/// DashboardValue and LocalValue are other names of the same two.
	/// </summary>
	public enum VariableValueType
	{
		Dashboard,
		Local,
		DashboardValue = Dashboard,
		LocalValue = Local
	}

	/// <summary>
	/// What the debug menu shows of one variable.
	/// </summary>
	public class ABVariableData
	{
		/// <summary>
		/// The variable's name on the dashboard.
		/// </summary>
		public string LeanplumName { get; private set; }

		/// <summary>
		/// The name of the ABVariables member that holds it (its Leanplum name when there is none).
		/// </summary>
		public string LocalName { get; private set; }

		/// <summary>
		/// The value the dashboard served, null when it served none.
		/// </summary>
		public object RawValue { get; private set; }

		/// <summary>
		/// The data of one variable.
		/// </summary>
		public ABVariableData(string leanplum_name, string local_name, object raw_value)
		{
			LeanplumName = leanplum_name;
			LocalName = local_name;
			RawValue = raw_value;
		}
	}

	/// <summary>
	/// Raised each time a download of the variable values is done (after initialize and after each
	/// change of user_id).
	/// </summary>
	public static event Action OnDownloadsFinished;

	/// <summary>
	/// The values the dashboard served, by Leanplum name.
	/// </summary>
	private Dictionary<string, object> m_dashboard_values = new Dictionary<string, object>(StringComparer.Ordinal);

	/// <summary>
	/// The values given to initialize for names that have no variable of their own.
	/// </summary>
	private Dictionary<string, object> m_default_values = new Dictionary<string, object>(StringComparer.Ordinal);

	/// <summary>
	/// The user attributes set so far, merged.
	/// </summary>
	private Dictionary<string, object> m_user_attributes = new Dictionary<string, object>();

	/// <summary>
	/// The device id given to initialize.
	/// </summary>
	private string m_device_id;

	/// <summary>
	/// The user id the values are downloaded for.
	/// </summary>
	private string m_user_id;

	/// <summary>
	/// The app state (screen or machine) last reported with advance_to_state.
	/// </summary>
	private string m_current_state;

	/// <summary>
	/// True once initialize has run.
	/// </summary>
	public bool Initialized { get; private set; }

	/// <summary>
	/// The user id the values are downloaded for. Changing it once set up downloads the values again,
	/// which ends in OnDownloadsFinished.
	/// </summary>
	public string user_id
	{
		get { return m_user_id; }
		set
		{
			m_user_id = value;
			if (Initialized)
			{
				download_variables();
			}
		}
	}

	/// <summary>
	/// Sets user attributes (for segmenting players on the dashboard): merged into those set before
	/// and passed on to Leanplum. Reading gives a copy of all set so far.
	/// </summary>
	public Dictionary<string, object> user_attributes
	{
		get { return new Dictionary<string, object>(m_user_attributes); }
		set
		{
			if (value == null)
			{
				return;
			}
			foreach (KeyValuePair<string, object> pair in value)
			{
				m_user_attributes[pair.Key] = pair.Value;
			}
			Leanplum.SetUserAttributes(value);
		}
	}

	/// <summary>
	/// The data of every variable, in the order they were made.
	/// </summary>
	public static List<ABVariableData> all_ab_variable_data
	{
		get
		{
			List<ABVariableData> all = new List<ABVariableData>();
			foreach (ABVariableBase variable in ABVariableBase.get_all())
			{
				all.Add(new ABVariableData(variable.LeanplumName, variable.LocalName, variable.RawValue));
			}
			return all;
		}
	}

	/// <summary>
	/// Sets A/B testing up for the device and user: keeps default_vars as the values of names that
	/// have no variable of their own, reads the override files and downloads the values, which ends
	/// in OnDownloadsFinished. Calling it again sets up and downloads again.
	/// </summary>
	public void initialize(string device_id, Dictionary<string, object> default_vars, string user_id)
	{
		m_device_id = device_id;
		m_user_id = user_id;
		if (default_vars != null)
		{
			foreach (KeyValuePair<string, object> pair in default_vars)
			{
				m_default_values[pair.Key] = pair.Value;
			}
		}
		Initialized = true;
		download_variables();
	}

	/// <summary>
	/// Reports the app state the player moved to (a screen or machine), for in-app messages tied to
	/// states. The SDK stand-in has no states, so it is only kept.
	/// </summary>
	public void advance_to_state(string state)
	{
		m_current_state = state;
	}

	/// <summary>
	/// The value the dashboard served for that name, null when it served none.
	/// </summary>
	public object get_dashboard_value(string leanplum_name)
	{
		object value;
		return leanplum_name != null && m_dashboard_values.TryGetValue(leanplum_name, out value) ? value : null;
	}

	/// <summary>
	/// The value of a name that may have no variable: forced by an override file, else served by the
	/// dashboard, else given to initialize; null when none.
	/// </summary>
	public object get_raw_value(string leanplum_name)
	{
		object value = Singleton<ABVariableFileOverrides>.Instance.get_override(leanplum_name);
		if (value == null)
		{
			value = get_dashboard_value(leanplum_name);
		}
		if (value == null && leanplum_name != null)
		{
			m_default_values.TryGetValue(leanplum_name, out value);
		}
		return value;
	}

	/// <summary>
	/// Logs every variable's value in use, its default and whether it is forced.
	/// </summary>
	public static void debug_log_variable_values()
	{
		StringBuilder builder = new StringBuilder("A/B variables:\n");
		foreach (ABVariableBase variable in ABVariableBase.get_all())
		{
			builder.AppendFormat("{0} ({1}) = {2}{3}\n", variable.LeanplumName, variable.LocalName,
				to_json(variable.ValueObject), variable.OverrideEnabled ? " [override]" : string.Empty);
		}
		Debug.Log(builder.ToString());
	}

	/// <summary>
	/// The variables as JSON objects mapping Leanplum name to value, names sorted, split so that no
	/// object is longer than max_length characters (one name-value pair that is longer gets an
	/// object of its own). Dashboard lists every variable with the value served (null where none was);
	/// Local lists the values in use. Names without a variable that an override file or the dashboard
	/// gives are listed too. Empty when there is nothing to list.
	/// </summary>
	public static List<string> get_all_variables_as_json(int max_length, VariableValueType value_type)
	{
		ABTestManager manager = Instance;
		SortedDictionary<string, object> values = new SortedDictionary<string, object>(StringComparer.Ordinal);
		foreach (ABVariableBase variable in ABVariableBase.get_all())
		{
			values[variable.LeanplumName] = value_type == VariableValueType.Dashboard ? variable.RawValue : variable.ValueObject;
		}
		foreach (KeyValuePair<string, object> pair in manager.m_dashboard_values)
		{
			if (!values.ContainsKey(pair.Key))
			{
				values[pair.Key] = pair.Value;
			}
		}
		if (value_type == VariableValueType.Local)
		{
			foreach (KeyValuePair<string, object> pair in Singleton<ABVariableFileOverrides>.Instance.get_all_overrides())
			{
				if (ABVariableBase.find(pair.Key) == null)
				{
					values[pair.Key] = pair.Value;
				}
			}
		}

		List<string> result = new List<string>();
		StringBuilder chunk = new StringBuilder();
		foreach (KeyValuePair<string, object> pair in values)
		{
			string entry = to_json(pair.Key) + ":" + to_json(pair.Value);
			if (chunk.Length > 0 && chunk.Length + 1 + entry.Length + 1 > max_length)
			{
				result.Add("{" + chunk + "}");
				chunk.Clear();
			}
			if (chunk.Length > 0)
			{
				chunk.Append(',');
			}
			chunk.Append(entry);
		}
		if (chunk.Length > 0)
		{
			result.Add("{" + chunk + "}");
		}
		return result;
	}

	/// <summary>
	/// Reads the override files and fetches the values the dashboard serves for the user, then
	/// raises OnDownloadsFinished.
	/// </summary>
	private void download_variables()
	{
		Singleton<ABVariableFileOverrides>.Instance.load();
		Leanplum.ForceContentUpdate(() =>
		{
			IDictionary<string, object> served = Leanplum.ObjectForKeyPath() as IDictionary<string, object>;
			m_dashboard_values = served != null ? new Dictionary<string, object>(served, StringComparer.Ordinal) : new Dictionary<string, object>(StringComparer.Ordinal);
			Action handler = OnDownloadsFinished;
			if (handler != null)
			{
				handler();
			}
		});
	}

	/// <summary>
	/// A value as compact JSON (numbers in invariant form).
	/// </summary>
	private static string to_json(object value)
	{
		return JsonSerializer.Serialize(value);
	}
}
