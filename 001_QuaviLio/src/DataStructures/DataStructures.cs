// The game's DataStructures namespace. Menus.cs imports it and uses nothing from it at present; this declaration
// makes the namespace exist.
namespace DataStructures
{
}
