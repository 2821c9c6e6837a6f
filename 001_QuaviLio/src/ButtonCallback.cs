/*
 * Base component; subclasses implement button_up, receiving the touched GameObject.
 */
using UnityEngine;

public abstract class ButtonCallback : MonoBehaviour
{
	public abstract void button_up(GameObject touched_object);
}
