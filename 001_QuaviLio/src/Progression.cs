using UnityEngine;
using System;
using System.Diagnostics;
using System.Text;

public class Progression : MonoBehaviourSingleton<Progression>
{
    private const int XP_CAP_AT_ONE_MAX_LEVEL = 3;
    private const int XP_CAP_BEFORE_LEVEL_15 = 4;

    private const int MAX_LEVEL_FOR_LINEAR_XP = 3;
    private const int LINEAR_XP_INCREMENT = 60;
    private const int DEFAULT_UNLOADED_INT_VALUE = -1;

    private const int VERSION_1 = 1;
    private const int VERSION_2 = 2;

    public const int XP_REQUIRED_FOR_FIRST_LEVEL = 40;
    private const float LEVEL_XP_INCREASE_INCREMENT = 60f;
    private const float LEVEL_REQ_INCREASE_MULTIPLIER_VERSION_2 = 1.03f;

    private const int XP_REQUIRED_FOR_FIRST_LEVEL_VERSION_1 = 40;
    private const float LEVEL_XP_INCREASE_INCREMENT_VERSION_1 = 80f;
    private const float LEVEL_REQ_INCREASE_MULTIPLIER_VERSION_1 = 1.02f;

    private NamedValueInt m_current_xp;
    private NamedValueString m_current_xp_string;
    private NamedValueInt m_current_level;
    private NamedValueInt m_next_level_xp_requirement;
    private NamedValueFloat m_level_progress;
    private NamedValueInt m_level_progress_percentage;
    private int m_previous_level_xp_requirement;
    private bool m_has_loaded_xp;

    public const int MIN_LEVEL_15_XP_COIN = 5;
    public const int MIN_LEVEL_30_XP_COIN = 12;
    public const int MIN_LEVEL_50_XP_COIN = 18;
    public const int MIN_LEVEL_75_XP_COIN = 50;
    public const int MIN_LEVEL_100_XP_COIN = 75;
    public const int MIN_LEVEL_125_XP_COIN = 100;
    public const int MIN_LEVEL_150_XP_COIN = 125;
    public const int MIN_LEVEL_200_XP_COIN = 150;

    public static event Action<int /*new_level*/, int /*old_level*/> on_level_change_event;
    public static event Action<int /*new_xp*/, int /*delta*/> on_xp_changed_event;

    public int Version { get; set; }

    public int CurrentXP
    {
        get
        {
            return m_current_xp.get_value();
        }
        private set
        {
            m_current_xp.set_value(value);
            // The display string is kept in step with every XP change, using a thousands
            // separator.
            this.CurrentXPString = string.Format("{0:n0}", value);
        }
    }

    public string CurrentXPString
    {
        get
        {
            return m_current_xp_string.get_value();
        }
        private set
        {
            m_current_xp_string.set_value(value);
        }
    }

    public int CurrentLevel
    {
        get
        {
            return m_current_level.get_value();
        }
        private set
        {
            m_current_level.set_value(value);
        }
    }

    public int NextLevelXPRequirement
    {
        get
        {
            return m_next_level_xp_requirement.get_value();
        }
        private set
        {
            m_next_level_xp_requirement.set_value(value);
        }
    }

    public float LevelProgress
    {
        get
        {
            return m_level_progress.get_value();
        }
        private set
        {
            m_level_progress.set_value(value);
        }
    }

    public int LevelProgressPercentage
    {
        get
        {
            return m_level_progress_percentage.get_value();
        }
        private set
        {
            m_level_progress_percentage.set_value(value);
        }
    }

    public bool HasLoadedXp
    {
        get
        {
            return this.m_has_loaded_xp;
        }
        private set
        {
            this.m_has_loaded_xp = value;
        }
    }

    private void Awake()
    {
        MonoBehaviourSingleton<Progression>.Instance = this;
    }

    public void init()
    {
        StopwatchHelper.Start(string.Empty);

        // These registry values start at -1 so readers can tell XP and level have not loaded yet.
        m_current_xp = NamedValueRegistry.Root.set_int("Progression.CurrentXP", DEFAULT_UNLOADED_INT_VALUE);
        m_current_xp_string = NamedValueRegistry.Root.set_string("Progression.CurrentXPString", string.Empty);
        m_level_progress = NamedValueRegistry.Root.set_float("Progression.LevelProgress", 0.0f);
        m_level_progress_percentage = NamedValueRegistry.Root.set_int("Progression.LevelProgressPercentage", 0);
        m_current_level = NamedValueRegistry.Root.set_int("Progression.CurrentLevel", DEFAULT_UNLOADED_INT_VALUE);
        m_next_level_xp_requirement = NamedValueRegistry.Root.set_int("Progression.NextLevelXPRequirement", 0);

        // This is set before load() so a fresh profile already has a nonzero requirement when
        // progress is recalculated.
        this.NextLevelXPRequirement = XP_REQUIRED_FOR_FIRST_LEVEL;

        load();

        // Recalculate the current level requirements now that we know how much XP the player has.
        recalculate_current_level_progress();

        StopwatchHelper.Stop(string.Empty);
    }

    protected void recalculate_current_level_progress()
    {
        int level_xp_delta = this.NextLevelXPRequirement - this.m_previous_level_xp_requirement;
        // The delta is zero when both bounds match, for example before load has set them. Progress
        // is left unchanged to avoid dividing by zero.
        if (level_xp_delta != 0)
        {
            // Calculate X num levels into level.
            this.LevelProgress = (float)(this.CurrentXP - this.m_previous_level_xp_requirement) / (float)level_xp_delta;
            this.LevelProgressPercentage = Mathf.FloorToInt(this.LevelProgress * 100.0f);
        }
        else
        {
            // This can happen on the first load if the level has already been set, but the XP hasn't been loaded yet when trying to update the progression in the Top Bar.
        }
    }

    public int apply_xp_cap_for_early_levels(int xp)
    {
        // Zero or negative XP never reaches the cap branches, so the cap cannot turn a loss into a
        // gain.
        if (xp < 1)
        {
            return 0;
        }
        else if (this.CurrentLevel <= XP_CAP_AT_ONE_MAX_LEVEL)
        {
            //Player can only gain 1 xp up to level 3.
            return 1;
        }
        else if (this.CurrentLevel < 15)
        {
            //Anywhere below level 15 is capped at 4 xp.
            return Mathf.Min(xp, XP_CAP_BEFORE_LEVEL_15);
        }
        return xp;
    }

    public void add_xp(int delta, bool use_xp_cap = false) // uncapped unless asked, as the unit test expects
    {
        if (use_xp_cap)
        {
            delta = this.apply_xp_cap_for_early_levels(delta);
        }

        int old_level = this.CurrentLevel;
        this.CurrentXP += delta;

        if (Progression.on_xp_changed_event != null)
        {
            Progression.on_xp_changed_event(this.CurrentXP, delta);
        }

        // Go through multiple level-ups in one go (ie. user was offline).
        while (this.CurrentXP >= this.NextLevelXPRequirement)
        {
            this.level_up();
        }

        // Notify if we did level up at all.
        if (this.CurrentLevel != old_level)
        {
            // Saving happens only here, on a level change. Plain XP gains depend on other callers
            // of save().
            this.save();

            if (Progression.on_level_change_event != null)
            {
                Progression.on_level_change_event(this.CurrentLevel, old_level);
            }
        }

        this.recalculate_current_level_progress();
    }

    // Convert Xp to Level and vice versa
    private void calc_level_and_level_requirements_version_1(int xp)
    {
        // This may be a slow way to calculate, but we only do it at load time.
        // It could eventually be combined with calc_xp_requirements_from_level() so we don't have duplicate code.
        this.m_previous_level_xp_requirement = 0;
        this.NextLevelXPRequirement = XP_REQUIRED_FOR_FIRST_LEVEL;

        int level = 1;

        // Version 1 rebuilds level and bounds from XP alone. With 150 XP: 40 and 100 are passed,
        // 150 < 160, so the result is level 3 with previous 100 and next 160.
        for (; level <= MAX_LEVEL_FOR_LINEAR_XP; level++)
        {
            if (xp < this.NextLevelXPRequirement)
            {
                this.CurrentLevel = level;
                return;
            }

            this.m_previous_level_xp_requirement = this.NextLevelXPRequirement;
            this.NextLevelXPRequirement += LINEAR_XP_INCREMENT;
        }

        while (xp >= this.NextLevelXPRequirement)
        {
            this.m_previous_level_xp_requirement = this.NextLevelXPRequirement;
            // The growth here uses the version 1 constants, while later level-ups use version 2.
            // Requirements rebuilt from XP therefore follow the older curve.
            this.NextLevelXPRequirement = Mathf.CeilToInt(this.NextLevelXPRequirement * LEVEL_REQ_INCREASE_MULTIPLIER_VERSION_1 + LEVEL_XP_INCREASE_INCREMENT_VERSION_1);
            ++level;
        }

        this.CurrentLevel = level;
    }

    private int calc_xp_to_reach_next_level(int level, int xp_at_level_start, int version_number)
    {
        if (level == 1)
        {
            return this.get_value_for_version<int>(version_number, XP_REQUIRED_FOR_FIRST_LEVEL_VERSION_1, XP_REQUIRED_FOR_FIRST_LEVEL);
        }
        else if (level <= 4)
        {
            return LINEAR_XP_INCREMENT;
        }
        else
        {
            float level_req_increase_multiplier = this.get_value_for_version(version_number, LEVEL_REQ_INCREASE_MULTIPLIER_VERSION_1, LEVEL_REQ_INCREASE_MULTIPLIER_VERSION_2);
            float level_xp_increase_increment = this.get_value_for_version(version_number, LEVEL_XP_INCREASE_INCREMENT_VERSION_1, LEVEL_XP_INCREASE_INCREMENT);
            // This returns the size of the step rather than the new total. For example, version 1
            // at 220 gives ceil(220*1.02+80) - 220 = 85.
            return Mathf.CeilToInt(xp_at_level_start * level_req_increase_multiplier + level_xp_increase_increment) - xp_at_level_start;
        }
    }

    private T get_value_for_version<T>(int version_number, T version_1_value, T version_2_value)
    {
        return (version_number == VERSION_1 ? version_1_value : version_2_value);
    }

    private void calc_xp_requirements_from_level()
    {
        this.m_previous_level_xp_requirement = this.NextLevelXPRequirement;
        // Requirements are cumulative XP totals. For level 5 with a previous total of 220, the
        // next total is 220 + (ceil(220*1.03+60) - 220) = 287.
        this.NextLevelXPRequirement += this.calc_xp_to_reach_next_level(this.CurrentLevel, this.m_previous_level_xp_requirement, VERSION_2);
    }

    private void level_up()
    {
        // The progress value computed here still uses the old bounds. The new bounds are set
        // afterward, and add_xp recalculates progress once the loop ends.
        this.CurrentLevel++;
        this.recalculate_current_level_progress();
        this.calc_xp_requirements_from_level();
    }

    // Reads from SaveSystem.
    private void load()
    {
        if (this.HasLoadedXp)
        {
            return;
        }

        this.CurrentXP = SaveSystemHelper.get_int(GameSaveKeys.get_save_key(GameSaveKeys.Ids.PlayerXp), 0);

        // If we had saved a level already, use that. Otherwise, convert
        if (SaveSystemHelper.has_key(GameSaveKeys.get_save_key(GameSaveKeys.Ids.PlayerLevel)))
        {
            // Loading this way has a risk of being desynced from the player level defined by xp, but should help with users with local save states persisting the old conversions
            CurrentLevel = SaveSystemHelper.get_int(GameSaveKeys.get_save_key(GameSaveKeys.Ids.PlayerLevel), DEFAULT_UNLOADED_INT_VALUE);
            this.m_previous_level_xp_requirement = SaveSystemHelper.get_int(GameSaveKeys.get_save_key(GameSaveKeys.Ids.PlayerPrevLevelXp), DEFAULT_UNLOADED_INT_VALUE);
            this.NextLevelXPRequirement = SaveSystemHelper.get_int(GameSaveKeys.get_save_key(GameSaveKeys.Ids.PlayerNextLevelXp), DEFAULT_UNLOADED_INT_VALUE);

            //Save data is corrupted.  Attempt to recreate level data from XP
            if (CurrentLevel == DEFAULT_UNLOADED_INT_VALUE || m_previous_level_xp_requirement == DEFAULT_UNLOADED_INT_VALUE || NextLevelXPRequirement == DEFAULT_UNLOADED_INT_VALUE)
            {
                this.calc_level_and_level_requirements_version_1(this.CurrentXP);
            }
        }
        // Low risk of unnecessarily triggering the else if check for existing saves prior to this code being supported
        else if (CurrentXP == 0)
        {
            this.CurrentLevel = 1;
            this.m_previous_level_xp_requirement = 0;
            this.NextLevelXPRequirement = XP_REQUIRED_FOR_FIRST_LEVEL;
        }
        else
        {
            this.calc_level_and_level_requirements_version_1(this.CurrentXP);
        }

        this.Version = VERSION_2;
        this.HasLoadedXp = true;
    }

    // If this.HasLoadedXp is false, aborts early.  Otherwise, saves to SaveSystem
    public void save()
    {
        // Saving before load would overwrite stored progress with the unloaded -1 values.
        if (!this.HasLoadedXp)
        {
            return;
        }

        // Disallow saving negative xp, which can occur as a result of double-adding xp in the event of a crash.
        if (this.CurrentXP < 0)
        {
            this.CurrentXP = 0;
        }

        //  Stores the last save xp value, defaults to 0 as an edge case check.
        int last_saved_xp = SaveSystemHelper.get_int(GameSaveKeys.get_save_key(GameSaveKeys.Ids.PlayerXp), 0);
        if (last_saved_xp < 0)
        {
            last_saved_xp = 0;
        }
        
        //  Disallow saving if the new xp is lower than the previously saved xp
        if (this.CurrentXP < last_saved_xp)
        {
           return;
        }

        SaveSystemHelper.set_int(GameSaveKeys.get_save_key(GameSaveKeys.Ids.PlayerXp), this.CurrentXP);
        SaveSystemHelper.set_int(GameSaveKeys.get_save_key(GameSaveKeys.Ids.PlayerLevel), this.CurrentLevel);
        SaveSystemHelper.set_int(GameSaveKeys.get_save_key(GameSaveKeys.Ids.PlayerPrevLevelXp), this.m_previous_level_xp_requirement);
        SaveSystemHelper.set_int(GameSaveKeys.get_save_key(GameSaveKeys.Ids.PlayerNextLevelXp), this.NextLevelXPRequirement);
    }

    [Conditional("DEBUG")]
    public void debug_increase_level(uint num_levels)
    {
        for (uint i = 0; i < num_levels; ++i)
        {
            this.debug_increase_level();
        }
    }

    [Conditional("DEBUG")]
    private void debug_increase_level()
    {
        int xp_to_give_player = Mathf.CeilToInt((float)this.NextLevelXPRequirement) - this.CurrentXP;
        this.add_xp(xp_to_give_player, false);
    }

    private int debug_calc_xp_to_reach_level_version_1(int level)
    {
        // This treats level 1 as 0 XP and level 2 as 40, then adds up to three linear steps of 60
        // before applying the version 1 growth. The 2 below is level 2, so the linear steps start
        // with level 3 and the growth with level 6.
        int extra_levels_of_xp_to_add = Mathf.Max(0, Mathf.Min(level - 2, MAX_LEVEL_FOR_LINEAR_XP));
        int extra_levels_of_xp_factor = Mathf.Max(0, level - MAX_LEVEL_FOR_LINEAR_XP - 2);

        int xp = 0;

        if (level > 1)
        {
            xp += XP_REQUIRED_FOR_FIRST_LEVEL;
        }

        xp += extra_levels_of_xp_to_add * LINEAR_XP_INCREMENT;

        for (; extra_levels_of_xp_factor > 0; extra_levels_of_xp_factor--)
        {
            xp = Mathf.CeilToInt(xp * LEVEL_REQ_INCREASE_MULTIPLIER_VERSION_1 + LEVEL_XP_INCREASE_INCREMENT_VERSION_1);
        }

        return xp;
    }

    [Conditional("DEBUG")]
    private void debug_print_xp_for_levels(int level_to_calculate_up_to)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("Progression levels: " + Platforms.platform + "\n");

        int xp_for_level_v2 = 0;
        int xp_for_level_v1 = 0;

        for (int level = 1; level <= level_to_calculate_up_to; level++)
        {
            // Version 1
            int xp_for_level = this.debug_calc_xp_to_reach_level_version_1(level);
            sb.Append(string.Format("V1: XP to reach level {0:D3}:  {1:D5}\n", level, xp_for_level));
            sb.Append(string.Format("V1: XP to reach next level: {0:D5}\n", this.calc_xp_to_reach_next_level(level, xp_for_level, VERSION_1)));

            // Version 2
            xp_for_level_v2 += calc_xp_to_reach_next_level(level, xp_for_level_v1, VERSION_2);
            sb.Append(string.Format("V2: XP to reach level {0:D3}:  {1:D5}\n", level, xp_for_level_v1));
            sb.Append(string.Format("V2: XP to reach next level: {0:D5}\n", xp_for_level_v2 - xp_for_level_v1));

            sb.Append("\n");
        }

        UnityEngine.Debug.LogWarning(sb.ToString());
    }
}
