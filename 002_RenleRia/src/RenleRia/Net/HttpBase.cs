namespace RenleRia.Net
{
	/// <summary>
	/// The texts that go on the wire for the HTTP methods and versions.
	/// </summary>
	public static class HttpBase
	{
		/// <summary>
		/// The method's name as it starts a request line, e.g. "GET".
		/// </summary>
		public static string get_method_str(HttpMethods method)
		{
			switch (method)
			{
				case HttpMethods.HEAD:
					return "HEAD";
				case HttpMethods.POST:
					return "POST";
				case HttpMethods.PUT:
					return "PUT";
				case HttpMethods.DELETE:
					return "DELETE";
				default:
					return "GET";
			}
		}

		/// <summary>
		/// The version as it ends a request line, e.g. "HTTP/1.1".
		/// </summary>
		public static string get_http_version(HttpVersions version)
		{
			return version == HttpVersions.HttpV10 ? "HTTP/1.0" : "HTTP/1.1";
		}
	}
}
