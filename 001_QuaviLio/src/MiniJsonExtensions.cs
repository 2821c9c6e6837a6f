using System.Collections;
using System.Collections.Generic;
using RenleRia;

/// <summary>
/// Short JSON calls for dictionaries and lists (e.g. <c>keys.to_json()</c>) and for reading a saved JSON text back;
/// the reading and writing is RenleRia.JSONUtility's.
/// </summary>
public static class MiniJsonExtensions
{
	/// <summary>
	/// The dictionary (Hashtable, Dictionary, SortedDictionary...) as a JSON object, its keys as text.
	/// </summary>
	public static string to_json(this IDictionary dictionary)
	{
		return JSONUtility.encode_json(dictionary);
	}

	/// <summary>
	/// The list or array as a JSON array.
	/// </summary>
	public static string to_json(this IList list)
	{
		return JSONUtility.encode_json(list);
	}

	/// <summary>
	/// A JSON object read into a Hashtable (nested objects Hashtable, arrays ArrayList); null when the text is
	/// empty, malformed or not an object.
	/// </summary>
	public static Hashtable hash_table_from_json(string json)
	{
		return JSONUtility.decode(json, false) as Hashtable;
	}

	/// <summary>
	/// A JSON array read into a List&lt;object&gt; (nested objects Dictionary&lt;string, object&gt;, arrays
	/// List&lt;object&gt;); null when the text is empty, malformed or not an array.
	/// </summary>
	public static List<object> list_from_json(string json)
	{
		return JSONUtility.decode(json, true) as List<object>;
	}
}
