using System;

namespace RenleRia.Net
{
	/// <summary>
	/// HTTP error carrying a code and a domain. Code and Domain stay empty when only a message is
	/// given.
	/// </summary>
	public class GCHttpException : Exception
	{
		private string m_code = string.Empty;
		private string m_domain = string.Empty;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="GCHttpException"/> class.
		/// </summary>
		/// <param name='message'>
		/// Message.
		/// </param>
		public GCHttpException (string message) : base(message)
		{
		}
		
		public GCHttpException(string code, string domain, string message=null) : base(message)
		{
			m_domain = domain;
			m_code = code;
		}
		
		public string Code
		{
			get{ return m_code; }
		}
		
		public string Domain
		{
			get{ return m_domain; }
		}

		/// <summary>
		/// Returns the code and domain of the exception.
		/// </summary>
		/// <returns>
		/// The formatted string.
		/// </returns>
		public override string ToString ()
		{
			// The message is not part of this text, only the code and domain.
			return string.Format ("[GCHttpException: Code={0}, Domain={1}]", this.Code, this.Domain);
		}
	}
}
