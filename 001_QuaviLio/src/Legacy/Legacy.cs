// The game's Legacy namespace (code kept from the old app). MachineUnlockEvents.cs imports it and uses nothing
// from it at present; this declaration makes the namespace exist.
namespace Legacy
{
}
