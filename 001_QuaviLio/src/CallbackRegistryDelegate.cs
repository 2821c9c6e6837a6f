/// <summary>
/// Signature of a registered callback: an index and a Unity GameObject.
/// </summary>
public delegate void CallbackRegistryDelegate(int index, UnityEngine.GameObject game_object);
