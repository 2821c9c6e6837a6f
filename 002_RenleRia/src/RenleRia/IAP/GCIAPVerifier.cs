/*
 * Sends an in-app purchase receipt to the server's store endpoint and checks the reply.
 * prep_action appends /store to the request URL and puts the receipt, device id, timestamp, game
 * version, product id and an encrypted challenge code under the "verify" key. generate_code keeps
 * the plain challenge in m_code, so sub_callback_success can decrypt the code echoed back and
 * compare them. Replies that are malformed or carry a different code go to failure with a string
 * error code. GCErrorCodes values and other failures are mapped onto the same string codes before
 * they reach the base class.
 */
using System;
using System.Collections;
using RenleRia.File;
using RenleRia.Utility;
using RenleRia.Net;
using RenleRia.ApiActions.Internal;
using RenleRia.Errors;
using UnityEngine;

namespace RenleRia.IAP
{
	public class GCIAPVerifier : RenleRia.ApiActions.Internal.GCBaseApiRequestAction
	{
		#region Constants

		/// <summary>
		/// Hides the base class constant of the same name; it is passed to
		/// notify_missing_argument_listeners when no receipt is set.
		/// </summary>
		public new const int MISSING_RECEIPT		= 1;

		protected const string RECEIPT_KEY			= "receipt";
		protected const string UUID_KEY				= "uuid";
		protected const string TIMESTAMP_KEY		= "timestamp";
		protected const string BUILD_KEY			= "build";
		protected const string PRODUCT_KEY			= "product_id";
		protected const string CODE_KEY				= "code";
		protected const string VERIFY_KEY			= "verify";
		protected const string STATUS_KEY			= "status";

		protected const string STORE_PATH			= "/store";
		protected const string USE_COUNT_KEY		= "uses";

		/// <summary>
		/// Seconds between retries; the constructor assigns it to the base retry wait together with
		/// MAX_RETRIES.
		/// </summary>
		protected const double RETRY_WAIT_IAP		= 5.0f;
		protected const int MAX_RETRIES				= 4;

		/**
		 * Can be sent when status is pending
		 **/
		protected const string ERROR_SERVER_UNREACHABLE = "42005";
		/// <summary>
		/// String error codes handed to base.sub_callback_failure; sub_callback_failure maps
		/// GCErrorCodes values onto these.
		/// </summary>
		protected const string ERROR_MALFORMED_JSON = "42006";
		protected const string ERROR_POSSIBLE_FORGED = "42007";
		protected const string ERROR_SERVER = "42008";

		#endregion

		#region Private members

		protected string m_receipt = string.Empty;
		/// <summary>
		/// Filled from the reply's "uses" field; TryParse leaves it 0 when the value is absent, not
		/// a string or not a number.
		/// </summary>
		protected int m_use_count = 0;
		/// <summary>
		/// Plain text of the latest challenge; compared with the decrypted code in the reply.
		/// </summary>
		protected string m_code = string.Empty;
		protected string m_item_id = string.Empty;

		#endregion

		#region Constructor

		public GCIAPVerifier()
			: base()
		{
			this.m_max_retries = MAX_RETRIES;
			this.m_retry_wait_time = RETRY_WAIT_IAP;
		}

		#endregion

		#region RenleRia properties

		public string ProductId
		{
			get{return this.m_item_id;}
			set{this.m_item_id = value;}
		}

		public string Receipt
		{
			get{return this.m_receipt;}
			set{this.m_receipt = value;}
		}

		public int UseCount
		{
			get{return this.m_use_count;}
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Builds "&lt;device unique id&gt;:&lt;epoch time&gt;", so device D at time T gives "D:T".
		/// It stores that plain text in m_code and returns it encrypted with Manager.Instance.EKey.
		/// Each call overwrites the previous m_code.
		/// </summary>
		protected string generate_code ()
		{
			System.Text.StringBuilder code = new System.Text.StringBuilder();
			code.Append(SystemInfo.deviceUniqueIdentifier);
			code.Append(":" + DateTimeUtils.get_epoch_utc_timestamp());
			m_code = code.ToString();
			return Crypto.gc_rc4_encrypt(Manager.Instance.EKey, code.ToString());
		}

		protected override void prep_action ()
		{
			if(string.IsNullOrEmpty(this.m_receipt))
			{
				this.notify_missing_argument_listeners(MISSING_RECEIPT);
			}
			
			// Appends to whatever base URL the base class put in m_server_url.
			this.m_server_url += STORE_PATH;

			Hashtable verify_body = new Hashtable();

			verify_body[RECEIPT_KEY] = m_receipt;
			verify_body[UUID_KEY] = Manager.Instance.DeviceId;
			verify_body[TIMESTAMP_KEY] = DateTimeUtils.get_epoch_utc_timestamp();
			verify_body[BUILD_KEY] = SystemInfoUtils.GameVersion;
			verify_body[PRODUCT_KEY] = this.m_item_id;
			verify_body[CODE_KEY] = this.generate_code();

			// The body sent is {"verify": {...}}; sub_callback_success looks for the reply under
			// the same key.
			this.m_body.Add(VERIFY_KEY, verify_body);
		}

		protected override void sub_callback_success (object data, GCHttpCall response)
		{
			// The reply must be a Hashtable holding a "verify" Hashtable that has both "code" and
			// "status". If any level is missing, the call fails with ERROR_MALFORMED_JSON.
			Hashtable verify_response = data as Hashtable;
			if(verify_response == null)
			{
				DebugManager.log(LogLevel.LogError, "Data was not a hashtable. expecting hashtable.");
				// Goes through this class's override, which passes a numeric string like this one
				// on to the base unchanged.
				this.sub_callback_failure(ERROR_MALFORMED_JSON, response);
				return;
			}

			if(!verify_response.ContainsKey(VERIFY_KEY))
			{
				DebugManager.log(LogLevel.LogError, "verify key is missing.");
				this.sub_callback_failure(ERROR_MALFORMED_JSON, response);
				return;
			}

			verify_response = verify_response[VERIFY_KEY] as Hashtable;
			if(verify_response == null)
			{
				DebugManager.log(LogLevel.LogError, "Verify was not a hashtable. expecting hashtable.");
				this.sub_callback_failure(ERROR_MALFORMED_JSON, response);
				return;
			}

			DebugManager.log(LogLevel.LogDebug, "IAP verify call finished");
			DebugManager.log(LogLevel.LogDebug,  HashtableUtils.print_hashtable(verify_response));

			if(!verify_response.ContainsKey(CODE_KEY))
			{
				DebugManager.log(LogLevel.LogError, "Code is missing.");
				base.sub_callback_failure(ERROR_MALFORMED_JSON, response);
				return;
			}

			if(!verify_response.ContainsKey(STATUS_KEY))
			{
				DebugManager.log(LogLevel.LogError, "status is missing.");
				base.sub_callback_failure(ERROR_MALFORMED_JSON, response);
				return;
			}
			
			// Decrypts the echoed code with the same EKey. Only a match with m_code ties the reply
			// to this request; otherwise it fails as ERROR_POSSIBLE_FORGED.
			string code_value = Crypto.gc_rc4_decrypt(Manager.Instance.EKey, (string)verify_response[CODE_KEY]);

			if(this.m_code != code_value)
			{
				base.sub_callback_failure(ERROR_POSSIBLE_FORGED, response);
				return;
			}

			if(verify_response.ContainsKey(USE_COUNT_KEY))
			{
				int.TryParse(verify_response[USE_COUNT_KEY] as string, out m_use_count);
			}
			
			// Only the status value is handed to the base success handler, not the whole verify
			// table.
			base.sub_callback_success(verify_response[STATUS_KEY], response);
		}

		protected override void sub_callback_failure (object error, GCHttpCall response)
		{
			// Transport enum errors are translated into this class's string codes. An enum value
			// not listed here falls through to the string check below and becomes
			// ERROR_MALFORMED_JSON.
			if(error is GCErrorCodes)
			{
				DebugManager.log(LogLevel.LogDebug, "Checking GCErrorCodes");

				switch((GCErrorCodes)error)
				{
				case GCErrorCodes.MalformedJSON:
					base.sub_callback_failure(ERROR_MALFORMED_JSON, response);
					return;
				case GCErrorCodes.ServerTimeoutUnreachable:
					base.sub_callback_failure(ERROR_SERVER_UNREACHABLE, response);
					return;
				case GCErrorCodes.PossibleForgedResponse:
					base.sub_callback_failure(ERROR_POSSIBLE_FORGED, response);
					return;
				case GCErrorCodes.UknownServerError:
					base.sub_callback_failure(ERROR_SERVER, response);
					return;
				}
			}

			if(!(error is string))
			{
				DebugManager.log(LogLevel.LogError, "error was not a string.");
				base.sub_callback_failure(ERROR_MALFORMED_JSON, response);
				return;
			}

			DebugManager.log(LogLevel.LogDebug, "IAP verify call failed");
			DebugManager.log(LogLevel.LogDebug, "Error:"+error.ToString());

			// Convert.ToInt32 only checks the value. "42005" is passed on unchanged, while "abc"
			// throws and is reported as ERROR_MALFORMED_JSON.
			try
			{
				Convert.ToInt32(error);
				base.sub_callback_failure(error, response);
			}
			catch(Exception)
			{
				DebugManager.log(LogLevel.LogError, "string was not an integer");
				base.sub_callback_failure(ERROR_MALFORMED_JSON, response);
			}
		}

		#endregion
	}
}
