using System.Collections.Generic;

/// <summary>
/// The stack of input layers over the game, the one added last on top. Layers are added and removed with + and -
/// (InputManager.input_layer += banner), each at most once.
/// </summary>
public class InputLayers
{
	private readonly List<IInputLayer> m_layers = new List<IInputLayer>();

	/// <summary>
	/// Puts the layer on top (moving it there if it was already in the stack).
	/// </summary>
	public static InputLayers operator +(InputLayers layers, IInputLayer layer)
	{
		InputLayers result = layers ?? new InputLayers();
		if (layer != null)
		{
			result.m_layers.Remove(layer);
			result.m_layers.Add(layer);
		}
		return result;
	}

	/// <summary>
	/// Takes the layer out of the stack; nothing happens if it is not there.
	/// </summary>
	public static InputLayers operator -(InputLayers layers, IInputLayer layer)
	{
		InputLayers result = layers ?? new InputLayers();
		result.m_layers.Remove(layer);
		return result;
	}

	/// <summary>
	/// Offers the touches to the layers from the top down; false as soon as one keeps them.
	/// </summary>
	public bool should_continue_processing(List<TouchResult> touches)
	{
		for (int i = m_layers.Count - 1; i >= 0; i--)
		{
			// A layer may remove itself while it looks at the touches.
			if (i < m_layers.Count && !m_layers[i].should_continue_processing(touches))
			{
				return false;
			}
		}
		return true;
	}
}
