using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

/**
 * Collects data samples throughout a session and appends them to a .csv file.
 * Columns are the union of all fields seen; fields missing from a sample are left empty.
 */
public class AnalyticsSampler
{
	/// <summary>
	/// Samples are kept until output_csv writes them, and that write clears them.
	/// </summary>
	List<Dictionary<string, object>> m_samples = new List<Dictionary<string, object>>(300);

	string m_csv_filename = "AnalyticsSampler.csv";
	string m_delimiter = ",";

	public string Filename { get { return m_csv_filename; } set { m_csv_filename = value; } }
	public string Delimiter { get { return m_delimiter; } set { m_delimiter = value; } }

	public void initialize(string csv_filename = "AnalyticsSampler.csv")
	{
		this.Filename = csv_filename;
	}

	public void create_new_sample()
	{
		m_samples.Add(new Dictionary<string, object>());
	}
	
	public void set_field(string field_key, object field_value)
	{
		if(m_samples.Count == 0)
		{
			return;
		}

		// Fields always go to the newest sample. Before the first create_new_sample they are
		// dropped without notice.
		m_samples[m_samples.Count - 1][field_key] = field_value;
	}

	/**
	 * Constructs a complete set of fields that ever showed up in a sample
	 */
	List<string> get_field_list()
	{
		// Columns follow the order of first appearance across samples. List.Contains makes this
		// quadratic in the number of fields.
		List<string> list = new List<string>();
		foreach(Dictionary<string, object> sample in this.m_samples)
		{
			foreach(string key in sample.Keys)
			{
				if(!list.Contains(key))
				{
					list.Add(key);
				}
			}
		}
		return list;
	}

	/**
	 * Creates a list of strings, where each string is a csv line of samples. Preppended with optional first row
	 * of header: keys
	 */
	List<string> create_csv_list(bool write_header)
	{
		List<string> csv_order = get_field_list();
		// With no fields at all, nothing is returned and the samples are kept.
		if(csv_order == null || csv_order.Count == 0)
		{
			return null;
		}

		List<string> csv_list = new List<string>(this.m_samples.Count + 1);
		int csv_order_count = csv_order.Count;


		// Create keys csv row if writing header only
		if(write_header)
		{
			string header_row = string.Empty;
			for (int i = 0; i < csv_order_count; i++)
			{
				if (i != 0)
				{
					header_row += this.Delimiter;
				}
				header_row += csv_order[i];
			}

			if(!string.IsNullOrEmpty(header_row))
			{
				csv_list.Add(header_row);
			}
		}

		// Create sample rows
		StringBuilder stringbuilder = new StringBuilder();
		foreach (Dictionary<string, object> sample in this.m_samples)
		{
			stringbuilder.Length = 0;
			for (int i = 0; i < csv_order_count; i++)
			{
				if(i != 0)
				{
					stringbuilder.Append(this.Delimiter);
				}
				if(sample.ContainsKey(csv_order[i]))
				{
					// Values are written with their default ToString and without quoting, so a
					// value that contains the delimiter moves the columns after it.
					stringbuilder.Append(sample[csv_order[i]]);
				}
			}
			csv_list.Add(stringbuilder.ToString());
		}

		// Samples are cleared here, before writing, so a failed write loses them.
		m_samples.Clear();

		return csv_list;
	}


	public void output_csv()
	{
		try
		{
			string filepath = Application.persistentDataPath + "/" + this.Filename;
			// A header is written only when the file is new. If later samples bring new fields,
			// their columns will not match the existing header.
			bool is_new_file = (File.Exists(filepath) == false);
			List<string> csv_list = create_csv_list(is_new_file);
			if(csv_list == null || csv_list.Count == 0)
			{
				return;
			}

			using (StreamWriter sw = new StreamWriter(filepath, true))
			{
				foreach (string csv_row in csv_list)
				{
					sw.WriteLine(csv_row);
				}
			}
		}
		catch (Exception)
		{
		}
	}
}
