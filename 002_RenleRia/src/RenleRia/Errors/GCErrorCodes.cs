namespace RenleRia.Errors
{
	/// <summary>
	/// Why a request to the maker's server failed, as the actions hand it to their failure listeners.
	/// NoErr is the only code that means success.
	/// </summary>
	public enum GCErrorCodes
	{
		/// <summary>No error: the request succeeded.</summary>
		NoErr = 0,
		/// <summary>The server answered with an error, or with a status of 404 or above, or with no data.</summary>
		UknownServerError,
		/// <summary>The server could not be reached in time.</summary>
		ServerTimeoutUnreachable,
		/// <summary>The request was refused before it was sent, e.g. because its URI is not valid.</summary>
		ServerInvalidParams,
		/// <summary>The answer is not JSON of the expected shape, or a key is missing from it.</summary>
		MalformedJSON,
		/// <summary>The answer's key does not match the one computed from its data.</summary>
		PossibleForgedResponse,
		/// <summary>A parameter the request needs was null or empty.</summary>
		NullOrEmptyParameter,
		/// <summary>The answer's data was not a hashtable.</summary>
		ObjectNotHashtable,
		/// <summary>A failure listener was handed something other than a GCErrorCodes value.</summary>
		ObjectNotErrorCode
	}
}
