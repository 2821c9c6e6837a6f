using UnityEngine;
using System;
using System.IO;
using System.Text;

namespace RenleRia.Utility
{
	using File = System.IO.File; // RenleRia.File is the namespace of GCJsonFile, so File here means System.IO.File
	public class FileUtils
	{
		protected const string TEMP_SUFFIX = "_temp";
		protected const string MOVE_SUFFIX = "_old";
		
		public FileUtils ()
		{
		}
		
		/// <summary>
		/// Replaces a file via a temp copy. For save.dat it writes save_temp.dat, renames the
		/// original to save_old.dat, renames the temp into place, then deletes save_old.dat.
		/// </summary>
		public static bool safe_save(string path_to_file,byte[] data)
		{
			bool had_to_move = false;
			bool move_temp_file_failed = false;
			
			string temp_file = string.Empty;
			string moved_file = string.Empty;
			
			try
			{
				if(File.Exists(path_to_file))
				{
					had_to_move = true;
					temp_file = Path.GetDirectoryName(path_to_file);
					temp_file = temp_file + Manager.system_dir_seperator() + Path.GetFileNameWithoutExtension(path_to_file);
					moved_file = temp_file + MOVE_SUFFIX + Path.GetExtension(path_to_file);
					temp_file = temp_file + TEMP_SUFFIX + Path.GetExtension(path_to_file);
					// Clears any leftover _old file so the rename below has a free target.
					File.Delete(moved_file);
				}
				else
				{
					// A new file is written straight to its target. A failed rename below then
					// changes nothing, because had_to_move is false.
					temp_file = path_to_file;
				}
				
				File.WriteAllBytes(temp_file,data);
				
			}catch(Exception e){
				DebugManager.log(LogLevel.LogDebug,"Exception thrown during safe_save 1, " + e.ToString());
				return false;
			}
			try{
				// On some file systems its not possible to rename a file on top of an existing file,  make sure we
				// rename the original file to A different name, and delete it later
				
				// try to move last good copy of data to your application
				if(had_to_move)
				{
					File.Move(path_to_file,moved_file);
				}
				
				// move new data to your application
				File.Move(temp_file,path_to_file);
			}catch(Exception e){
				DebugManager.log(LogLevel.LogDebug,"Exception thrown during safe_save 2, " + e.ToString());
				move_temp_file_failed = true;
			}
			
			//Cleanup
			try
			{	
				if(had_to_move)
				{
					if(move_temp_file_failed)
					{
						// move old back to the right place if the new file is bad 
						File.Move(moved_file,path_to_file);
						return false;
					}
					else
					{
						// move is done, delete last good copy of data
						File.Delete(moved_file);
					}
				}
			}catch(Exception e){
				DebugManager.log(LogLevel.LogDebug,"Exception thrown during safe_save 3, " + e.ToString());
				return false;
			}
			return true;
		}
		
		public static bool safe_save(string path_to_file,string data)
		{
			// GetBytes writes no byte-order mark.
			byte[] b = Encoding.UTF8.GetBytes(data);
			return safe_save(path_to_file,b);
		}
	}
}
