using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections;
using UnityEngine;

namespace RenleRia.Net
{	
	/// <summary>
	/// Holds one HTTP request for the native plugin. The plugin reports back through complete or
	/// complete_with_error, matched by CallId.
	/// </summary>
	public class GCHttpCall
	{
		private const string JAVA_UNITY_HTTPCALL_CLASS = "com.dalratec.renleria.GCUnityHttpCall";
		
		private const int TIMEOUT_DEFAULT_IPHONE_ANDROID = 10; //10s
		
		//Set to something different for the emulator
		private const int TIMEOUT_DEFAULT_EDITOR = 10000; //10s
		
		
		private const string HOST_HEADER 			= "host";
		private const string HTTPS_URL 				= "https";
		private const string CONTENT_LENGTH_HEADER 	= "content-length";
		private const string TIME_OUT_CONNECTION = "-1001"; //time out error code
        private const string UNKNOWN_SERVER_ERROR = "300";
		private const string PLUGIN_DOMAIN = " C# Plugin Domain";
		private const string CODE_KEY = "code";
		private const string DOMAIN_KEY = "domain";
		
		private const string JAVA_FUNC_START_HTTP_CALL = "_renleria_start_http_call";
		private static AndroidJavaClass s_plugin_class;
		
		[DllImport ("renleria")]
		private static extern string _renleria_get_http_call_data (int call_id);
		
		[DllImport ("renleria")]
		private static extern void _renleria_remove_http_call (int call_id);
		
		[DllImport ("renleria")]
		private static extern string _renleria_get_http_call_error (int call_id);
		
		[DllImport ("renleria")]
		private static extern string _renleria_get_http_call_headers (int call_id);
		
		[DllImport ("renleria")]
		private static extern int _renleria_get_http_call_status (int call_id);

		/// <summary>
		/// Seconds. The Timeout setter ignores negative values and accepts zero.
		/// </summary>
		private int m_timeout = TIMEOUT_DEFAULT_IPHONE_ANDROID; //in seconds
		
		private System.Uri m_uri; //the path to the server
		
		private HttpVersions m_version = HttpVersions.HttpV11; //HTTP/ 1.1
		
		// data_to_pass is important for the android and iphone server to work;
		private byte[] m_data; //holds the info we are sending out to the server
		
		private HttpMethods m_method; // methods like GET, POST, Put, DELETE, Connect, Head, Options, Trace
		
		private string m_thread_name = string.Empty;
		
		//how to verify the returned info is for this message
		private int m_call_id = -1;
		
		// holds the request headers in a key-value pair dictionary format
		private Hashtable m_headers = new Hashtable();
		
		//holds the type of error you're returned, sent
		private Exception m_error;
		
		//where we store the data in the server from the request
		private byte[] m_response_data;
		
		
		private Hashtable m_response_headers;
		
		//it can return if the request worked
		private int m_response_status = -1;

		protected volatile bool m_thread_call_error = true;

		protected Action<GCHttpCall> m_success_listeners;
		protected Action<GCHttpCall> m_failure_listeners;
		
		public GCHttpCall (string uri,
		                   HttpMethods method = HttpMethods.GET,
		                   string thread_name=null)
			: this(uri,null,method,thread_name)
		{
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="GCHttpCall"/> class, and queues the request
		/// to the server.
		/// </summary>
		/// <param name='uri'>
		/// required url - location in the cloud given. 
		/// can be https:// or http://.
		/// If the uri is not valid, Error is set and the call is not queued
		/// </param>
		/// <param name='data'>
		/// data that is going to be sent to the server
		/// for POST and PUT methods, null for GET, HEAD, and DELETE
		/// Use UTF8 format
		/// </param>
		/// <param name='method'>
		/// type of request: POST, GET, HEAD, PUT, DELETE
		/// </param>
		/// <param name='thread_name'>
		/// name of the thread to call back to
		/// </param>
		/// 
		public GCHttpCall (string uri,
		                   byte[] data,
		                   HttpMethods method = HttpMethods.GET,
		                   string thread_name=null)
		{
			// On a bad URI the call is never queued. Error is set and data, method and thread name
			// keep their defaults.
			try {
				m_uri = new Uri(uri);
			} catch (Exception) {
				m_error = new GCHttpException(RenleRia.Errors.GCErrorCodes.ServerInvalidParams.ToString(),PLUGIN_DOMAIN);
				return;
			}
			
			m_data = data;
			m_method = method;
			m_thread_name = thread_name;
			
			Manager.Instance.enqueue_http_call(this);
		}
		
		static GCHttpCall()
		{
			s_plugin_class = new AndroidJavaClass(JAVA_UNITY_HTTPCALL_CLASS);
		}
		
		public bool ThreadCallError
		{
			get { return m_thread_call_error;}
			set { m_thread_call_error = value;}
		}

		public int Timeout
		{
			get{ return m_timeout; }
			set{
				// Negative values are ignored and the previous timeout stays.
				if( value < 0 ){ return; }
				m_timeout = value;
			}
		}
		
		
		public int CallId
		{
			get { return m_call_id; }
			set { m_call_id = value; }
		}
		
		//GET, HEAD, POST, PUT, DELETE
		public HttpMethods Method
		{
			get { return m_method; }
			set { m_method = value; } 
		}
		
		public HttpVersions ProtocolVerion
		{
			get { return m_version; }
			set { m_version = value; }
		}
		
		public string Uri
		{
			// Throws if the constructor rejected the URI, because m_uri is then null.
			get{ return m_uri.ToString(); }
			set{ 
				try {
					m_uri = new Uri(value);
				} catch (Exception e) {
					DebugManager.log(LogLevel.LogError, "GCHttpCall exception setting Uri. Exception:" + e.ToString());
				}
				
			
			}
		}
		
		public byte[] Data
		{
			get{ return m_data; }
			set{ m_data = value; }
		}
		
		//has the information for the error that happened
		public Exception Error
		{
			get { return m_error; }
		}

		public byte[] ResponseData
		{
			get { return m_response_data; }
		}
		
		public int ResponseStatus
		{
			get{ return m_response_status; }
		}
		
		public string ResponseHeader(string header)
		{
			if (m_response_headers == null){
				return null;
			}
			// The name is lowercased before lookup, so matches depend on the decoded header keys
			// being lowercase.
			header = header.ToLower();
			if (!m_response_headers.ContainsKey(header)){
				return null;
			}
			return m_response_headers[header] as string;
		}
		
		public void add_success_listener(Action<GCHttpCall> callback)
		{
			m_success_listeners += callback;
		}
		
		public void remove_success_listener(Action<GCHttpCall> callback)
		{
			m_success_listeners -= callback;
		}
		
		public void notify_success_listeners(GCHttpCall obj)
		{
			if (m_success_listeners != null){
				m_success_listeners(obj);
			}
		}
		
		public void add_failure_listener(Action<GCHttpCall> callback)
		{
			m_failure_listeners += callback;
		}
		
		public void remove_failure_listener(Action<GCHttpCall> callback)
		{
			m_failure_listeners -= callback;
		}
		
		public void notify_failure_listeners(GCHttpCall obj)
		{
			if (m_failure_listeners != null){
				m_failure_listeners(obj);
			}
		}
		
		public void connect ()
		{
			DebugManager.log(LogLevel.LogVerbose,"entered connect");
			
			try {
				
				string json_headers = JSONUtility.encode_json(m_headers);
				string data = string.Empty;
				// The body is passed to Java as a UTF-8 string, so data is expected to be UTF-8
				// text.
				if (m_data != null){
					data = Encoding.UTF8.GetString(m_data);
				}

				if (s_plugin_class == null){
					m_error = new GCHttpException("Android plugin was not found and is null");
					return;
				}
				
				s_plugin_class.CallStatic(JAVA_FUNC_START_HTTP_CALL,
				                          get_method_str(m_method),
				                          m_uri.ToString(),
				                          data,
				                          m_timeout,
				                          m_call_id,
				                          json_headers,
				                          m_thread_name
				                          );
			} catch (Exception exception) {
				m_error = exception;
				
				notify_failure_listeners(this);
			}
		}
		
		protected Hashtable get_native_error()
		{
			string error = null;
			
			// The native error is read before the call is removed, and listeners run last so they
			// see the final Error and status.
			error = _renleria_get_http_call_error(m_call_id);
			if (error != null){
				return JSONUtility.decode_json(error) as Hashtable;
			}
			return null;
		}
		
		protected void remove_native_call()
		{
			_renleria_remove_http_call(m_call_id);
		}
		
		public void complete_with_error ()
		{
			Hashtable error = get_native_error();
			
			if (error == null) {
                DebugManager.log(LogLevel.LogError,"GCHttpRequest error hashtable was null");
                m_error = new GCHttpException(UNKNOWN_SERVER_ERROR,PLUGIN_DOMAIN);
			}else if ( ! error.ContainsKey(CODE_KEY)){
				m_error = new GCHttpException(UNKNOWN_SERVER_ERROR,PLUGIN_DOMAIN);
			}else if ( ! error.ContainsKey(DOMAIN_KEY)){
				m_error = new GCHttpException((string)error[CODE_KEY],PLUGIN_DOMAIN);
			}else if ((string)error[CODE_KEY] == TIME_OUT_CONNECTION){
				m_response_status = 408;
			} else {
				m_error = new GCHttpException((string)error[CODE_KEY],(string)error[DOMAIN_KEY]);
			}
			
			remove_native_call();
			
			notify_failure_listeners(this);
		}
		
		public void complete(){
			DebugManager.log(LogLevel.LogDebug,"Entered http_call:complete");    
			
			string data = null;
			string response_headers_json = null;
			
			// The body arrives as a string and is re-encoded as UTF-8, so ResponseData.Length
			// counts UTF-8 bytes of that string.
			data = _renleria_get_http_call_data(m_call_id);
			if(data != null){	
				m_response_data = Encoding.UTF8.GetBytes(data);
			}
			
			m_response_status = _renleria_get_http_call_status(m_call_id);
			
			response_headers_json = _renleria_get_http_call_headers(m_call_id);
			if (response_headers_json != null){
				DebugManager.log(LogLevel.LogDebug,"Response Headers:" + response_headers_json);
				m_response_headers = JSONUtility.decode_json(response_headers_json) as Hashtable;
			}
			
			// Native state for this call id is released before listeners run, so they must use the
			// copied fields.
			remove_native_call();
			
			notify_success_listeners(this);
		}
		
		
		protected string get_method_str (HttpMethods method)
		{
			return HttpBase.get_method_str(method);
		}
		
		protected string get_http_version(HttpVersions version){
			return HttpBase.get_http_version(version);
		}
		
		public void set_header(string hkey,string hvalue)
		{
			if (hkey == null || hvalue == null){
				return;
			}
			// Keys are stored lowercased and trimmed. A later set with the same normalized key
			// replaces the value, and null keys or values are ignored.
			m_headers[hkey.ToLower().Trim()] = hvalue.Trim();
		}

		public string get_header(string hkey)
		{
			// The key is looked up as given, so pass it lowercased and trimmed to match what
			// set_header stored.
			if ( ! m_headers.ContainsKey(hkey)){
				return null;
			}
			return m_headers[hkey] as string;
		}
	}
}
