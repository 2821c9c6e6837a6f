/*
 * Keeps a Hashtable of settings in memory and persists it as a JSON file, optionally passed
 * through Crypto's string ARC4 with a key. load_file and create_file first drop any current
 * settings, record the path, encryption flag and key, then read or write the file; save_file_as
 * switches to a new target. set_setting and clear_setting mark the object dirty, and save_file
 * writes only when it is dirty. Reading and writing both go through UTF-8 text, with decryption
 * after reading and encryption before writing.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;

namespace RenleRia.File
{
	public class GCJsonFile 
	{
		/// <summary>
		/// Set by set_setting, clear_setting and save_file_as; cleared only after a successful
		/// write or when settings are discarded.
		/// </summary>
		protected bool m_dirty = false;
		protected bool m_encrypted = false;
		protected string m_file_path = string.Empty;
		protected string m_key = string.Empty;
		protected Hashtable m_settings = new Hashtable();
		
		public GCJsonFile(){}

		/// <summary>
		/// A constructor cannot return the result of load_file; a failed load here leaves the
		/// settings table empty.
		/// </summary>
		public GCJsonFile(string file_path, bool encrypted = false, string key = null)
		{
			m_settings = new Hashtable();
			m_dirty = false;
			load_file(file_path, encrypted, key);
		}

		protected bool read_settings()
		{
			try {
				//reading file
				FileStream loadFile = System.IO.File.OpenRead(m_file_path);
				byte[] file_byte_data = new byte[loadFile.Length];
				// The whole file is read in one call; a short read makes the method return false
				// without touching m_settings.
				int read = loadFile.Read(file_byte_data, 0, (int)loadFile.Length);
				DebugManager.log(LogLevel.LogDebug, "Read Bytes:" + Encoding.UTF8.GetString(file_byte_data), null);
				loadFile.Close();

				if (read != file_byte_data.Length)
				{
					return false;
				}

				///Is there a catch side effect of interpreting wrongly encrypted data with utf-8...?!
				string decoded_data_str = Encoding.UTF8.GetString(file_byte_data);

				if (m_encrypted) {
					// Decryption works on the UTF-8 text of the file, matching write_settings,
					// which encrypts before UTF-8 encoding.
					decoded_data_str = Crypto.gc_rc4_decrypt(m_key, decoded_data_str);
				}
				
				DebugManager.log(LogLevel.LogDebug, "Read JSON:" + decoded_data_str, null);
				
				// A null decode result resets to an empty table and returns false; a non-Hashtable
				// result throws on the cast and is handled by the catch below.
				m_settings = (Hashtable)JSONUtility.decode_json(decoded_data_str);
				if(null == m_settings) {
					DebugManager.log(LogLevel.LogError, "Failed to decode json data into objects.", null);
					m_settings = new Hashtable();
					return false;
				}
			}
			catch(Exception e)
			{
				DebugManager.log(LogLevel.LogError, "Exception returned:" + e.ToString(), null);
				return false;
			}

			return true;
		}

		protected bool write_settings()
		{
			//encrypt and save all m_settings to file....
			string json_str = JSONUtility.encode_json(m_settings);

			DebugManager.log(LogLevel.LogVerbose, "JSON:" + json_str, null);

			// A null or empty encoding counts as failure, and nothing is written.
			if(string.IsNullOrEmpty(json_str)) {
				DebugManager.log(LogLevel.LogError, "failed to encode data to json.", null);
				return false;
			}
			
			if (m_encrypted) {
				json_str = Crypto.gc_rc4_encrypt(m_key, json_str);
			}
		
			try {
				// FileMode.Create truncates an existing file, so the old contents are replaced,
				// not appended to.
				FileStream savefile = System.IO.File.Open(m_file_path, System.IO.FileMode.Create);
				
				if(null == savefile) {
					return false;
				}
				
				byte[] encoded_bytes = Encoding.UTF8.GetBytes(json_str);
				DebugManager.log(LogLevel.LogVerbose, "bytes:" + Encoding.UTF8.GetString(encoded_bytes), null);
				
				savefile.Write(encoded_bytes, 0, encoded_bytes.Length);
				savefile.Close();
				// The dirty flag is cleared only here, after the bytes are written and the stream
				// is closed.
				m_dirty = false;
			}
			catch(Exception e)
			{
				DebugManager.log(LogLevel.LogError, "Exception returned:" + e.ToString(), null);
				return false;
			}

			return true;
		}

		public Hashtable Settings
		{
			get
			{
				return m_settings;
			}

			// A null assignment becomes an empty table; assigning does not touch m_dirty, so
			// save_file alone will not write a replaced table unless something else marked it
			// dirty.
			set
			{
				
				if (null == value) {
					m_settings = new Hashtable();
				}
				else {
					m_settings = value;
				}
			}
		}
		
		//basically if we are here.. it assumes the file doesn't exist
		//creates the file on disk and saves m_settings
		public bool create_file(string file_path)
		{
			return create_file(file_path, false, null);
		}
		
		public bool create_file(string file_path, bool encrypted, string key)
		{
			// Refuses to overwrite: an existing path returns false before any state changes.
			if(System.IO.File.Exists(file_path))
			{
				DebugManager.log(LogLevel.LogError, "File exists already during creation. Path:" + file_path, null);
				return false;
			}
			
			//reset to a new blank setting file
			if (0 != m_settings.Count) {
				// Current settings are discarded even when unsaved; a dirty table only produces a
				// warning.
				if (m_dirty) {
					DebugManager.log(LogLevel.LogWarning, "Unsaved settings for " + file_path + " were destroyed", null);
				}
				
				m_settings = new Hashtable();
				m_dirty = false;
			}
			
			m_file_path = file_path;
			m_encrypted = encrypted;
			m_key = key;
			
			//create the settings file, and put in the hashtable
			//serialized to json.	
			try {
				// An error while creating the file returns false; otherwise write_settings fills
				// the new file with the now-empty table.
				FileStream createFile = System.IO.File.Create(m_file_path);
				createFile.Close();
			}
			catch(Exception e)
			{
				DebugManager.log(LogLevel.LogError, "Failed to create GCJsonFile, Exception thrown:" + e.ToString(), null);
				return false;
			}
			
			return write_settings();
		}
		
		public bool load_file(string file_path)
		{
			return load_file(file_path, false, null);
		}
		
		public bool load_file(string file_path, bool encrypted, string key)
		{
			// A missing path returns false and keeps the previous file path and settings.
			if(!System.IO.File.Exists(file_path))
			{
				DebugManager.log(LogLevel.LogError, "File does not exist during load_file. Path:" + file_path, null);
				return false;
			}

			if (System.IO.Directory.Exists(file_path)) {
				DebugManager.log(LogLevel.LogError, "Specified settings file '" + file_path + "' is a directory and not a file.", null);
				return false;
			}

			//reset to a new blank setting file
			if (0 != m_settings.Count) {
				if (m_dirty) {
					DebugManager.log(LogLevel.LogWarning, "Unsaved settings for " + file_path + " were destroyed", null);
				}
				
				m_settings = new Hashtable();
				m_dirty = false;
			}
			
			//set the value for the current working file.
			m_file_path = file_path;
			m_encrypted = encrypted;
			m_key = key;
			
			// load_file returns whatever read_settings returns.
			return read_settings();
			//load, decrypt, and deserialize file into m_settings
		}
		
		public bool save_file_as(string file_path, bool overwrite = false)
		{
			return save_file_as(file_path, false, null, overwrite);
		}
		
		public bool save_file_as(string file_path, bool encrypted, string key, bool overwrite = false)
		{
			// With overwrite false an existing file blocks the save; with overwrite true,
			// write_settings replaces it.
			if(System.IO.File.Exists(file_path) && !overwrite) {
				DebugManager.log(LogLevel.LogError, "File exists already during save_file_as with overwrite false. Path:" + file_path, null);
				return false;
			}

			if (System.IO.Directory.Exists(file_path)) {
				DebugManager.log(LogLevel.LogError, "Specified settings file '" + file_path + "' is a directory and not a file.", null);
				return false;
			}
			
			m_file_path = file_path;
			m_encrypted = encrypted;
			m_key = key;
			m_dirty = true;		//file is new, so any changed operations after this should be saved.
			
			// A null key always turns encryption off, so encrypted true with no key writes plain
			// JSON.
			if (null == m_key) {
				m_encrypted = false;
			}
			// m_dirty was just set, so save_file always writes here.
			return save_file();
		}
		
		public bool save_file()
		{
			// A clean object reports success without touching the disk.
			if(!m_dirty) {
				return true;
			}
	
			return write_settings();
		}
		
		public void set_setting(string key, object the_value)
		{
			if (null == m_settings) {
				m_settings = new Hashtable();
			}
			
			// Marks the object dirty even when the new value equals the old one.
			m_dirty = true;
			if (m_settings.ContainsKey(key)) {
				m_settings[key] = the_value;
			} else {
				m_settings.Add(key, the_value);
			}
		}

		public object get_setting(string key, object default_value)
		{
			if (null == m_settings) {
				return default_value;
			}

			if (m_settings.ContainsKey(key)) {
				return m_settings[key];
			} else {
				return default_value;
			}
		}
		
		public void clear_setting(string key)
		{
			if (null == m_settings) {
				return;
			}

			if (m_settings.ContainsKey(key)) {
				// Removing an absent key changes nothing and leaves the dirty flag alone.
				m_dirty = true;
				m_settings.Remove(key);
			}
		}

		public System.Collections.ICollection get_keys()
		{
			if (null == m_settings) {
				return null;
			}
			
			// Returns the Hashtable's own key collection, not a copy, so it reflects later changes
			// to the table.
			return m_settings.Keys;
		}
	}
}
