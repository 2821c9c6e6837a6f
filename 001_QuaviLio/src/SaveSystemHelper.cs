/*
 * Wraps SaveSystem as a key-value store while moving values out of Unity PlayerPrefs. The static
 * constructor loads the saved game state and, until a flag is set, bulk-copies PlayerPrefs into
 * SaveSystem. After that, each typed getter migrates one leftover key on read, and each setter
 * writes to SaveSystem and removes the PlayerPrefs copy, so a key ends up in one store. Transforms
 * are kept as nine float keys built from a base string plus a suffix, booleans and enums as ints,
 * and dates and time spans as numeric strings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class SaveSystemHelper
{
  /// <summary>
  /// Suffixes are appended to a caller's base key: for base "Chest", position x lives under
  /// "Chest_TX" and scale z under "Chest_SZ".
  /// </summary>
  private const string POSITION_X_SAVE_KEY_SUFFIX = "_TX";
  private const string POSITION_Y_SAVE_KEY_SUFFIX = "_TY";
  private const string POSITION_Z_SAVE_KEY_SUFFIX = "_TZ";
  private const string ROTATION_X_SAVE_KEY_SUFFIX = "_RX";
  private const string ROTATION_Y_SAVE_KEY_SUFFIX = "_RY";
  private const string ROTATION_Z_SAVE_KEY_SUFFIX = "_RZ";
  private const string SCALE_X_SAVE_KEY_SUFFIX = "_SX";
  private const string SCALE_Y_SAVE_KEY_SUFFIX = "_SY";
  private const string SCALE_Z_SAVE_KEY_SUFFIX = "_SZ";
  /// <summary>
  /// Once this PlayerPrefs flag is set to 1, the static constructor no longer runs the bulk
  /// conversion.
  /// </summary>
  private const string PREFS_CONVERTED_SAVE_KEY = "PlayerPrefsConverted";
  /// <summary>
  /// Runs before the first use of any static member of this class, so the first read or write
  /// anywhere triggers load_game_state and, when the flag is absent, the conversion.
  /// </summary>
  static SaveSystemHelper()
  {
    SaveSystem.save_system_log("SaveSystemHelper: Constructor: SaveSystemHelper starting up.");
    SaveSystem.load_game_state();
    if(!PlayerPrefs.HasKey(PREFS_CONVERTED_SAVE_KEY))
    {
      convert_player_prefs_to_save_system();
    }
  }
  /// <summary>
  /// A PlayerPrefs key is never copied if it contains any of these substrings anywhere. The match
  /// is case-sensitive, which is why two spellings of one name are listed.
  /// </summary>
  private static readonly List<string> PREF_IGNORE_KEYS = new List<string>()
  {
    "WebKit",
    "/google/ads/",
    "com.apple",
    "com.supersonic",
    "com.applovin",
    "METAL_",      // graphics
    "TJC_",        // tapjoy
    "Fiverocks",   // fiverocks
    "FiveRocks",   // fiverocks
    "RV_CappingManager",
    "unity.player",
    "__leanplum"
  };
  /// <summary>
  /// Copies each PlayerPrefs key in the device map into SaveSystem using the type name the map
  /// gives it, then saves. The PlayerPrefs entries are left in place and removed later only when a
  /// getter or setter touches them.
  /// </summary>
  public static void convert_player_prefs_to_save_system()
  {
    Dictionary<string, string> map = DeviceUtilities.player_prefs_keys_to_types_map;
    int ignore_count = 0;
    using(var enumerator = map.GetEnumerator())
    {
      while(enumerator.MoveNext())
      {
        var pref = enumerator.Current;
        if(PREF_IGNORE_KEYS.Exists(x => pref.Key.Contains(x)))
        {
          ignore_count++;
          continue;
        }
        if(!PlayerPrefs.HasKey(pref.Key))
        {
          ignore_count++;
          continue;
        }
        // Keys that SaveSystem already holds are not overwritten, so the SaveSystem value wins
        // over the legacy one.
        if(SaveSystem.has_key(pref.Key))
        {
          ignore_count++;
          continue;
        }
        // Type names other than string, int and float match no case, and that key is not copied.
        switch(pref.Value)
        {
          case "string":
          SaveSystem.set_string(pref.Key, PlayerPrefs.GetString(pref.Key));
          break;
          case "int":
          SaveSystem.set_int(pref.Key, PlayerPrefs.GetInt(pref.Key));
          break;
          case "float":
          SaveSystem.set_float(pref.Key, PlayerPrefs.GetFloat(pref.Key));
          break;
        }
      }
    }
    // The converted flag is set only when the save returns data, so a null result leaves it unset
    // and the whole conversion runs again at the next start-up.
    byte[] save_data = SaveSystem.save_game_state("CoinDozerSave", true);
    if(save_data != null)
    {
      PlayerPrefs.SetInt(PREFS_CONVERTED_SAVE_KEY, 1);
    }
  }
  /// <summary>
  /// Stores world position, world Euler angles and local scale. A null transform is logged and
  /// nothing is written, while an empty base key is caught inside each of the three setters.
  /// </summary>
  public static void set_transform(Transform transform, string save_key_base_string)
  {
    if(transform == null)
    {
      SaveSystem.save_system_log("SaveSystemHelper: Constructor: " + Utility.get_qualified_function_name() + ": transform is null", LogLevel.wtf);
      return;
    }
    set_position(transform.position.x, transform.position.y, transform.position.z, save_key_base_string);
    set_rotation(transform.eulerAngles.x, transform.eulerAngles.y, transform.eulerAngles.z, save_key_base_string);
    set_scale(transform.localScale.x, transform.localScale.y, transform.localScale.z, save_key_base_string);
  }
  public static void set_position(float position_x, float position_y, float position_z, string save_key_base_string)
  {
    if(string.IsNullOrEmpty(save_key_base_string))
    {
      SaveSystem.save_system_log("SaveSystemHelper: Constructor: " + Utility.get_qualified_function_name() + ": save_key_base_string is null or empty", LogLevel.wtf);
      return;
    }
    set_float(save_key_base_string + POSITION_X_SAVE_KEY_SUFFIX, position_x);
    set_float(save_key_base_string + POSITION_Y_SAVE_KEY_SUFFIX, position_y);
    set_float(save_key_base_string + POSITION_Z_SAVE_KEY_SUFFIX, position_z);
  }
  public static void set_rotation(float rotation_x, float rotation_y, float rotation_z, string save_key_base_string)
  {
    if(string.IsNullOrEmpty(save_key_base_string))
    {
      SaveSystem.save_system_log("SaveSystemHelper: Constructor: " + Utility.get_qualified_function_name() + ": save_key_base_string is null or empty", LogLevel.wtf);
      return;
    }
    set_float(save_key_base_string + ROTATION_X_SAVE_KEY_SUFFIX, rotation_x);
    set_float(save_key_base_string + ROTATION_Y_SAVE_KEY_SUFFIX, rotation_y);
    set_float(save_key_base_string + ROTATION_Z_SAVE_KEY_SUFFIX, rotation_z);
  }
  public static void set_scale(float scale_x, float scale_y, float scale_z, string save_key_base_string)
  {
    if(string.IsNullOrEmpty(save_key_base_string))
    {
      SaveSystem.save_system_log("SaveSystemHelper: Constructor: " + Utility.get_qualified_function_name() + ": save_key_base_string is null or empty", LogLevel.wtf);
      return;
    }
    set_float(save_key_base_string + SCALE_X_SAVE_KEY_SUFFIX, scale_x);
    set_float(save_key_base_string + SCALE_Y_SAVE_KEY_SUFFIX, scale_y);
    set_float(save_key_base_string + SCALE_Z_SAVE_KEY_SUFFIX, scale_z);
  }
  /// <summary>
  /// Restores the three parts independently, so a base with a saved position but no scale moves the
  /// object and leaves its scale as it was.
  /// </summary>
  public static void get_transform(ref Transform transform, string save_key_base_string)
  {
    if(transform == null)
    {
      SaveSystem.save_system_log("SaveSystemHelper: Constructor: " + Utility.get_qualified_function_name() + ": transform is null", LogLevel.wtf);
      return;
    }
    if(string.IsNullOrEmpty(save_key_base_string))
    {
      SaveSystem.save_system_log("SaveSystemHelper: Constructor: " + Utility.get_qualified_function_name() + ": save_key_base_string is null or empty", LogLevel.wtf);
      return;
    }
    get_transform_position(ref transform, save_key_base_string);
    get_transform_rotation(ref transform, save_key_base_string);
    get_transform_scale(ref transform, save_key_base_string);
  }
  public static void get_transform_position(ref Transform transform, string save_key_base_string)
  {
    if(transform == null)
    {
      SaveSystem.save_system_log("SaveSystemHelper: Constructor: " + Utility.get_qualified_function_name() + ": transform is null", LogLevel.wtf);
      return;
    }
    if(string.IsNullOrEmpty(save_key_base_string))
    {
      SaveSystem.save_system_log("SaveSystemHelper: Constructor: " + Utility.get_qualified_function_name() + ": save_key_base_string is null or empty", LogLevel.wtf);
      return;
    }
    // All three axes must exist in one store or the other, or the transform is left untouched, so
    // a half-saved vector is never filled out with defaults. has_key also sees PlayerPrefs, and
    // get_float then migrates each value into SaveSystem as it reads it.
    if( !has_key(save_key_base_string + POSITION_X_SAVE_KEY_SUFFIX) ||
        !has_key(save_key_base_string + POSITION_Y_SAVE_KEY_SUFFIX) ||
        !has_key(save_key_base_string + POSITION_Z_SAVE_KEY_SUFFIX) )
    {
      return;
    }
    transform.position = new Vector3(get_float(save_key_base_string + POSITION_X_SAVE_KEY_SUFFIX),
                                     get_float(save_key_base_string + POSITION_Y_SAVE_KEY_SUFFIX),
                                     get_float(save_key_base_string + POSITION_Z_SAVE_KEY_SUFFIX));
  }
  public static void get_transform_rotation(ref Transform transform, string save_key_base_string)
  {
    if(transform == null)
    {
      SaveSystem.save_system_log("SaveSystemHelper: Constructor: " + Utility.get_qualified_function_name() + ": transform is null", LogLevel.wtf);
      return;
    }
    if(string.IsNullOrEmpty(save_key_base_string))
    {
      SaveSystem.save_system_log("SaveSystemHelper: Constructor: " + Utility.get_qualified_function_name() + ": save_key_base_string is null or empty", LogLevel.wtf);
      return;
    }
    if( !has_key(save_key_base_string + ROTATION_X_SAVE_KEY_SUFFIX) ||
        !has_key(save_key_base_string + ROTATION_Y_SAVE_KEY_SUFFIX) ||
        !has_key(save_key_base_string + ROTATION_Z_SAVE_KEY_SUFFIX) )
    {
      return;
    }
    transform.eulerAngles = new Vector3(get_float(save_key_base_string + ROTATION_X_SAVE_KEY_SUFFIX),
                                        get_float(save_key_base_string + ROTATION_Y_SAVE_KEY_SUFFIX),
                                        get_float(save_key_base_string + ROTATION_Z_SAVE_KEY_SUFFIX));
  }
  public static void get_transform_scale(ref Transform transform, string save_key_base_string)
  {
    if(transform == null)
    {
      SaveSystem.save_system_log("SaveSystemHelper: Constructor: " + Utility.get_qualified_function_name() + ": transform is null", LogLevel.wtf);
      return;
    }
    if(string.IsNullOrEmpty(save_key_base_string))
    {
      SaveSystem.save_system_log("SaveSystemHelper: Constructor: " + Utility.get_qualified_function_name() + ": save_key_base_string is null or empty", LogLevel.wtf);
      return;
    }
    if( !has_key(save_key_base_string + SCALE_X_SAVE_KEY_SUFFIX) ||
        !has_key(save_key_base_string + SCALE_Y_SAVE_KEY_SUFFIX) ||
        !has_key(save_key_base_string + SCALE_Z_SAVE_KEY_SUFFIX) )
    {
      return;
    }
    // Scale falls back to 1 on a read, whereas position and rotation fall back to 0.
    transform.localScale = new Vector3( get_float(save_key_base_string + SCALE_X_SAVE_KEY_SUFFIX, 1.0f),
                                        get_float(save_key_base_string + SCALE_Y_SAVE_KEY_SUFFIX, 1.0f),
                                        get_float(save_key_base_string + SCALE_Z_SAVE_KEY_SUFFIX, 1.0f));
  }
  /// <summary>
  /// Removes all nine keys from both stores through delete_key, after which get_transform leaves a
  /// transform unchanged.
  /// </summary>
  public static void delete_transform(string save_key_base_string)
  {
    if(string.IsNullOrEmpty(save_key_base_string))
    {
      SaveSystem.save_system_log("SaveSystemHelper: Constructor: " + Utility.get_qualified_function_name() + ": save_key_base_string is null or empty", LogLevel.wtf);
      return;
    }
    delete_transform_position(save_key_base_string);
    delete_transform_rotation(save_key_base_string);
    delete_transform_scale(save_key_base_string);
  }
  public static void delete_transform_position(string save_key_base_string)
  {
    if(string.IsNullOrEmpty(save_key_base_string))
    {
      SaveSystem.save_system_log("SaveSystemHelper: Constructor: " + Utility.get_qualified_function_name() + ": save_key_base_string is null or empty", LogLevel.wtf);
      return;
    }
    delete_key(save_key_base_string + POSITION_X_SAVE_KEY_SUFFIX);
    delete_key(save_key_base_string + POSITION_Y_SAVE_KEY_SUFFIX);
    delete_key(save_key_base_string + POSITION_Z_SAVE_KEY_SUFFIX);
  }
  public static void delete_transform_rotation(string save_key_base_string)
  {
    if(string.IsNullOrEmpty(save_key_base_string))
    {
      SaveSystem.save_system_log("SaveSystemHelper: Constructor: " + Utility.get_qualified_function_name() + ": save_key_base_string is null or empty", LogLevel.wtf);
      return;
    }
    delete_key(save_key_base_string + ROTATION_X_SAVE_KEY_SUFFIX);
    delete_key(save_key_base_string + ROTATION_Y_SAVE_KEY_SUFFIX);
    delete_key(save_key_base_string + ROTATION_Z_SAVE_KEY_SUFFIX);
  }
  public static void delete_transform_scale(string save_key_base_string)
  {
    if(string.IsNullOrEmpty(save_key_base_string))
    {
      SaveSystem.save_system_log("SaveSystemHelper: Constructor: " + Utility.get_qualified_function_name() + ": save_key_base_string is null or empty", LogLevel.wtf);
      return;
    }
    delete_key(save_key_base_string + SCALE_X_SAVE_KEY_SUFFIX);
    delete_key(save_key_base_string + SCALE_Y_SAVE_KEY_SUFFIX);
    delete_key(save_key_base_string + SCALE_Z_SAVE_KEY_SUFFIX);
  }
  /// <summary>
  /// Returns true if either store has the key. It migrates nothing, so a key held only in
  /// PlayerPrefs stays there until a getter reads it.
  /// </summary>
  public static bool has_key(string key_name)
  {
    if(PlayerPrefs.HasKey(key_name))
    {
      return true;
    }
    return SaveSystem.has_key(key_name);
  }
  /// <summary>
  /// Removes the key from SaveSystem and any legacy PlayerPrefs copy.
  /// </summary>
  public static void delete_key(string key_name)
  {
    SaveSystem.delete_key(key_name);
    PlayerPrefs.DeleteKey(key_name);
  }
  /// <summary>
  /// Each setter writes to SaveSystem and then deletes any PlayerPrefs entry of the same name, so
  /// the key lives in one store only.
  /// </summary>
  public static void set_int(string key_name, int save_value)
  {
    SaveSystem.set_int(key_name, save_value);
    PlayerPrefs.DeleteKey(key_name);
  }
  /// <summary>
  /// Reads from SaveSystem after a one-off migration: if SaveSystem has the key, a leftover
  /// PlayerPrefs copy is dropped; otherwise a PlayerPrefs value is copied in. With "coins" = 5 only
  /// in PlayerPrefs, the call stores 5 in SaveSystem, deletes the pref and returns 5. With the key
  /// in neither store, it returns default_value and writes nothing.
  /// </summary>
  public static int get_int(string key_name, int default_value = 0)
  {
    if(SaveSystem.has_key(key_name))
    {
      PlayerPrefs.DeleteKey(key_name);
    }
    else if(PlayerPrefs.HasKey(key_name))
    {
      set_int(key_name, PlayerPrefs.GetInt(key_name, default_value));
      PlayerPrefs.DeleteKey(key_name);
    }
    return SaveSystem.get_int(key_name, default_value);
  }
  public static void set_float(string key_name, float save_value)
  {
    SaveSystem.set_float(key_name, save_value);
    PlayerPrefs.DeleteKey(key_name);
  }
  /// <summary>
  /// Uses the same migrate-then-read steps as get_int, for floats.
  /// </summary>
  public static float get_float(string key_name, float default_value = 0)
  {
    if(SaveSystem.has_key(key_name))
    {
      PlayerPrefs.DeleteKey(key_name);
    }
    else if(PlayerPrefs.HasKey(key_name))
    {
      set_float(key_name, PlayerPrefs.GetFloat(key_name, default_value));
      PlayerPrefs.DeleteKey(key_name);
    }
    return SaveSystem.get_float(key_name, default_value);
  }
  public static void set_string(string key_name, string save_value)
  {
    SaveSystem.set_string(key_name, save_value);
    PlayerPrefs.DeleteKey(key_name);
  }
  /// <summary>
  /// Uses the same migrate-then-read steps as get_int, for strings, with an empty string as the
  /// default.
  /// </summary>
  public static string get_string(string key_name, string default_value = "")
  {
    if(SaveSystem.has_key(key_name))
    {
      PlayerPrefs.DeleteKey(key_name);
    }
    else if(PlayerPrefs.HasKey(key_name))
    {
      set_string(key_name, PlayerPrefs.GetString(key_name, default_value));
      PlayerPrefs.DeleteKey(key_name);
    }
    return SaveSystem.get_string(key_name, default_value);
  }
  public static void save_bool(string key_name, bool save_value)
  {
    set_int(key_name, (save_value ? 1 : 0));
  }
  /// <summary>
  /// Only a stored 1 reads as true; any other stored int, such as 2, reads as false, and a missing
  /// key yields default_value.
  /// </summary>
  public static bool load_bool(string key_name, bool default_value = false)
  {
    return (get_int(key_name, (default_value ? 1 : 0)) == 1);
  }
  /// <summary>
  /// Loads an enum saved as its int value. The struct and IConvertible constraint also admits types
  /// such as int, so a non-enum T is caught at run time and returns default_value. The default is
  /// turned into an int through its name, and both it and the loaded int must be defined members.
  /// With members 0 and 1, a stored 7 is logged as an error and default_value is returned; combined
  /// flag values that are not themselves named also fail this check.
  /// </summary>
  public static T get_enum<T>(string save_key, T default_value = default(T)) where T : struct, System.IConvertible
  {
    Type type = typeof(T);
    if(!type.IsEnum)
    {
      SaveSystem.save_system_log("SaveSystemHelper: Constructor: save_key is invalid!", LogLevel.wtf);
      return default_value;
    }
    int default_int_value = (int)System.Enum.Parse(type, default_value.ToString());
    if(!System.Enum.IsDefined(type, default_int_value))
    {
      SaveSystem.save_system_log("SaveSystemHelper: Constructor: Default value is not defined in Enum: " + type.ToString(), LogLevel.wtf);
      return default_value;
    }
    int load_int_value = get_int(save_key, default_int_value);
    if(System.Enum.IsDefined(type, load_int_value))
    {
      return (T)System.Enum.Parse(type, load_int_value.ToString());
    }
    SaveSystem.save_system_log("SaveSystemHelper: Constructor: SaveSystemHelper starting up. Unable to convert int value to a " + type.ToString() + ": " + load_int_value + " , " + save_key, LogLevel.error);
    return default_value;
  }
  /// <summary>
  /// Saves an enum as its int value. A non-enum T, or a value that is not a defined member, is
  /// logged and nothing is written, so the earlier stored value remains.
  /// </summary>
  public static void set_enum<T>(string save_key, T value) where T : struct, System.IConvertible
  {
    Type type = typeof(T);
    if(!type.IsEnum)
    {
      SaveSystem.save_system_log("SaveSystemHelper: Constructor: save_key is invalid!", LogLevel.wtf);
      return;
    }
    int int_value = (int)System.Enum.Parse(type, value.ToString());
    if(!System.Enum.IsDefined(type, int_value))
    {
      SaveSystem.save_system_log("SaveSystemHelper: Constructor: SaveSystemHelper starting up. Value is not defined in Enum: " + type.ToString(), LogLevel.wtf);
      return;
    }
    set_int(save_key, int_value);
  }
  /// <summary>
  /// Reads a DateTime that set_date stored as the decimal string of ToBinary, which keeps the Kind.
  /// An empty or missing key, or text that does not parse as a long, returns default_date; a long
  /// that FromBinary rejects is logged and also yields default_date.
  /// </summary>
  public static DateTime get_date(string save_key, DateTime default_date = default(DateTime))
  {
    if(string.IsNullOrEmpty(save_key))
    {
      SaveSystem.save_system_log("SaveSystemHelper: Constructor: save_key is invalid!", LogLevel.wtf);
      return default_date;
    }
    // has_key looks in both stores, so a date left in PlayerPrefs still reaches get_string, which
    // migrates it.
    if(!has_key(save_key))
    {
      return default_date;
    }
    string date_string = get_string(save_key, default_date.ToBinary().ToString());
    long date_long = 0;
    if(!long.TryParse(date_string, out date_long))
    {
      return default_date;
    }
    try
    {
      return DateTime.FromBinary(date_long);
    }
    catch(Exception e)
    {
      SaveSystem.save_system_log("SaveSystemHelper: Constructor: SaveSystemHelper starting up. Unable to get date from key, " + save_key + ": " + e.ToString(), LogLevel.error);
    }
    return default_date;
  }
  /// <summary>
  /// Writes ToBinary's long in decimal, the form that get_date parses back.
  /// </summary>
  public static void set_date(string key, DateTime date)
  {
    set_string(key, date.ToBinary().ToString());
  }
  /// <summary>
  /// Reads a TimeSpan that set_time_span stored as a decimal tick count. An empty or missing key,
  /// or text that is not a long, gives default_time_span, and any exception from the conversion is
  /// logged before the default is returned.
  /// </summary>
  public static TimeSpan get_time_span(string save_key, TimeSpan default_time_span = default(TimeSpan))
  {
    if(string.IsNullOrEmpty(save_key))
    {
      SaveSystem.save_system_log("SaveSystemHelper: Constructor: save_key is invalid!", LogLevel.wtf);
      return default_time_span;
    }
    if(!has_key(save_key))
    {
      return default_time_span;
    }
    string time_span_string = get_string(save_key, default_time_span.Ticks.ToString());
    long long_time_span = 0;
    if(!long.TryParse(time_span_string, out long_time_span))
    {
      return default_time_span;
    }
    try
    {
      return TimeSpan.FromTicks(long_time_span);
    }
    catch(Exception e)
    {
      SaveSystem.save_system_log("SaveSystemHelper: Constructor: Unable to get time span from key, " + save_key + ": " + e.ToString(), LogLevel.error);
    }
    return default_time_span;
  }
  /// <summary>
  /// Stores the tick count in decimal; for example, one second is "10000000" and 90 seconds is
  /// "900000000".
  /// </summary>
  public static void set_time_span(string key, TimeSpan time_span)
  {
    set_string(key, time_span.Ticks.ToString());
  }
}
