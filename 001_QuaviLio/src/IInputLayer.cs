using System.Collections.Generic;

/// <summary>
/// Something drawn over the game (a banner, a dialog) that sees the touches before the game does and may keep them.
/// </summary>
public interface IInputLayer
{
	/// <summary>
	/// Looks at the frame's touches; false keeps them from the layers below and from the game.
	/// </summary>
	bool should_continue_processing(List<TouchResult> touches);
}
