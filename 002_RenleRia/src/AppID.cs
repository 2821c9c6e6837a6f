/*
 * Holds a named identifier that is stored either as one string or as a list of strings, and Unity
 * can serialize it. The type decides which getter returns data, and the other getter returns null.
 */
using System;
using System.Collections.Generic;
using Soomla;

[System.Serializable]
public class AppID
{
		public enum DataTypes
		{
				StringType = 0,
				StringListType = 1,
				/// <summary>
				/// This is also the default for m_type, so until a real type is set both StringID
				/// and StringListID return null.
				/// </summary>
				MaxTypes
		}

		/// <summary>
		/// Maps the two spellings of each name to its type.
		/// </summary>
		public static readonly Dictionary<string, DataTypes> NAME_TO_DATATYPE = new Dictionary<string, DataTypes> {
				{ "String", 		DataTypes.StringType },
				{ "string", 		DataTypes.StringType },
				{ "String List",	DataTypes.StringListType },
				{ "string list",	DataTypes.StringListType },
		};

		[UnityEngine.SerializeField] private List<string>	m_id_string_list;
		[UnityEngine.SerializeField] private string	m_name = String.Empty;

		[UnityEngine.SerializeField] private DataTypes m_type = DataTypes.MaxTypes;
		[UnityEngine.SerializeField] private string m_id_string	= String.Empty;

		public AppID(DataTypes type, string name)
		{
				m_type = type;
				m_name = name;
		}

		public string Name
		{
				get
				{
						return m_name;
				}
				set
				{
						m_name = value;
				}
		}

		public DataTypes	Type			{ get { return m_type; } }
		public string		StringID		{ get { return (m_type == DataTypes.StringType) ? (m_id_string) : (null); }
												// Stores the value even when the type does not
												// match.
												set { m_id_string = value; } }
		public List<string>	StringListID	{ get { return (m_type == DataTypes.StringListType) ? (m_id_string_list) : (null); }
												set { m_id_string_list = value; } }

		public void change_type_and_clear_data(DataTypes new_type)
		{
				m_type = new_type;
				// Both values are cleared whatever the new type is.
				clear_all_data();
		}

		private void clear_all_data()
		{
				StringID = String.Empty;
				StringListID = null;
		}
}
