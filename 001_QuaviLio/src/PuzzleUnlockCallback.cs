/*
 * Lets an object react to a puzzle unlock; the subclass shown hides its object once the puzzle is
 * unlocked.
 */
using UnityEngine;

public abstract class PuzzleUnlockCallback : MonoBehaviour
{
    public abstract void call(bool is_unlocked);
}

public class PuzzleUnlockCallbackDisableObject : PuzzleUnlockCallback
{
    public override void call(bool is_unlocked)
    {
        gameObject.SetActive(!is_unlocked);
    }
}
