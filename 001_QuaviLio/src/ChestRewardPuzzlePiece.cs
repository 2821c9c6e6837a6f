/// <summary>
/// This is effectively a chest reward specifically for puzzle pieces, ensuring that we give a puzzle piece each time this type of chest reward shows in a chest. Note that this relies on the PuzzleManager to return a valid piece (i.e. CanSpawnPiece is true).
/// </summary>
public class ChestRewardPuzzlePiece : ChestReward
{
    // Debug variable to enable guaranteed puzzle piece spawn
    private static bool s_debug_guaranteed_puzzle_reward = false;

    // NOTICE - if you change the identifier string for this chest reward type, you could break some stuff.
    private string LEANPLUM_VARIABLE_IDENTIFIER_TYPE = "Puzzle";

    #region Properties
    public override string Identifier
    {
        // The identifier doubles as the variable identifier, so both always read "Puzzle";
        // renaming the string changes both keys at once.
        get { return LEANPLUM_VARIABLE_IDENTIFIER_TYPE; }
    }
    public override string VariableIdentifier
    {
        get { return LEANPLUM_VARIABLE_IDENTIFIER_TYPE; }
    }

    // This will return false if the puzzle system is locked, or if the puzzle system just has nothing to spawn (i.e. feature may be locked, or for-testing wins may have maxed out all pieces on chests these year)
    public override bool IsAvailable
    {
        // Both checks must pass; a locked system or an empty spawn pool makes this reward type
        // unavailable.
        get { return !PuzzleManager.Instance.IsPuzzleSystemLocked && PuzzleManager.Instance.HasPiecesToSpawn; }
    }
    public override string DisplayName
    {
        get { return "Puzzle Piece"; }
    }
    #endregion

    #region Public Methods
    // NOTICE - trying to get this reward to give us a puzzle piece each time
    public override void generate_new_reward()
    {
        // No null check here, so a piece only comes back when the puzzle system still has pieces
        // to spawn, which IsAvailable checks first.
        m_current_reward_item = PuzzleManager.Instance.get_next_puzzle_prefab();
    }
    #endregion

    #region Debug Functionality
    public override void debug_toggle_guaranteed_reward_type(string identifier = "")
    {
        // The flag is static, so toggling it affects every puzzle reward instance; the identifier
        // argument is ignored.
        s_debug_guaranteed_puzzle_reward = !s_debug_guaranteed_puzzle_reward;
    }

    public override bool debug_is_reward_type_guaranteed_spawn_enabled(string identifier = "")
    {
        return s_debug_guaranteed_puzzle_reward;
    }

    // Clears guaranteed puzzle spawn when we win a prize from a dead chest
    // The alt function is needed because chests use s_debug_guaranteed rewards as declared above
    [System.Diagnostics.Conditional("DEBUG"), System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void debug_clear_guaranteed_rewards()
    {
        // Calls to this method are compiled out unless DEBUG or UNITY_EDITOR is defined, so
        // release builds never reset the flag.
        s_debug_guaranteed_puzzle_reward = false;
    }
    #endregion
}
