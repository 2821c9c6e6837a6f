/*
 * Builds a flat record of a received Facebook request from a parsed Hashtable, copying each known
 * key only when its value is a string; the sender and application ids come from nested tables.
 */
using System.Collections;

public class FacebookReceivedRequest 
{
	/// <summary>
	/// Every field starts empty, so a key that is missing or not a string leaves an empty string
	/// rather than null.
	/// </summary>
	public string request_id			= string.Empty;
	public string message				= string.Empty;
	public string creation_time			= string.Empty;
	public string facebook_request_type	= string.Empty;
	public string message_data			= string.Empty;
	public string sender_id				= string.Empty;
	public string sender_name			= string.Empty;
	public string from_app_id			= string.Empty;

	public FacebookReceivedRequest(object request_data)
	{
		// Any input that is not a Hashtable, including null, yields a request with every field
		// empty.
		if(!(request_data is Hashtable))
			return;
		
		Hashtable data_dict = request_data as Hashtable;
		if(data_dict.ContainsKey("id") && data_dict["id"] is string)
			request_id = data_dict["id"] as string;

		if(data_dict.ContainsKey("message") && data_dict["message"] is string)
			message = data_dict["message"] as string;

		if(data_dict.ContainsKey("created_time") && data_dict["created_time"] is string)
			creation_time = data_dict["created_time"] as string;

		if(data_dict.ContainsKey("type") && data_dict["type"] is string)
			facebook_request_type = data_dict["type"] as string;
		
		if(data_dict.ContainsKey("data") && data_dict["data"] is string)
			message_data = data_dict["data"] as string;
		
		// The sender's id and name are read from the nested "from" table; if that value is missing
		// or not a table, both stay empty.
		if(data_dict.ContainsKey("from") && data_dict["from"] is Hashtable)
		{
			Hashtable from_dict = data_dict["from"] as Hashtable;
			if(from_dict.ContainsKey("id") && from_dict["id"] is string)
				sender_id = from_dict["id"] as string;

			if(from_dict.ContainsKey("name") && from_dict["name"] is string)
				sender_name = from_dict["name"] as string;
		}

		if(data_dict.ContainsKey("application") && data_dict["application"] is Hashtable)
		{
			Hashtable application_dict = data_dict["application"] as Hashtable;
			if(application_dict.ContainsKey("id") && application_dict["id"] is string)
				from_app_id = application_dict["id"] as string;
		}
	}
}
