namespace RenleRia.Net
{
	/// <summary>
	/// The HTTP protocol versions a GCHttpCall can name.
	/// </summary>
	public enum HttpVersions
	{
		/// <summary>HTTP/1.0.</summary>
		HttpV10,
		/// <summary>HTTP/1.1, the version calls use unless told otherwise.</summary>
		HttpV11
	}
}
