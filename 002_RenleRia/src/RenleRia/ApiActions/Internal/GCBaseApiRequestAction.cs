/*
 * Base for signed JSON API requests. When sending, the subclass fills m_body and m_query in
 * prep_action. This class then adds the app id and a nonce, signs a set of keys drawn from the
 * body and the query values, and puts the signature in the key query parameter. It builds a GET
 * call, or a POST when a body exists, with JSON headers. When receiving, it checks the status, the
 * JSON shape and a server signature over the data keys. It then stores either the data table or an
 * error code and queues the matching success or failure notification.
 */
using System;
using System.Collections;
using System.Text;
using RenleRia.Utility;
using RenleRia.Net;
using RenleRia.Errors;

namespace RenleRia.ApiActions.Internal {
  public class GCBaseApiRequestAction : GCBaseAction {

    #region Convenience Constants
    // The following constants are for the response checking
    protected const string ERROR_KEY = "err";
    protected const string ERROR_CODE_KEY = "code";
    protected const string ERROR_MESSAGE_KEY = "message";
    protected const string DATA_KEY = "data";
    protected const string KEY_KEY = "key";
    
    // These are for the outgoing request
    protected const string BODY_KEY = "body";
    protected const string APPID_KEY = "appid";
    protected const string NONCE_KEY = "nonce";
    protected const string QUERY_KEY = "query";
    
    /// <summary>
    /// Markers that extract_key uses to find the key field in the raw response JSON, with and
    /// without the comma before it.
    /// </summary>
    protected const string KEY_STR_COMMA = ",\""+KEY_KEY+"\"";
    protected const string KEY_STR_NO_COMMA = "\""+KEY_KEY+"\"";
    
    protected const int KEY_STR_REMAINING_LENGTH = 16;

    protected const string QUERY_DELIMITER = "?";
    protected const string QUERY_PARAM_DELIMITER = "&";
    protected const string QUERY_PARAM_ASSIGN = "=";
    protected const string ACCEPTS_HEADER = "Accepts";
    protected const string CONTENT_HEADER = "Content-type";

    protected const string ACCEPTS_TYPE = "application/json";
    protected const string CONTENT_TYPE = "application/json";
    #endregion
    #region Member Variables
    protected object m_response = null;
    protected bool m_error = false;
    protected Hashtable m_body = new Hashtable();
    protected Hashtable m_query = new Hashtable();
    
    #endregion

    private string build_query_params() {
      StringBuilder params_string = new StringBuilder();

      foreach (DictionaryEntry entry in m_query) {
        // Every pair, the first included, is prefixed with "&", and pairs follow Hashtable order,
        // which is not defined.
        params_string.Append(QUERY_PARAM_DELIMITER + entry.Key + QUERY_PARAM_ASSIGN + entry.Value.ToString());
      }
      return params_string.ToString();
    }
    
    protected override GCHttpCall sub_run_action() {
			prep_action();
			m_query[APPID_KEY] = Manager.AppId.ToString();
      // The nonce is the MD5 of the device id joined with the current UTC epoch timestamp, so
      // calls made at different times get different nonces.
      m_query[NONCE_KEY] = Crypto.gc_md5(Manager.Instance.DeviceId + DateTimeUtils.get_epoch_utc_timestamp());

      HttpMethods type = HttpMethods.GET;
			string body = null;
      // final_body is a copy holding only the keys to be signed, so m_body itself is not changed
      // here.
      Hashtable final_body = new Hashtable(m_body);
      if(m_body.Count != 0) {
        // There is a body so add it as a param
        body = MiniJsonExtensions.to_json(final_body);
        // The compacted string is both hashed and sent, so the server receives exactly the text
        // whose MD5 is signed.
        body = body.Replace(", ",",");
        string body_key = Crypto.gc_md5(body);
        final_body[body_key] = body_key;
        type = HttpMethods.POST;
      }

      // Append the query parameters here 
      m_query.Remove(KEY_KEY);
      foreach (DictionaryEntry entry in m_query) {
        // Query values, not their names, join the signed set, and equal values collapse into one
        // entry.
        final_body[entry.Value] = entry.Value;
      }

			string salt = Crypto.generate_crypt_salt();
      string[] keys = HashtableUtils.get_keys_string_array(final_body);
      string hash = Crypto.gc_hash_crypt(salt, keys);
      // The signature is added only after the signed set is built, so it is not part of what it
      // signs.
      m_query[KEY_KEY] = hash;
      string url = m_server_url + QUERY_DELIMITER + build_query_params();
      byte[] body_bytes = body == null ? null : Encoding.UTF8.GetBytes(body);
      GCHttpCall call = new GCHttpCall(url, body_bytes, type, this.GetType().Name);
      call.set_header(ACCEPTS_HEADER, ACCEPTS_TYPE);
      call.set_header(CONTENT_HEADER, CONTENT_TYPE);
      return call;
		}
    
		protected virtual void prep_action() {
			DebugManager.log(LogLevel.LogError, "Action didn't override prep_action. Action="+this.GetType().Name);
		}

		protected override void sub_handle_callback(GCHttpCall response, int status_error) {
      DebugManager.log(LogLevel.LogDebug, "entered sub_handle_callback for GCBaseRequestAction");
      Hashtable hashtable = null;
      if(response == null) {
        sub_callback_failure(status_error, response);
        return;
      }
      // Any status of 404 or above counts as a server failure, and lower statuses go on to the
      // body checks.
      if(response.ResponseStatus >= 404) {
        DebugManager.log(LogLevel.LogWarning, "Server returned a status greater 404. Returned:"+response.ResponseStatus.ToString());
        sub_callback_failure(GCErrorCodes.UknownServerError, response);
        return;
      }
      if(response.ResponseData == null) {
        DebugManager.log(LogLevel.LogError, "Server returned No data");
        sub_callback_failure(GCErrorCodes.UknownServerError, response);
        return;
      }
      DebugManager.log(LogLevel.LogVerbose, "Json Received:"+Encoding.UTF8.GetString(response.ResponseData));
      Hashtable temp = JSONUtility.decode_json(Encoding.UTF8.GetString(response.ResponseData)) as Hashtable;
      if(temp == null) {
        DebugManager.log(LogLevel.LogError, "Json isn't valid. temp == null");
        sub_callback_failure(GCErrorCodes.MalformedJSON, response);
        return;
      }
      // A server error object fails the request whatever its code, while a blank code is reported
      // as malformed JSON instead.
      if(temp.ContainsKey(ERROR_KEY)) {
        string err_code = (string)((Hashtable)temp[ERROR_KEY])[ERROR_CODE_KEY];
        if(String.IsNullOrEmpty(err_code)) {
          DebugManager.log(LogLevel.LogError, "Error returned but code is not set or blank.");
          sub_callback_failure(GCErrorCodes.MalformedJSON, response);
          return;
        }
        DebugManager.log(LogLevel.LogError, "Error returned code:"+err_code);
        sub_callback_failure(GCErrorCodes.UknownServerError, response);
        return;
      }
      if(!temp.ContainsKey(DATA_KEY)) {
        DebugManager.log(LogLevel.LogError, "Data key is missing");
        sub_callback_failure(GCErrorCodes.MalformedJSON, response);
        return;
      }
      if(!temp.ContainsKey(KEY_KEY)) {
        DebugManager.log(LogLevel.LogError, "Key key is missing");
        sub_callback_failure(GCErrorCodes.MalformedJSON, response);
        return;
      }
      hashtable = temp[DATA_KEY] as Hashtable;
      if(hashtable == null) {
        DebugManager.log(LogLevel.LogError, "Data key not a hashtable.");
        sub_callback_failure(GCErrorCodes.MalformedJSON, response);
        return;
      }
      // Response check: the raw text with the key field removed is hashed with MD5, and that hash
      // joins the data keys. The received key then serves both as the salt and as the expected
      // result of gc_hash_crypt.
      string json_no_key = extract_key(Encoding.UTF8.GetString(response.ResponseData));
      DebugManager.log(LogLevel.LogDebug, "json_str:"+json_no_key);
      string key = Crypto.gc_md5(json_no_key);
      DebugManager.log(LogLevel.LogDebug, "md5:"+key);
      string recv_key = (string)temp[KEY_KEY];
      hashtable.Add(key, key);
      // A data field named key is left out of the checked set.
      hashtable.Remove(KEY_KEY);
      string[] key_array = new string[hashtable.Keys.Count];
      int i = 0;
      foreach(DictionaryEntry entry in hashtable) {
        DebugManager.log(LogLevel.LogVerbose, "Key:"+entry.Key.ToString());
        key_array[i++] = entry.Key.ToString();
      }

      string computed_key = Crypto.gc_hash_crypt(recv_key, key_array);
      // The temporary MD5 entry is removed so subscribers receive only the server's data fields.
      hashtable.Remove(key);
      if(computed_key != recv_key) {
        DebugManager.log(LogLevel.LogError, "Keys do not match. Recieved:"+recv_key+" Computed:"+computed_key);
        sub_callback_failure(GCErrorCodes.PossibleForgedResponse, response);
        return;
      }
      // On success the data table, not the whole response, becomes m_response.
      sub_callback_success(hashtable, response);
			
    }

    protected override void do_queue_notification() {
      if(m_error) {
        notify_failure_listeners(m_response);
      } else {
        notify_success_listeners(m_response);
      }
    }

    protected virtual void sub_callback_success(object data, GCHttpCall response) {
      m_error = false;
      m_response = data;
      queue_notification();
    }

    /// <summary>
    /// error is a GCErrorCodes value, or the 599 status passed down from rerun_action once retries
    /// run out.
    /// </summary>
    protected virtual void sub_callback_failure(object error, GCHttpCall response) {
      m_error = true;
      m_response = error;
      queue_notification();
    }

    protected string extract_key(string the_str) {
      string split;
      int index;
      int length;
      // The comma form is tried first, so a key field that follows another field is removed
      // together with its leading comma.
      index = the_str.IndexOf(KEY_STR_COMMA);
      length = KEY_STR_COMMA.Length;
      if(index == -1) {
        index = the_str.IndexOf(KEY_STR_NO_COMMA);
        length = KEY_STR_NO_COMMA.Length;
        if(index == -1) {
          return the_str;
        }
      }
      // Example: with the comma form, the 6 marker characters plus 16 more are removed. That
      // covers the whole field when the colon, two quotes and the value make up 16 characters,
      // that is, a 13-character value. Replace removes every copy of that span, and text with
      // neither marker is returned unchanged.
      length+=KEY_STR_REMAINING_LENGTH;
      split = the_str.Substring(index, length);
      return the_str.Replace(split, String.Empty);
    }

  }
}
