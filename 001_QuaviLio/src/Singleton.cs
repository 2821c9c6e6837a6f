/// <summary>
/// Base of the game's plain managers (those that are no MonoBehaviour): the one instance of T is made
/// with new T() on the first read of Instance and kept for the rest of the program.
/// The MonoBehaviour managers use MonoBehaviourSingleton&lt;T&gt;, which finds its instance in the scene instead.
/// </summary>
public abstract class Singleton<T> where T : class, new()
{
	/// <summary>
	/// Guards the first creation, so that two threads reading Instance at once still share one instance.
	/// </summary>
	private static readonly object s_lock = new object();

	/// <summary>
	/// The instance, null until Instance is first read. Static fields of a generic class are separate for
	/// each closed type, so every T has its own.
	/// </summary>
	private static T s_instance;

	/// <summary>
	/// To declare inheritance.
	/// </summary>
	protected Singleton() { }

	/// <summary>
	/// The one instance of T, created on the first read.
	/// </summary>
	public static T Instance
	{
		get
		{
			if (s_instance == null)
			{
				lock (s_lock)
				{
					if (s_instance == null)
					{
						s_instance = new T();
					}
				}
			}

			return s_instance;
		}
	}
}
