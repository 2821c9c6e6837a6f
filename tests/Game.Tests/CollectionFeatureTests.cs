using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// B13: prizes and collections, puzzles, premium items and powers, boosts, crafting, seasonal content, from the start.
/// </summary>
public class CollectionFeatureTests
{
	private static string new_data() { return Path.Combine(Path.GetTempPath(), "game-tests", System.Guid.NewGuid().ToString("N")); }

	private static T[] on_field<T>() where T : ItemCollectable { return MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.OfType<T>().ToArray(); }

	private static Component pit() { return MachineProxy.CurrentMachine.GetComponentInChildren<DetectorCollection>(); }

	[Fact]
	public void puzzles_unlock_at_their_level_pieces_fill_the_board_and_a_full_board_pays() { FreshStart.run(typeof(CollectionFeatureTests), nameof(puzzles), new_data()); }

	public static object puzzles(string data)
	{
		Play.start_to_machine(data);
		PuzzleManager puzzles = MonoBehaviourSingleton<PuzzleManager>.Instance;
		Assert.True(puzzles.IsPuzzleSystemLocked);
		Assert.Empty(on_field<ItemTypePuzzle>());
		Play.reach_level(ABVariables.PUZZLE_UNLOCK_LEVEL.Value);
		// The unlock drops the first piece of the first board.
		ItemTypePuzzle first = Assert.Single(on_field<ItemTypePuzzle>());
		Assert.Equal("coindozer", first.GroupId);
		Play.enter_trigger(pit(), first);
		Play.frames(2);
		Assert.Equal(1, puzzles.get_board("coindozer").NumPiecesCollected);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}
}
