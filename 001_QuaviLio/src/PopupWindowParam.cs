/*
 * Tagged parameter for popups that pairs a Type value naming the parameter's role with an untyped
 * payload.
 */
using UnityEngine;

public class PopupWindowParam : ScriptableObject
{
	public enum Type
	{
		Default,
		TransitionStart,
		TransitionEnd,
		DisplayTexture,
		DisplayObject,
		TextMain,
		Collection,
		PuzzleBoard,
		PuzzlePieceNumCollected,
		PuzzlePieceMaxNumCollected,
		ExternalUrl,
		InternalUrl,
		PieceCollectedIconTexture,
		PieceUncollectedIconTexture,
		PurchaseComplete,
		FeatureUnlockedWithDozerDollarCallback,
		PuzzleBoardIdentifier,
		PuzzleBoardPercentComplete,
		OpenPuzzleBoardCallback,
		PuzzleBoardCanSpawn,
		PuzzleBoardDisplayName,
		PuzzleBoardSpawnTimer,
		PuzzleBoardUnlockMessage,
		DozerDollarCost,
		DozerDollarReward,
		XpReward,
		GameIconTexture,
		PuzzleBoardPayToUnlockHeaderText,
		PuzzleBoardPayToUnlockMainText,
		PuzzleBoardIsLockedText,
	}

	private Type m_type;
	private object m_object;

	/// <summary>
	/// Until init runs, get_type returns Default, the enum's first value, and get_object returns
	/// null.
	/// </summary>
	public void init(Type param_type, object param_object)
	{
		m_type = param_type;
		m_object = param_object;
	}

	public Type get_type()
	{
		return m_type;
	}

	/// <summary>
	/// Returned as object, so callers must cast it to whatever was stored for that type.
	/// </summary>
	public object get_object()
	{
		return m_object;
	}
}
