namespace RenleRia.Net
{
	/// <summary>
	/// The HTTP methods a GCHttpCall can send.
	/// </summary>
	public enum HttpMethods
	{
		/// <summary>Fetches a resource; the call carries no body.</summary>
		GET,
		/// <summary>Like GET, but only the headers are answered.</summary>
		HEAD,
		/// <summary>Sends the call's data as the body.</summary>
		POST,
		/// <summary>Stores the call's data at the URI.</summary>
		PUT,
		/// <summary>Removes the resource at the URI.</summary>
		DELETE
	}
}
