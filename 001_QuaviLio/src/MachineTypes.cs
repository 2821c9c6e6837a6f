/// <summary>
/// Machine identifiers (Machine.Identifier, the names of MachineNames).
/// </summary>
public static class MachineTypes
{
	/// <summary>
	/// The original machine, the only one that had coins saved in the legacy layout.
	/// </summary>
	public const string RED_BRICK_ID = "RedBrick";
}
