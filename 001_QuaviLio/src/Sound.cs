/*
 * Plays game audio through three kinds of AudioSource: the shared source on this object for
 * one-shot effects, a pool of child channel sources for looping effects, and a separate music
 * source. Awake builds the channel pool and the SoundFX-to-clip table, then migrates and applies
 * the saved master volume. Play calls look sounds up in that table, with one sound loaded on
 * demand from a ResourceLoader and cached. Each pool channel is tagged with the SoundFX it holds,
 * and is_playing combines those tags with the last one-shot start time. Music moves through
 * MusicState values in fade coroutines where only the latest transition keeps running, and delayed
 * calls are scheduled through GameHelper.wait_to_call.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/**
 * This is an audio system singleton. It handles the initialization and settings data.
 */
[RequireComponent(typeof(AudioSource))]
public class Sound: MonoBehaviourSingleton<Sound>
{
    /// <summary>
    /// Legacy preference keys are read once by update_legacy_values and then deleted;
    /// MASTER_VOLUME_PLAYER_PREF is the only key written after that.
    /// </summary>
    private const string SOUND_ENABLED_LEGACY_PLAYER_PREF = "sound_onoff";
    private const string VOLUME_LEGACY_PLAYER_PREF = "volume";
    private const string MASTER_VOLUME_PLAYER_PREF = "volume2";
    /// <summary>
    /// Multiplier that turns a legacy integer volume into the 0 to 1 range, so a stored 7 becomes 7
    /// * 0.1 = 0.7.
    /// </summary>
    private const float LEGACY_VOLUME_SETTING_SCALE = 0.1f;
    /// <summary>
    /// Volume used outside the editor when no master volume has been saved yet.
    /// </summary>
    private const float DEFAULT_VOLUME_LEVEL = 0.7f;
    
    /// <summary>
    /// Instantiated by create_audio_source for each pooled channel. play_sfx_looping does not set
    /// loop or other source settings, so every channel takes them from this prefab's AudioSource.
    /// </summary>
    [SerializeField] private AudioSource m_audio_channel_prefab = null;

    /// <summary>
    /// Number of channels created in Awake before any looping sound plays; play_sfx_looping adds
    /// more when all of them are taken.
    /// </summary>
    [SerializeField] private int m_initial_audio_channels = 3;
    /// <summary>
    /// Dedicated music source whose volume and play state are driven by transition_music_coroutine.
    /// </summary>
    [SerializeField] private AudioSource m_music_source = null;
    /// <summary>
    /// Each curve below is evaluated at a normalized time from 0 to 1, and its output is the lerp
    /// factor between start and end volume. Each curve is paired with the duration in the field
    /// after it.
    /// </summary>
    [SerializeField] private AnimationCurve m_music_fade_in_curve = null;
    [SerializeField] private float m_music_fade_in_duration = 0f;
    [SerializeField] private AnimationCurve m_music_fade_out_curve = null;
    [SerializeField] private float m_music_fade_out_duration = 0f;
    /// <summary>
    /// Fraction of the current music volume kept when ducking; lift_music divides by the same value
    /// to go back.
    /// </summary>
    [SerializeField] [Range(0f, 1f)] private float m_music_ducked_modifier = 0f;
    [SerializeField] private AnimationCurve m_music_ducking_curve = null;
    [SerializeField] private float m_music_ducking_duration = 0f;
    [SerializeField] private AnimationCurve m_music_lifting_curve = null;
    [SerializeField] private float m_music_lifting_duration = 0f;
    /// <summary>
    /// Used by fade_out_coroutine both for the pooled channels and for the shared one-shot source.
    /// </summary>
    [SerializeField] private AnimationCurve m_looping_fx_fade_out_curve = null;
    [SerializeField] private float m_looping_fx_fade_out_duration = 0f;


    
    /// <summary>
    /// Each clip field below is bound to a SoundFX key in setup_audio_array, some under other
    /// names, such as m_coin_guttered under CoinSideDrop and m_jackpot_slot_normal_loss under
    /// JackpotSlotLetdown. A field left null gives an entry with a null clip, which
    /// try_load_sound_data treats as missing, so that sound is skipped without an error.
    /// </summary>
    [SerializeField] private AudioClip m_coin_drop_1 = null;
    [SerializeField] private AudioClip m_coin_drop_2 = null;
    [SerializeField] private AudioClip m_coin_drop_3 = null;
    [SerializeField] private AudioClip m_sell = null;
    [SerializeField] private AudioClip m_barriers = null;
    [SerializeField] private AudioClip m_barriers_down = null;
    [SerializeField] private AudioClip m_create_special_coin = null;
    [SerializeField] private AudioClip m_coin_guttered = null;
    [SerializeField] private AudioClip m_giant_coin_falling = null;
    [SerializeField] private AudioClip m_giant_coin_landing = null;
    [SerializeField] private AudioClip m_gift_coin_landing = null;
    [SerializeField] private AudioClip m_new_coin_landing_a = null;
    [SerializeField] private AudioClip m_new_coin_landing_b = null;
    [SerializeField] private AudioClip m_new_coin_landing_c = null;
    
    [SerializeField] private AudioClip m_many_coins_clanging = null;
    [SerializeField] private AudioClip m_max_coins_placed = null;
    [SerializeField] private AudioClip m_new_prize_appears = null;
    [SerializeField] private AudioClip m_cant_sell = null;
    [SerializeField] private AudioClip m_coin_regenerating = null;
    [SerializeField] private AudioClip m_prize_received = null;
    [SerializeField] private AudioClip m_collection_unlocked = null;
    [SerializeField] private AudioClip m_collection_relocked = null;
    [SerializeField] private AudioClip m_prize_guttered = null;
    [SerializeField] private AudioClip m_coin_gift = null;
    [SerializeField] private AudioClip m_level_up = null;
    [SerializeField] private AudioClip m_tier_upgrade = null;
    [SerializeField] private AudioClip m_prize_box = null;
    [SerializeField] private AudioClip m_coin_box = null;
    [SerializeField] private AudioClip m_reel_spin = null;
    [SerializeField] private AudioClip m_cannot_activate = null;
    [SerializeField] private AudioClip m_menu_pip = null;
    [SerializeField] private AudioClip m_unlock_chip_dozer = null;

    [SerializeField] private AudioClip m_ambient = null;

    [SerializeField] private AudioClip m_lever_pulled = null;
    [SerializeField] private AudioClip m_shake_button_pressed = null;
    [SerializeField] private AudioClip m_spin_wheel_spin = null;

    [SerializeField] private AudioClip m_rare_collect = null;
    [SerializeField] private AudioClip m_rare_spawn = null;

    [SerializeField] private AudioClip m_frost_effect = null;

    [SerializeField] private AudioClip m_sweepstakes_music = null;
    [SerializeField] private AudioClip m_sweepstakes_drawing_anticipation = null;
    [SerializeField] private AudioClip m_sweepstakes_tickets_tumbling = null;
    [SerializeField] private AudioClip m_sweepstakes_reveal_winner = null;
    [SerializeField] private AudioClip m_sweepstakes_reveal_winner_player = null;
    [SerializeField] private AudioClip m_sweepstakes_ticket_earned = null;
    [SerializeField] private AudioClip m_sweepstakes_ticket_flyoff = null;

    [SerializeField]
    private AudioClip m_casino_barriers = null;

    [SerializeField]
    private AudioClip m_casino_chip_guttered = null;

    [SerializeField]
    private AudioClip m_casino_chip_landed_1 = null;

    [SerializeField]
    private AudioClip m_casino_chip_landed_2 = null;

    [SerializeField]
    private AudioClip m_casino_chip_landed_3 = null;

    [SerializeField]
    private AudioClip m_casino_chip_received_1 = null;

    [SerializeField]
    private AudioClip m_casino_chip_received_2 = null;

    [SerializeField]
    private AudioClip m_casino_chip_received_3 = null;

    [SerializeField]
    private AudioClip m_casino_coin_guttered = null;

    [SerializeField]
    private AudioClip m_casino_coin_landed_1 = null;

    [SerializeField]
    private AudioClip m_casino_coin_landed_2 = null;

    [SerializeField]
    private AudioClip m_casino_coin_landed_3 = null;

    [SerializeField]
    private AudioClip m_casino_coin_received_1 = null;

    [SerializeField]
    private AudioClip m_casino_coin_received_2 = null;

    [SerializeField]
    private AudioClip m_casino_coin_received_3 = null;

    [SerializeField]
    private AudioClip m_casino_giant_chip_landed = null;

    [SerializeField]
    private AudioClip m_casino_gift_chip_landed = null;

    [SerializeField]
    private AudioClip m_casino_many_chips_clanging = null;

    [SerializeField]
    private AudioClip m_casino_many_coins_clanging = null;

    [SerializeField]
    private AudioClip m_casino_chance_chip_start = null;

    [SerializeField]
    private AudioClip m_casino_chance_chip_tick_1 = null;

    [SerializeField]
    private AudioClip m_casino_chance_chip_tick_2 = null;

    [SerializeField]
    private AudioClip m_casino_chance_chip_tick_3 = null;

    [SerializeField]
    private AudioClip m_casino_chance_chip_tick_4 = null;

    [SerializeField]
    private AudioClip m_casino_chance_chip_tick_5 = null;

    [SerializeField]
    private AudioClip m_casino_chance_chip_flyoff = null;

    [SerializeField]
    private AudioClip m_casino_slot_lever_down = null;

    [SerializeField]
    private AudioClip m_casino_slot_lever_up = null;

    [SerializeField]
    private AudioClip m_casino_slot_music_start = null;

    [SerializeField]
    private AudioClip m_casino_slot_reel_stop_1 = null;

    [SerializeField]
    private AudioClip m_casino_slot_reel_stop_2 = null;

    [SerializeField]
    private AudioClip m_casino_slot_reel_stop_3 = null;

    [SerializeField]
    private AudioClip m_casino_slot_spinning_loop = null;

    [SerializeField]
    private AudioClip m_casino_slot_winning = null;

    [SerializeField]
    private AudioClip m_water_splash = null;

    [SerializeField]
    private AudioClip m_jackpot_letter = null;

    [SerializeField]
    private AudioClip m_neon_lights_large = null;

    [SerializeField]
    private AudioClip m_neon_lights_medium = null;

    [SerializeField]
    private AudioClip m_neon_lights_small = null;

    [SerializeField]
    private AudioClip m_jackpot_slot_start_sfx = null;

    [SerializeField]
    private AudioClip m_jackpot_slot_normal_loss = null;

    [SerializeField]
    private AudioClip m_jackpot_big_win = null;

    [SerializeField]
    private AudioClip m_jackpot_fireworks = null;

    [SerializeField]
    private AudioClip m_double_or_nothing_loss = null;

    [SerializeField]
    private AudioClip m_double_or_nothing_win = null;

    [SerializeField]
    private AudioClip m_double_or_nothing_prompt = null;

    [SerializeField]
    private AudioClip m_haunted_background = null;

    [SerializeField]
    private AudioClip m_haunted_full_moon_transition_in = null;

    [SerializeField]
    private AudioClip m_haunted_full_moon_transition_out = null;

    [SerializeField]
    private AudioClip m_haunted_normal_gutter = null;

    [SerializeField]
    private AudioClip m_haunted_rare_gutter = null;

    [SerializeField]
    private AudioClip m_haunted_welcome_back = null;

    [SerializeField]
    private AudioClip m_haunted_normal_collect = null;

    [SerializeField]
    private AudioClip m_haunted_shake_effect = null;

    [SerializeField]
    private AudioClip m_scratch_off_intro = null;

    [SerializeField]
    private AudioClip m_scratch_off_background = null;

    [SerializeField]
    private AudioClip m_scratch_off_field_reveal = null;

    [SerializeField]
    private AudioClip m_scratch_off_field_multiply = null;

    [SerializeField]
    private AudioClip m_scratch_off_field_hide = null;

    [SerializeField]
    private AudioClip m_scratch_off_field_rattle = null;

    [SerializeField]
    private AudioClip m_scratch_off_field_object_idle = null;

    [SerializeField]
    private AudioClip m_scratch_off_field_object_tapped_1 = null;

    [SerializeField]
    private AudioClip m_scratch_off_field_object_tapped_2 = null;

    [SerializeField]
    private AudioClip m_scratch_off_field_object_tapped_3 = null;

    [SerializeField]
    private AudioClip m_scratch_off_field_object_tapped_4 = null;

    [SerializeField]
    private AudioClip m_scratch_off_field_object_taunt = null;

    [SerializeField]
    private AudioClip m_scratch_off_field_object_collection = null;

    [SerializeField]
    private AudioClip m_scratch_off_shuffle = null;

    [SerializeField]
    private AudioClip m_scratch_off_chest_level_up = null;

    [SerializeField]
    private AudioClip m_scratch_off_low_level_chest_open = null;

    [SerializeField]
    private AudioClip m_scratch_off_max_level_chest_open = null;

    [SerializeField]
    private AudioClip m_scratch_off_chest_spawn = null;

    [SerializeField]
    private AudioClip m_scratch_off_reward_sequence = null;

    [SerializeField]
    private AudioClip m_scratch_off_bar_fill = null;

    [SerializeField]
    private AudioClip m_frost_chest_open = null;

    /// <summary>
    /// Loaded lazily by try_load_sound_data the first time Seasonal07PrizeSpawn is requested; its
    /// prefab needs an AudioSource on itself or on a child.
    /// </summary>
    [SerializeField]
    private ResourceLoader m_seasonal_07_prize_spawn_loader = null;

    /// <summary>
    /// The getter returns the cached m_volume. The setter pushes the value to every source and
    /// persists it, and it is also how Awake applies the saved level.
    /// </summary>
    public float MasterVolume 
    {
        get
        {
            return m_volume;
        }
        set
        {
            // Every source gets the raw value, which replaces a per-track music volume, any
            // ducking, and the scaled volume play_sfx_looping gave a channel. One-shots still
            // scale relative to it, because PlayOneShot multiplies its volume argument by the
            // source volume.
            s_audio_source.volume = value;
            if (m_music_source != null)
            {
                m_music_source.volume = value;
            }

            foreach (Utility.Pair<AudioSource, SoundFX> audio_channel in s_audio_channels)
            {
                audio_channel.First.volume = value;
            }

            // Written on every set, including the set from load_saved_volume_level at startup.
            SaveSystemHelper.set_float(MASTER_VOLUME_PLAYER_PREF, value);
            m_volume = value;
        }
    }

    public MusicState MusicState
    {
        get
        {
            return m_music_state;
        }
    }

    /// <summary>
    /// Fallback volume inside the editor when no master volume has been saved.
    /// </summary>
    [SerializeField] private float m_default_editor_volume = 0.1f;

    /// <summary>
    /// Shared source on this GameObject that plays every one-shot effect. It is static and assigned
    /// in Awake, so calls that touch it need Awake to have run.
    /// </summary>
    private static AudioSource s_audio_source;
    /// <summary>
    /// Clip table keyed by SoundFX. It is filled in setup_audio_array and updated in place when a
    /// lazily loaded sound is cached.
    /// </summary>
    private Dictionary<SoundFX, SoundData> m_sounds;

    /// <summary>
    /// Pool of looping channels. Second names the sound a channel holds, and SoundFX.None marks the
    /// channel free. Channels are freed by retagging rather than removal, so the list only grows.
    /// </summary>
    private static List<Utility.Pair<AudioSource, SoundFX>> s_audio_channels;

    //the master volume
    private float m_volume;
    /// <summary>
    /// Current music phase. Only transition_music_coroutine writes it, and the music calls read it
    /// to decide whether to go on.
    /// </summary>
    private MusicState m_music_state;
    /// <summary>
    /// Raised by each new music transition. A running transition that sees a different value stops,
    /// so the latest call wins.
    /// </summary>
    private int m_music_transition_coroutine_id;


    //fired when music is overridden
    public static event Action on_music_overridden_event;
    /// <summary>
    /// Set when play_music finds a different clip playing, and cleared when the music next reaches
    /// Stopped, so on_overriding_music_stopped_event fires once for that override.
    /// </summary>
    private static bool s_music_is_overriding = false;

    //fired when overriding music stops
    public static event Action on_overriding_music_stopped_event;

    /// <summary>
    /// Inspector-editable description of an effect, passed to play_sfx(SerializableSoundData).
    /// </summary>
    [Serializable]
    public class SerializableSoundData
    {
        public List<SoundFX> PossibleSoundTypes = new List<SoundFX>();
        public float Volume = 1f;
        public bool IsLooping;
        public float Delay;
        public bool Overlap;

        /// <summary>
        /// Calls get_random_entry on the list on every read instead of storing a choice, so two
        /// reads can give different sounds.
        /// </summary>
        public SoundFX SoundFX
        {
            get
            {
                return PossibleSoundTypes.get_random_entry();
            }
        }

        /// <summary>
        /// play_sfx checks only that the list is non-empty and does not consult this property, so a
        /// zero Volume still reaches play_sfx.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return PossibleSoundTypes.Count > 0 && Volume > 0f;
            }
        }
    }

    /// <summary>
    /// Inspector-editable description of a music cue. play_music reads the play fields, and
    /// stop_music(SerializableMusicData) reads Music, FadeOut and StopDelay.
    /// </summary>
    [Serializable]
    public class SerializableMusicData
    {
        public SoundFX Music = SoundFX.None;
        public bool FadeIn = true;
        public bool FadeOut = true;
        public float Volume = 1f;
        public float Delay;
        public float StopDelay;
        public bool Loop = true;
        public bool CanOverlap;
        public bool CrossfadeIn;

        /// <summary>
        /// Neither play_music nor stop_music consults this; they take the data as given.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return Music != SoundFX.None && Volume > 0f;
            }
        }
    }

    //The enum list of all sounds
    public enum SoundFX
    {
        /// <summary>
        /// Values are implicit and follow declaration order from 0, so inserting a member shifts
        /// the number of every later member. Unity stores serialized enum fields, such as
        /// PossibleSoundTypes, by that number.
        /// </summary>
        Sell,
        LevelUp,
        MaxCoinsPlaced,
        CannotSell,
        CollectionRelocked,
        CollectionUnlocked,
        TierUpgrade,
        CannotActivate,
        CoinDrop1,
        CoinDrop2,
        CoinDrop3,
        CoinLandingA,
        CoinLandingB,
        CoinLandingC,
        CoinSideDrop,
        GiantCoinLanding,
        GiftCoinLanding,
        ManyCoinsClanging,
        Barriers,
        CreateSpecialCoin,
        GiantCoinFalling,
        NewPrizeAppears,
        CoinRegenerating,
        PrizeReceived,
        GutterPrize,
        CoinGift,
        PrizeBox,
        CoinBox,
        ReelSpin,
        Ambient,
        LeverPulled,
        ShakeButtonPressed,
        MenuPip,
        UnlockChipDozer,

        //casino
        CasinoBarriers,
        CasinoChipGuttered,
        CasinoChipLanded1,
        CasinoChipLanded2,
        CasinoChipLanded3,
        CasinoChipReceived1,
        CasinoChipReceived2,
        CasinoChipReceived3,
        CasinoCoinGuttered,
        CasinoCoinLanded1,
        CasinoCoinLanded2,
        CasinoCoinLanded3,
        CasinoCoinReceived1,
        CasinoCoinReceived2,
        CasinoCoinReceived3,
        CasinoGiantChipLanded,
        CasinoGiftChipLanded,
        CasinoManyChipsClanging,
        CasinoManyCoinsClanging,
        CasinoChanceChipStart,
        CasinoChanceChipTick1,
        CasinoChanceChipTick2,
        CasinoChanceChipTick3,
        CasinoChanceChipTick4,
        CasinoChanceChipTick5,
        CasinoChanceChipFlyoff,
        CasinoSlotLeverDown,
        CasinoSlotLeverUp,
        CasinoSlotMusicStart,
        CasinoSlotReelStop1,
        CasinoSlotReelStop2,
        CasinoSlotReelStop3,
        CasinoSlotSpinningLoop,
        CasinoSlotWinning,
        WaterSplash,

        //Slot slam
        JackpotLetter,
        NeonLightsLarge,
        NeonLightsMedium,
        NeonLightsSmall,
        JackpotSlotStartSFX,
        JackpotSlotLetdown,
        JackpotBigWin,
        JackpotFireworks,
        JackpotDoubleOrNothingWin,
        JackpotDoubleOrNothingLoss,
        JackpotDoubleOrNothingPrompt,
        
        //Haunted
        HauntedBackground,
        HauntedFullMoonTransitionIn,
        HauntedFullMoonTransitionOut,
        HauntedNormalGutter,
        HauntedRareGutter,
        HauntedWelcomeBack,
        HauntedNormalCollect,
        RareCollect,
        RareSpawn,
        HauntedShakeEffect,

        //Scratch off
        ScratchOffIntro,
        ScratchOffBackground,
        ScratchOffFieldReveal,
        ScratchOffFieldHide,
        ScratchOffFieldRattle,
        ScratchOffFieldObjectIdle,
        ScratchOffFieldObjectTapped1,
        ScratchOffFieldObjectTapped2,
        ScratchOffFieldObjectTapped3,
        ScratchOffFieldObjectTapped4,
        ScratchOffFieldObjectTaunt,
        ScratchOffFieldObjectCollection,
        ScratchOffShuffle,
        ScratchOffChestLevelUp,
        ScratchOffLowLevelChestOpen,
        ScratchOffMaxLevelChestOpen,
        ScratchOffChestSpawn,
        ScratchOffRewardSequence,
        ScratchOffFieldMultiply,
        ScratchOffBarFill,
        BarriersDown,
        SpinWheelSpin,

        Seasonal07PrizeSpawn,
        FrostEffect,
        FrostChestOpen,

        //Sweepstakes
        SweepstakesMusic,
        SweepstakesDrawingAnticipation,
        SweepstakesTicketsTumbling,
        SweepstakesRevealWinner,
        SweepstakesRevealWinnerPlayer,
        SweepstakesTicketEarned,
        SweepstakesTicketFlyoff,

        /// <summary>
        /// Marks a free channel in s_audio_channels and an unset cue. It has no entry in m_sounds,
        /// so lookups of it find nothing.
        /// </summary>
        None = -1
    }

    /// <summary>
    /// Sets up the singleton and all audio state. Later calls rely on the shared source, the
    /// channel list and the clip table created here.
    /// </summary>
    private void Awake()
    {
        // The singleton base and State.s_sound_script are both pointed at this instance.
        MonoBehaviourSingleton<Sound>.Instance = this;
        State.s_sound_script = this;

        // Set up the master audio source
        s_audio_source = GetComponent<AudioSource>();

        // The list is created before the loop because create_audio_source appends to it.
        s_audio_channels = new List<Utility.Pair<AudioSource, SoundFX>>(m_initial_audio_channels);
        for (int i = 0; i < m_initial_audio_channels; ++i)
        {
            create_audio_source();
        }

        setup_audio_array();
        // Loads last because the MasterVolume setter writes to s_audio_source and to every
        // channel, and those must exist by then.
        load_saved_volume_level();
    }

    /// <summary>
    /// Compiled only in editor builds. Compares the table size with the enum size minus one for
    /// None. Every key added in setup_audio_array counts, including the key with a null clip.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    private void validity_checks()
    {
        if (s_audio_source == null)
        {
            Debug.LogError("s_audio_source not hooked up.", this);
        }

        int num_sounds = ((SoundFX[]) Enum.GetValues( typeof(SoundFX) )).Length - 1;

        int num_sounds_usable = m_sounds.Count;
        if (num_sounds_usable != num_sounds)
        {
            Debug.LogError(string.Format("found {0} usable sounds, but SoundFX enum has {1} entries!", num_sounds_usable, num_sounds), this);
        }
    }

    //we are updating these prefs to adjust our scale from 0-10 to 0-1
    //if we decide to change our scale we can just put an update step in here
    private void update_legacy_values()
    {
        // The on/off key forces the volume to 0 only when it held 0. Otherwise it is just deleted
        // and any saved volume stays.
        if (SaveSystemHelper.has_key(SOUND_ENABLED_LEGACY_PLAYER_PREF))
        {
            int legacy_setting = SaveSystemHelper.get_int(SOUND_ENABLED_LEGACY_PLAYER_PREF, 1);

            if (legacy_setting == 0)
            {
                SaveSystemHelper.set_float(MASTER_VOLUME_PLAYER_PREF, 0f);
            }

            SaveSystemHelper.delete_key(SOUND_ENABLED_LEGACY_PLAYER_PREF);
        }
        // Runs after the on/off block, so when both keys exist the scaled volume written here
        // replaces the 0 written above. Deleting each key makes the migration run only once.
        if (SaveSystemHelper.has_key(VOLUME_LEGACY_PLAYER_PREF))
        {
            int legacy_setting = SaveSystemHelper.get_int(VOLUME_LEGACY_PLAYER_PREF, 0);

            SaveSystemHelper.set_float(MASTER_VOLUME_PLAYER_PREF, legacy_setting * LEGACY_VOLUME_SETTING_SCALE);
            SaveSystemHelper.delete_key(VOLUME_LEGACY_PLAYER_PREF);
        }
    }

    /// <summary>
    /// Migration runs before the read so that get_float sees a value already converted from legacy
    /// keys. Assigning through MasterVolume rather than m_volume also pushes the level to every
    /// source.
    /// </summary>
    private void load_saved_volume_level()
    {
        update_legacy_values();

        // The default applies only when no key exists: m_default_editor_volume in the editor and
        // DEFAULT_VOLUME_LEVEL elsewhere.
        MasterVolume = SaveSystemHelper.get_float(MASTER_VOLUME_PLAYER_PREF, Application.isEditor ? m_default_editor_volume : DEFAULT_VOLUME_LEVEL);
    }

    /// <summary>
    /// Adds one channel to the end of the pool, parented under this object and tagged None so that
    /// play_sfx_looping can take it.
    /// </summary>
    private void create_audio_source()
    {
        AudioSource source = (AudioSource) Instantiate(m_audio_channel_prefab);
        Utility.add_child_to_parent(source.gameObject, gameObject);
        s_audio_channels.Add(new Utility.Pair<AudioSource, SoundFX>(source, SoundFX.None));
    }

    /// <summary>
    /// Builds the SoundFX table from the clip fields. Dictionary.Add throws on a repeated key, so
    /// each enum member may be added only once, in any order.
    /// </summary>
    private void setup_audio_array()
    {
        m_sounds = new Dictionary<SoundFX, SoundData>();
        m_sounds.Add(SoundFX.Sell, new SoundData(m_sell));
        m_sounds.Add(SoundFX.LevelUp, new SoundData(m_level_up));
        m_sounds.Add(SoundFX.MaxCoinsPlaced, new SoundData(m_max_coins_placed));
        m_sounds.Add(SoundFX.CannotSell, new SoundData(m_cant_sell));
        m_sounds.Add(SoundFX.CollectionRelocked, new SoundData(m_collection_relocked));
        m_sounds.Add(SoundFX.CollectionUnlocked, new SoundData(m_collection_unlocked));
        m_sounds.Add(SoundFX.TierUpgrade, new SoundData(m_tier_upgrade));
        m_sounds.Add(SoundFX.CannotActivate, new SoundData(m_cannot_activate));
        m_sounds.Add(SoundFX.CoinDrop1, new SoundData(m_coin_drop_1));
        m_sounds.Add(SoundFX.CoinDrop2, new SoundData(m_coin_drop_2));
        m_sounds.Add(SoundFX.CoinDrop3, new SoundData(m_coin_drop_3));
        m_sounds.Add(SoundFX.CoinLandingA, new SoundData(m_new_coin_landing_a));
        m_sounds.Add(SoundFX.CoinLandingB, new SoundData(m_new_coin_landing_b));
        m_sounds.Add(SoundFX.CoinLandingC, new SoundData(m_new_coin_landing_c));
        m_sounds.Add(SoundFX.CoinSideDrop, new SoundData(m_coin_guttered));
        m_sounds.Add(SoundFX.GiantCoinLanding, new SoundData(m_giant_coin_landing));
        m_sounds.Add(SoundFX.GiftCoinLanding, new SoundData(m_gift_coin_landing));
        m_sounds.Add(SoundFX.ManyCoinsClanging, new SoundData(m_many_coins_clanging));
        m_sounds.Add(SoundFX.Barriers, new SoundData(m_barriers));
        m_sounds.Add(SoundFX.CreateSpecialCoin, new SoundData(m_create_special_coin));
        m_sounds.Add(SoundFX.GiantCoinFalling, new SoundData(m_giant_coin_falling));
        m_sounds.Add(SoundFX.NewPrizeAppears, new SoundData(m_new_prize_appears));
        m_sounds.Add(SoundFX.CoinRegenerating, new SoundData(m_coin_regenerating));
        m_sounds.Add(SoundFX.PrizeReceived, new SoundData(m_prize_received));
        m_sounds.Add(SoundFX.GutterPrize, new SoundData(m_prize_guttered));
        m_sounds.Add(SoundFX.CoinGift, new SoundData(m_coin_gift));
        m_sounds.Add(SoundFX.PrizeBox, new SoundData(m_prize_box));
        m_sounds.Add(SoundFX.CoinBox, new SoundData(m_coin_box));
        m_sounds.Add(SoundFX.ReelSpin, new SoundData(m_reel_spin));
        m_sounds.Add(SoundFX.Ambient, new SoundData(m_ambient));
        m_sounds.Add(SoundFX.LeverPulled, new SoundData(m_lever_pulled));
        m_sounds.Add(SoundFX.ShakeButtonPressed, new SoundData(m_shake_button_pressed));
        m_sounds.Add(SoundFX.SpinWheelSpin, new SoundData(m_spin_wheel_spin));
        m_sounds.Add(SoundFX.RareCollect, new SoundData(m_rare_collect));
        m_sounds.Add(SoundFX.FrostEffect, new SoundData(m_frost_effect));
        m_sounds.Add(SoundFX.MenuPip, new SoundData(m_menu_pip));
        m_sounds.Add(SoundFX.UnlockChipDozer, new SoundData(m_unlock_chip_dozer));

        m_sounds.Add(SoundFX.CasinoBarriers, new SoundData(m_casino_barriers));
        m_sounds.Add(SoundFX.CasinoChipGuttered, new SoundData(m_casino_chip_guttered));
        m_sounds.Add(SoundFX.CasinoChipLanded1, new SoundData(m_casino_chip_landed_1));
        m_sounds.Add(SoundFX.CasinoChipLanded2, new SoundData(m_casino_chip_landed_2));
        m_sounds.Add(SoundFX.CasinoChipLanded3, new SoundData(m_casino_chip_landed_3));
        m_sounds.Add(SoundFX.CasinoChipReceived1, new SoundData(m_casino_chip_received_1));
        m_sounds.Add(SoundFX.CasinoChipReceived2, new SoundData(m_casino_chip_received_2));
        m_sounds.Add(SoundFX.CasinoChipReceived3, new SoundData(m_casino_chip_received_3));
        m_sounds.Add(SoundFX.CasinoCoinGuttered, new SoundData(m_casino_coin_guttered));
        m_sounds.Add(SoundFX.CasinoCoinLanded1, new SoundData(m_casino_coin_landed_1));
        m_sounds.Add(SoundFX.CasinoCoinLanded2, new SoundData(m_casino_coin_landed_2));
        m_sounds.Add(SoundFX.CasinoCoinLanded3, new SoundData(m_casino_coin_landed_3));
        m_sounds.Add(SoundFX.CasinoCoinReceived1, new SoundData(m_casino_coin_received_1));
        m_sounds.Add(SoundFX.CasinoCoinReceived2, new SoundData(m_casino_coin_received_2));
        m_sounds.Add(SoundFX.CasinoCoinReceived3, new SoundData(m_casino_coin_received_3));
        m_sounds.Add(SoundFX.CasinoGiantChipLanded, new SoundData(m_casino_giant_chip_landed));
        m_sounds.Add(SoundFX.CasinoGiftChipLanded, new SoundData(m_casino_gift_chip_landed));
        m_sounds.Add(SoundFX.CasinoManyChipsClanging, new SoundData(m_casino_many_chips_clanging));
        m_sounds.Add(SoundFX.CasinoManyCoinsClanging, new SoundData(m_casino_many_coins_clanging));
        m_sounds.Add(SoundFX.CasinoChanceChipStart, new SoundData(m_casino_chance_chip_start));
        m_sounds.Add(SoundFX.CasinoChanceChipTick1, new SoundData(m_casino_chance_chip_tick_1));
        m_sounds.Add(SoundFX.CasinoChanceChipTick2, new SoundData(m_casino_chance_chip_tick_2));
        m_sounds.Add(SoundFX.CasinoChanceChipTick3, new SoundData(m_casino_chance_chip_tick_3));
        m_sounds.Add(SoundFX.CasinoChanceChipTick4, new SoundData(m_casino_chance_chip_tick_4));
        m_sounds.Add(SoundFX.CasinoChanceChipTick5, new SoundData(m_casino_chance_chip_tick_5));
        m_sounds.Add(SoundFX.CasinoChanceChipFlyoff, new SoundData(m_casino_chance_chip_flyoff));
        m_sounds.Add(SoundFX.CasinoSlotLeverDown, new SoundData(m_casino_slot_lever_down));
        m_sounds.Add(SoundFX.CasinoSlotLeverUp, new SoundData(m_casino_slot_lever_up));
        m_sounds.Add(SoundFX.CasinoSlotMusicStart, new SoundData(m_casino_slot_music_start));
        m_sounds.Add(SoundFX.CasinoSlotReelStop1, new SoundData(m_casino_slot_reel_stop_1));
        m_sounds.Add(SoundFX.CasinoSlotReelStop2, new SoundData(m_casino_slot_reel_stop_2));
        m_sounds.Add(SoundFX.CasinoSlotReelStop3, new SoundData(m_casino_slot_reel_stop_3));
        m_sounds.Add(SoundFX.CasinoSlotSpinningLoop, new SoundData(m_casino_slot_spinning_loop));
        m_sounds.Add(SoundFX.CasinoSlotWinning, new SoundData(m_casino_slot_winning));
        m_sounds.Add(SoundFX.WaterSplash, new SoundData(m_water_splash));

        m_sounds.Add(SoundFX.JackpotLetter, new SoundData(m_jackpot_letter));
        m_sounds.Add(SoundFX.NeonLightsLarge, new SoundData(m_neon_lights_large));
        m_sounds.Add(SoundFX.NeonLightsMedium, new SoundData(m_neon_lights_medium));
        m_sounds.Add(SoundFX.NeonLightsSmall, new SoundData(m_neon_lights_small));
        m_sounds.Add(SoundFX.JackpotSlotStartSFX, new SoundData(m_jackpot_slot_start_sfx));
        m_sounds.Add(SoundFX.JackpotSlotLetdown, new SoundData(m_jackpot_slot_normal_loss));
        m_sounds.Add(SoundFX.JackpotBigWin, new SoundData(m_jackpot_big_win));
        m_sounds.Add(SoundFX.JackpotFireworks, new SoundData(m_jackpot_fireworks));
        m_sounds.Add(SoundFX.JackpotDoubleOrNothingWin, new SoundData(m_double_or_nothing_win));
        m_sounds.Add(SoundFX.JackpotDoubleOrNothingLoss, new SoundData(m_double_or_nothing_loss));
        m_sounds.Add(SoundFX.JackpotDoubleOrNothingPrompt, new SoundData(m_double_or_nothing_prompt));
        m_sounds.Add(SoundFX.HauntedBackground, new SoundData(m_haunted_background));
        m_sounds.Add(SoundFX.HauntedFullMoonTransitionIn, new SoundData(m_haunted_full_moon_transition_in));
        m_sounds.Add(SoundFX.HauntedFullMoonTransitionOut, new SoundData(m_haunted_full_moon_transition_out));
        m_sounds.Add(SoundFX.HauntedNormalGutter, new SoundData(m_haunted_normal_gutter));
        m_sounds.Add(SoundFX.HauntedRareGutter, new SoundData(m_haunted_rare_gutter));
        m_sounds.Add(SoundFX.HauntedWelcomeBack, new SoundData(m_haunted_welcome_back));
        m_sounds.Add(SoundFX.HauntedNormalCollect, new SoundData(m_haunted_normal_collect));
        m_sounds.Add(SoundFX.RareSpawn, new SoundData(m_rare_spawn));
        m_sounds.Add(SoundFX.HauntedShakeEffect, new SoundData(m_haunted_shake_effect));
        m_sounds.Add(SoundFX.ScratchOffIntro, new SoundData(m_scratch_off_intro));
        m_sounds.Add(SoundFX.ScratchOffBackground, new SoundData(m_scratch_off_background));
        m_sounds.Add(SoundFX.ScratchOffFieldReveal, new SoundData(m_scratch_off_field_reveal));
        m_sounds.Add(SoundFX.ScratchOffFieldMultiply, new SoundData(m_scratch_off_field_multiply));
        m_sounds.Add(SoundFX.ScratchOffFieldHide, new SoundData(m_scratch_off_field_hide));
        m_sounds.Add(SoundFX.ScratchOffFieldRattle, new SoundData(m_scratch_off_field_rattle));
        m_sounds.Add(SoundFX.ScratchOffFieldObjectIdle, new SoundData(m_scratch_off_field_object_idle));
        m_sounds.Add(SoundFX.ScratchOffFieldObjectTapped1, new SoundData(m_scratch_off_field_object_tapped_1));
        m_sounds.Add(SoundFX.ScratchOffFieldObjectTapped2, new SoundData(m_scratch_off_field_object_tapped_2));
        m_sounds.Add(SoundFX.ScratchOffFieldObjectTapped3, new SoundData(m_scratch_off_field_object_tapped_3));
        m_sounds.Add(SoundFX.ScratchOffFieldObjectTapped4, new SoundData(m_scratch_off_field_object_tapped_4));
        m_sounds.Add(SoundFX.ScratchOffFieldObjectTaunt, new SoundData(m_scratch_off_field_object_taunt));
        m_sounds.Add(SoundFX.ScratchOffFieldObjectCollection, new SoundData(m_scratch_off_field_object_collection));
        m_sounds.Add(SoundFX.ScratchOffShuffle, new SoundData(m_scratch_off_shuffle));
        m_sounds.Add(SoundFX.ScratchOffChestLevelUp, new SoundData(m_scratch_off_chest_level_up));
        m_sounds.Add(SoundFX.ScratchOffLowLevelChestOpen, new SoundData(m_scratch_off_low_level_chest_open));
        m_sounds.Add(SoundFX.ScratchOffMaxLevelChestOpen, new SoundData(m_scratch_off_max_level_chest_open));
        m_sounds.Add(SoundFX.ScratchOffChestSpawn, new SoundData(m_scratch_off_chest_spawn));
        m_sounds.Add(SoundFX.ScratchOffRewardSequence, new SoundData(m_scratch_off_reward_sequence));
        m_sounds.Add(SoundFX.ScratchOffBarFill, new SoundData(m_scratch_off_bar_fill));
        m_sounds.Add(SoundFX.BarriersDown, new SoundData(m_barriers_down));
        m_sounds.Add(SoundFX.FrostChestOpen, new SoundData(m_frost_chest_open));

        // Added with a null clip so the key exists. try_load_sound_data sees the null clip and
        // loads the real one through m_seasonal_07_prize_spawn_loader.
        m_sounds.Add(SoundFX.Seasonal07PrizeSpawn, new SoundData(null));

        // Sweepstakes
        m_sounds.Add(SoundFX.SweepstakesMusic, new SoundData(m_sweepstakes_music));
        m_sounds.Add(SoundFX.SweepstakesDrawingAnticipation, new SoundData(m_sweepstakes_drawing_anticipation));
        m_sounds.Add(SoundFX.SweepstakesTicketsTumbling, new SoundData(m_sweepstakes_tickets_tumbling));
        m_sounds.Add(SoundFX.SweepstakesRevealWinner, new SoundData(m_sweepstakes_reveal_winner));
        m_sounds.Add(SoundFX.SweepstakesRevealWinnerPlayer, new SoundData(m_sweepstakes_reveal_winner_player));
        m_sounds.Add(SoundFX.SweepstakesTicketEarned, new SoundData(m_sweepstakes_ticket_earned));
        m_sounds.Add(SoundFX.SweepstakesTicketFlyoff, new SoundData(m_sweepstakes_ticket_flyoff));
    }

    /// <summary>
    /// Plays a described effect using one type from its list. Overlap applies only to one-shots,
    /// and looping sounds go to the channel pool.
    /// </summary>
    public void play_sfx(SerializableSoundData sound_data, bool stop_all = false)
    {
        if (sound_data == null || sound_data.PossibleSoundTypes.Count == 0)
        {
            return;
        }

        if (!sound_data.IsLooping)
        {
            play_sfx(sound_data.SoundFX, sound_data.Delay, sound_data.Volume, stop_all, sound_data.Overlap);
        }
        else
        {
            play_sfx_looping(sound_data.SoundFX, sound_data.Delay, sound_data.Volume, stop_all);
        }
    }

    /// <summary>
    /// Turns a loader's prefab into SoundData by taking the clip of the first AudioSource on the
    /// prefab or its children. Returns null when the loader, the loaded prefab or the AudioSource
    /// is missing.
    /// </summary>
    private SoundData load_sound_data(ResourceLoader resource_loader)
    {
        AudioSource sound_source = null;

        if (resource_loader == null)
        {
            return null;
        }

        GameObject sound_fx_prefab = resource_loader.load();

        if (sound_fx_prefab != null)
        {
            sound_source = sound_fx_prefab.GetComponentInChildren<AudioSource>();
        }

        if (sound_source == null)
        {
            return null;
        }

        // A SoundData is built even when the AudioSource has no clip, so the result can carry a
        // null clip.
        return new SoundData(sound_source.clip);
    }

    /// <summary>
    /// Returns the mapped data when it has a clip. Otherwise only Seasonal07PrizeSpawn has a
    /// fallback, loading through its ResourceLoader. Any other key that is absent or has a null
    /// clip gives null, and the caller plays nothing.
    /// </summary>
    private SoundData try_load_sound_data(SoundFX sound)
    {
        SoundData sound_data;

        // Check for the clip in our mappings
        if (m_sounds.TryGetValue(sound, out sound_data) && sound_data.Clip != null)
        {
            return sound_data;
        }
        
        switch (sound)
        {
            case SoundFX.Seasonal07PrizeSpawn:
                sound_data = load_sound_data(m_seasonal_07_prize_spawn_loader);
                break;

            default:
                return null;
        }

        // After a failed load the null-clip entry stays in the table, so the next request tries
        // the loader again.
        if (sound_data == null)
        {
            return null;
        }

        // Cache off the loaded sound
        m_sounds[sound] = sound_data;

        // The write above replaces the null-clip entry, so later calls return from the first check
        // without loading again.
        return sound_data;
    }

    /// <summary>
    /// Plays a one-shot on the shared source. Nothing plays when the sound has no clip or when the
    /// master volume is about 0; the volume argument itself is not checked. Unless allow_overlap is
    /// set, a sound that is_playing reports as busy is skipped.
    /// </summary>
    public void play_sfx(SoundFX sound_to_play, float delay = 0f, float volume = 1f, bool stop_all = false, bool allow_overlap = false, float pitch = 1f)
    {
        SoundData sound_data = try_load_sound_data(sound_to_play);
        if (sound_data == null)
        {
            return;
        }

        if (Mathf.Approximately(MasterVolume, 0f))
        {
            return;
        }

        // A delayed call re-enters with delay 0, so the clip, the master volume and the overlap
        // rule are all checked when it fires, not now.
        if (delay > 0f)
        {
            GameHelper.wait_to_call(this, () =>
                {
                    play_sfx(sound_to_play, 0f, volume, stop_all, allow_overlap, pitch);
                }, delay);
        }
        else if (allow_overlap || !is_playing(sound_to_play))
        {
            // stop_all cuts only what the shared source is playing; pooled looping channels keep
            // going.
            if (stop_all)
            {
                s_audio_source.Stop();
            }

            // Pitch is set on the shared source and applies to every one-shot it plays until the
            // next call sets it. For that reason each call passes its own pitch, 1 by default.
            s_audio_source.pitch = pitch;
            s_audio_source.PlayOneShot(sound_data.Clip, volume);
            // Recorded so that is_playing treats the sound as busy for one clip length from now.
            sound_data.LastPlayTime = Time.time;
        }
    }

    /// <summary>
    /// Starts a sound on a free pooled channel at MasterVolume * volume_scale, for example 0.7 *
    /// 0.5 = 0.35. Nothing happens when there is no clip, when the product is about 0, or when
    /// is_playing already reports the sound.
    /// </summary>
    public void play_sfx_looping(SoundFX sound_to_play, float delay = 0f, float volume_scale = 1f, bool stop_all = false)
    {
        SoundData sound_data = try_load_sound_data(sound_to_play);
        if (sound_data == null)
        {
            return;
        }

        float volume = MasterVolume * volume_scale;

        if (Mathf.Approximately(volume, 0f))
        {
            return;
        }

        if (delay > 0f)
        {
            GameHelper.wait_to_call(this, () => 
            {
                // The delayed call passes the original scale, so the master volume is applied
                // once when it runs.
                play_sfx_looping(sound_to_play, 0f, volume_scale, stop_all);
            }, delay);

            return;
        }

        if (is_playing(sound_to_play))
        {
            return;
        }

        // As in play_sfx, this stops only the shared one-shot source and leaves other channels
        // playing.
        if (stop_all)
        {
            s_audio_source.Stop();
        }
        
        //use an available source
        for (int i = 0; i < s_audio_channels.Count; i++)
        {
            // A channel counts as free only by its tag. A channel whose clip has ended keeps its
            // tag until a stop call clears it, and this loop does not take it.
            if (s_audio_channels[i].Second == SoundFX.None)
            {
                s_audio_channels[i].First.volume = volume;
                s_audio_channels[i].First.clip = sound_data.Clip;
                s_audio_channels[i].Second = sound_to_play;
                s_audio_channels[i].First.Play();

                return;
            }
        }

        //make a new one if one isnt available
        create_audio_source();
        // The new channel is last in the list, so it gets the sound when no channel was free.
        int new_index = s_audio_channels.Count - 1;
        s_audio_channels[new_index].First.volume = volume;
        s_audio_channels[new_index].First.clip = sound_data.Clip;
        s_audio_channels[new_index].Second = sound_to_play;
        s_audio_channels[new_index].First.Play();
    }

    //stop all sounds
    public void stop_all_sound_fx(bool fade_out = false)
    {
        // Without a fade, every channel is stopped and retagged None at once, but each channel
        // keeps its clip assigned.
        if (!fade_out)
        {
            s_audio_source.Stop();
            foreach (Utility.Pair<AudioSource, SoundFX> audio_channel in s_audio_channels)
            {
                audio_channel.First.Stop();
                audio_channel.Second = SoundFX.None;
            }
        }
        else
        {
            // With a fade, tags stay set until each channel's fade ends. Meanwhile is_playing can
            // still report those sounds and those channels are not reused. The shared source gets
            // the master volume back after its fade.
            StartCoroutine(fade_out_shared_source_coroutine());
            foreach (Utility.Pair<AudioSource, SoundFX> audio_channel in s_audio_channels)
            {
                StartCoroutine(fade_out_channel_coroutine(audio_channel));
            }
        }
    }

    /// <summary>
    /// Stops the first channel holding this sound. With fade_out, every matching channel is faded
    /// instead, and their tags are cleared when the fade ends.
    /// </summary>
    public void stop_sfx_looping(SoundFX sound_to_stop, bool fade_out = false)
    {
        foreach (Utility.Pair<AudioSource, SoundFX> audio_channel in s_audio_channels)
        {
            if (audio_channel.Second == sound_to_stop)
            { 
                if (!fade_out)
                {
                    audio_channel.First.Stop();
                    // The clip is cleared here, as the fade path also does at its end;
                    // stop_all_sound_fx without a fade leaves it assigned.
                    audio_channel.First.clip = null;
                    audio_channel.Second = SoundFX.None;
                    return;
                }
                else
                {
                    StartCoroutine(fade_out_channel_coroutine(audio_channel));
                }
            }
        }
    }

    /// <summary>
    /// Fades a source to silence over m_looping_fx_fade_out_duration, then stops it and clears its
    /// clip. A duration of 0 or less does all of this at once. Restoring the volume or the tag is
    /// left to the caller.
    /// </summary>
    private IEnumerator fade_out_coroutine(AudioSource source)
    {
        float time_start = Time.time;
        float time_normalized = 0f;
        float volume_start = source.volume;

        if (m_looping_fx_fade_out_duration <= 0f)
        {
            source.volume = 0f;
            source.Stop();
            source.clip = null;

            yield break;
        }

        // The loop ends only when the lerp lands on 0. Mathf.Lerp clamps its factor to the range 0
        // to 1, so this needs the curve to evaluate to 1 or more. A source already at volume 0
        // skips the loop.
        while (source.volume > 0f)
        {
            yield return new WaitForFixedUpdate();

            // Mathf.Max keeps the time from running backward. With a 0.5 second duration and 0.25
            // seconds elapsed, time_normalized is 0.5, and a linear curve then gives half the
            // start volume.
            time_normalized = Mathf.Max(time_normalized, (Time.time - time_start) / m_looping_fx_fade_out_duration);

            source.volume = Mathf.Lerp(volume_start, 0f, m_looping_fx_fade_out_curve.Evaluate(time_normalized));
        }

        source.volume = 0f;
        source.Stop();
        source.clip = null;
    }

    /// <summary>
    /// Waiting on the nested coroutine means the volume is restored only after the fade ends.
    /// Without the restore, later one-shots would play at volume 0.
    /// </summary>
    private IEnumerator fade_out_shared_source_coroutine()
    {
        yield return StartCoroutine(fade_out_coroutine(s_audio_source));
        s_audio_source.volume = m_volume;
    }

    private IEnumerator fade_out_channel_coroutine(Utility.Pair<AudioSource, SoundFX> audio_channel)
    {
        yield return StartCoroutine(fade_out_coroutine(audio_channel.First));
        // The tag clears only after the fade, so the channel is not handed to another sound while
        // it is still fading.
        audio_channel.Second = SoundFX.None;
    }

    /// <summary>
    /// Returns a length in seconds from the table only, without the loader. Seasonal07PrizeSpawn
    /// reports 0 until a play call has loaded it, and so does any key with a null clip.
    /// </summary>
    public float get_audio_clip_length(SoundFX sound_to_play)
    {
        SoundData sound_data;

        if (!m_sounds.TryGetValue(sound_to_play, out sound_data) || sound_data.Clip == null)
        {
            return 0f;
        }

        return sound_data.Clip.length;
    }

    //check if a sound is playing
    public bool is_playing(SoundFX sound_to_check)
    {
        // A sound is busy when a pooled channel tagged with it is playing, or when a one-shot of
        // it started less than one clip length ago. With a 2 second clip played at time 10, this
        // stays true until time 12. Stopping the shared source does not move LastPlayTime, so the
        // window still counts after a stop. Only the table is used, so an unloaded lazy sound
        // reports false.
        SoundData sound_data;
        if (!m_sounds.TryGetValue(sound_to_check, out sound_data) || sound_data.Clip == null)
        {
            return false;
        }

        //Checks whether this sound has an audio channel attached
        foreach (Utility.Pair<AudioSource, SoundFX> audio_channel in s_audio_channels)
        {
            if (audio_channel.Second == sound_to_check && audio_channel.First.isPlaying)
            {
                return true;
            }
        }

        //The sound can be played from the AudioSource on this object instead
        return Time.time < (sound_data.LastPlayTime + sound_data.Clip.length);
    }

    /// <summary>
    /// Forwards every play field. FadeOut and StopDelay are used only by
    /// stop_music(SerializableMusicData).
    /// </summary>
    public void play_music(SerializableMusicData music_data)
    {
        play_music(music_data.Music, music_data.FadeIn, music_data.Volume, music_data.Delay, music_data.Loop, music_data.CanOverlap, music_data.CrossfadeIn);
    }

    //play a music
    public void play_music(SoundFX sound, bool fade_in = false, float volume = 1f, float delay = 0f, bool loop = true, bool can_overlap = false, bool with_crossfade = false)
    {
        // Plays music on the dedicated source and moves it toward MasterVolume * volume, for
        // example 0.7 * 0.8 = 0.56. Replacing a different playing clip raises the override event,
        // with_crossfade fades the old track out first, and delay postpones the call. The same
        // clip already playing is left alone unless can_overlap is set.
        SoundData sound_data = try_load_sound_data(sound);
        if (sound_data == null)
        {
            return;
        }

        if (m_music_source.isPlaying && m_music_source.clip != sound_data.Clip)
        {
            // The flag and event are raised even without crossfade, and before any delay, on each
            // call that finds a different clip on the source.
            s_music_is_overriding = true;
            if (on_music_overridden_event != null)
            {
                on_music_overridden_event();
            }

            if (with_crossfade)
            {
                stop_music(true);
                GameHelper.wait_to_call(this, () => 
                {
                    // The replay is scheduled for the end of the fade-out, and the fade time is
                    // subtracted from the delay. With delay 1.5 and a 1 second fade, it fires
                    // after 1 second and then waits 0.5 more; a delay at or under the fade plays
                    // as soon as the fade ends. Crossfade is passed as false so the replay does
                    // not fade out again.
                    play_music(sound, fade_in, volume, delay - m_music_fade_out_duration, loop, can_overlap, false);
                }, m_music_fade_out_duration);

                return;
            }
        }

        // The delayed call keeps with_crossfade, so the override check runs again when it fires,
        // against whatever is playing at that time.
        if (delay > 0f)
        {
            GameHelper.wait_to_call(this, () => 
            {
                play_music(sound, fade_in, volume, 0f, loop, can_overlap, with_crossfade);
            }, delay);

            return;
        }

        if (m_music_source.isPlaying && m_music_source.clip == sound_data.Clip && !can_overlap)
        {
            return;
        }
        m_music_source.loop = loop;

        AudioClip clip_to_play = sound_data.Clip;
        if (clip_to_play == null)
        {
            return;
        }

        m_music_source.clip = clip_to_play;

        // Only Stopped or Paused music starts from silence; a track replaced during play fades
        // from the current volume.
        if (fade_in && (m_music_state == MusicState.Stopped || m_music_state == MusicState.Paused))
        {
            m_music_source.volume = 0f;
        }

        // A paused source is not playing, so paused music starts over from time 0 instead of
        // resuming.
        if (!m_music_source.isPlaying)
        {
            m_music_source.time = 0f;
            m_music_source.Play();
        }

        // When the state is already Playing, the transition jumps straight to the target volume.
        // So fade_in animates only from Stopped, Paused or one of the other transitional states.
        StartCoroutine(transition_music_coroutine(MusicState.FadingIn, MusicState.Playing, MasterVolume * volume, fade_in ? m_music_fade_in_duration : 0f, m_music_fade_in_curve));
    }

    /// <summary>
    /// Stops the cue's music only when that clip is the one playing.
    /// </summary>
    public void stop_music(SerializableMusicData music_data)
    {
        stop_music(music_data.Music, music_data.FadeOut, music_data.StopDelay);
    }

    //stop a music
    public float stop_music(SoundFX sound, bool fade_out = false, float delay = 0f)
    {
        // Stops the music only when this sound's clip is on the music source and playing;
        // otherwise it returns 0 and changes nothing. Only the table is checked, so a lazy sound
        // that has never been loaded returns 0.
        SoundData sound_data;

        if (!m_sounds.TryGetValue(sound, out sound_data) || sound_data.Clip == null)
        {
            return 0f;
        }

        if (!m_music_source.isPlaying || m_music_source.clip != sound_data.Clip)
        {
            return 0f;
        }

        return stop_music(fade_out, delay);
    }

    /// <summary>
    /// Stops whatever is on the music source and returns the seconds until it is silent.
    /// </summary>
    public float stop_music(bool fade_out = false, float delay = 0f)
    {
        if (delay > 0f)
        {
            GameHelper.wait_to_call(this, () =>
            {
                stop_music(fade_out);
            }, delay);
            
            // The total expected time is returned at once; delay 2 with a 1.5 second fade gives
            // 3.5. The scheduled call uses this overload, which has no clip check, so whatever is
            // on the music source when it fires is stopped.
            return delay + (fade_out ? m_music_fade_out_duration : 0f);
        }

        // Music that is already stopped returns 0 without starting a transition.
        if (m_music_state == MusicState.Stopped)
        {
            return 0f;
        }

        // Targets volume 0. Reaching Stopped stops the source and can fire
        // on_overriding_music_stopped_event.
        StartCoroutine(transition_music_coroutine(MusicState.FadingOut, MusicState.Stopped, 0f, fade_out ? m_music_fade_out_duration : 0f, m_music_fade_out_curve));

        return fade_out ? m_music_fade_out_duration : 0f;
    }

    /// <summary>
    /// Fades the music to 0 and pauses the source. The volume then stays at 0 until play_music or
    /// the MasterVolume setter changes it. Music that is Stopped or already Paused is left alone.
    /// </summary>
    public void pause_music(bool fade_out = false, float delay = 0f)
    {
        if (delay > 0f)
        {
            GameHelper.wait_to_call(this, () =>
            {
                pause_music(fade_out);
            }, delay);

            return;
        }

        if (m_music_state == MusicState.Stopped || m_music_state == MusicState.Paused)
        {
            return;
        }

        StartCoroutine(transition_music_coroutine(MusicState.FadingOut, MusicState.Paused, 0f, fade_out ? m_music_fade_out_duration : 0f, m_music_fade_out_curve));
    }

    /// <summary>
    /// Lowers the music to a fraction of its current volume. Only Playing, FadingIn or Lifting
    /// music is ducked; the listed states return.
    /// </summary>
    public void duck_music(float delay = 0f)
    {
        if (delay > 0f)
        {
            GameHelper.wait_to_call(this, () =>
            {
                duck_music();
            }, delay);

            return;
        }

        switch (m_music_state)
        {
            case MusicState.Stopped:
            case MusicState.Paused:
            case MusicState.FadingOut:
            case MusicState.Ducking:
            case MusicState.Ducked:
                return;
        }
        
        // The target comes from the current volume, for example 0.56 * 0.3 = 0.168. From FadingIn
        // or Lifting the current value is mid-transition, so the target scales that partial
        // volume.
        float volume = m_music_source.volume * m_music_ducked_modifier;

        StartCoroutine(transition_music_coroutine(MusicState.Ducking, MusicState.Ducked, volume, m_music_ducking_duration, m_music_ducking_curve));
    }

    /// <summary>
    /// Raises ducked music back up by undoing the duck ratio, and ends in the Playing state.
    /// </summary>
    public void lift_music(float delay = 0f)
    {
        if (delay > 0f)
        {
            GameHelper.wait_to_call(this, () =>
            {
                lift_music();
            }, delay);

            return;
        }

        // Lifting only goes on from Ducked or Ducking. A music that was never ducked is
        // not raised.
        switch (m_music_state)
        {
            case MusicState.Stopped:
            case MusicState.FadingOut:
            case MusicState.Playing:
            case MusicState.Paused:
            case MusicState.FadingIn:
            case MusicState.Lifting:
                return;
        }
        
        // Divides by the ducked modifier, for example 0.168 / 0.3 = 0.56. From Ducking the current
        // volume is mid-fade, so the target depends on when the call comes.
        float volume = m_music_source.volume / m_music_ducked_modifier;

        StartCoroutine(transition_music_coroutine(MusicState.Lifting, MusicState.Playing, volume, m_music_lifting_duration, m_music_lifting_curve));
    }

    /// <summary>
    /// Applies the side effects of the state just reached; the other states need no change to the
    /// source.
    /// </summary>
    private void update_music_source_from_state()
    {
        switch (m_music_state)
        {
            case MusicState.Stopped:
                m_music_source.Stop();

                // The flag is cleared right after this, whether or not anyone is subscribed, so
                // the event fires only once per override.
                if (s_music_is_overriding && on_overriding_music_stopped_event != null)
                {
                    on_overriding_music_stopped_event();
                }

                s_music_is_overriding = false;

                break;

            case MusicState.Paused:
                m_music_source.Pause();
                break;
        }
    }

    /// <summary>
    /// Moves the music volume from its current value to volume_end along the curve over duration.
    /// The state is state_start during the fade and state_end after it, and the end state is then
    /// applied to the source. Each transition takes a new id, and an older one still running exits
    /// at its next step without touching volume or state.
    /// </summary>
    private IEnumerator transition_music_coroutine(MusicState state_start, MusicState state_end, float volume_end, float duration, AnimationCurve transition_curve)
    {
        // The id is raised even on the immediate path below, so an instant change also cancels a
        // fade in progress.
        ++m_music_transition_coroutine_id;
        int coroutine_id = m_music_transition_coroutine_id;

        float time_start = Time.time;
        float time_normalized = 0f;
        float volume_start = m_music_source.volume;

        // When the state is already the end state or there is no duration, the volume and state
        // are set at once.
        if (m_music_state == state_end || duration <= 0f)
        {
            m_music_source.volume = volume_end;
            m_music_state = state_end;
            update_music_source_from_state();

            yield break;
        }

        m_music_state = state_start;

        while (m_music_state == state_start)
        {
            yield return new WaitForFixedUpdate();

            // A newer transition has started, so volume and state are left to it.
            if (coroutine_id != m_music_transition_coroutine_id)
            {
                yield break;
            }

            // Time is measured from the start with Time.time. With duration 2 and 0.5 seconds
            // elapsed, the curve input is 0.25, and Mathf.Max keeps it from decreasing.
            time_normalized = Mathf.Max(time_normalized, (Time.time - time_start) / duration);

            m_music_source.volume = Mathf.Lerp(volume_start, volume_end, transition_curve.Evaluate(time_normalized));

            // The state change ends the loop, and the volume is then set exactly to volume_end
            // even if the curve stopped short of it.
            if (time_normalized >= 1f)
            {
                m_music_state = state_end;
            }
        }

        m_music_source.volume = volume_end;
        update_music_source_from_state();
    }

    /// <summary>
    /// Holds a clip together with the time it was last started as a one-shot, which is_playing
    /// reads.
    /// </summary>
    private class SoundData
    {
        public SoundData(AudioClip clip)
        {
            Clip = clip;
            
            if (clip != null)
            {
                // Starting at minus the clip length puts the end of the busy window, LastPlayTime
                // + length, at 0, so a sound that was never played is not reported as playing. A
                // null clip leaves LastPlayTime at 0.
                LastPlayTime = -clip.length;
            }
        }

        public AudioClip Clip { get; private set; }
        public float LastPlayTime { get; set; }
    }
}
