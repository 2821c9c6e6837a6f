/*
 * Renders a Hashtable, nested tables included, as text, and lists its keys as strings.
 * print_hashtable recurses through one shared StringBuilder. Only the outermost call, which
 * creates the builder, returns the text. Nested calls, or calls given a builder, append their
 * entries, a closing brace and a comma, then return null.
 */
using System.Collections;
using System.Text;

namespace RenleRia.Utility
{
	public class HashtableUtils
	{
		public HashtableUtils ()
		{
		}
		
		public static string print_hashtable(Hashtable table, StringBuilder text_object=null)
		{
			bool first = false;
			
			if (text_object == null){
				text_object = new StringBuilder("HashTable contents: {");
				first = true;
			}
			
			foreach (DictionaryEntry entry in table){
				if (entry.Value is Hashtable){
					text_object.Append(entry.Key.ToString() + " : {" );
					print_hashtable((Hashtable) entry.Value,text_object);
				} else {
					text_object.Append(entry.Key.ToString() + " : " +
					                   (entry.Value == null ? "(null)" : entry.Value.ToString())
					                       +"\n");
				}
			}
			
			text_object.Append("}");
			
			if ( first ){
				return text_object.ToString();
			} else {
				text_object.Append(", ");
			}
			
			return null;
		}
		
		public static string[] get_keys_string_array(Hashtable table)
		{
			// The array is sized from Keys.Count and filled in the table's enumeration order.
			string[] returnValues = new string[table.Keys.Count];
			int i=0;
			foreach(DictionaryEntry entry in table){
				returnValues[i++] = entry.Key.ToString();
			}
			
			return returnValues;
			
		}
		
	}
}
