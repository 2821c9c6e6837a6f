/// <summary>
/// Holds one shared registry, created the first time Instance is read.
/// </summary>
public class DefaultCallbackRegistry : CallbackRegistry
{
	private static DefaultCallbackRegistry s_instance;

	public static DefaultCallbackRegistry Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new DefaultCallbackRegistry();
			}
			return s_instance;
		}
	}
}
