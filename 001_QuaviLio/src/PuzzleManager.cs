/*
 * Runs the puzzle-piece system for whichever machine is active. When a machine is set, it finds
 * the child ResourceLoader whose LoaderID matches the machine identifier and loads that
 * PuzzleBoardSet. It subscribes to the set's events and restores the bonus counters and mastery
 * count from save data. Set events are relayed to static events, usually after lock and completion
 * flags in NamedValueRegistry.Root are refreshed. Pieces are spawned into the machine with a
 * position, a downward velocity and a temporary rigidbody setting. State is saved before a global
 * save, on machine close, and before a new set replaces the current one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using UnityEngine;


/// <summary>
/// Many public members forward to m_current_puzzle_board_set without a null check, so they need
/// IsPuzzleSystemLoaded to be true first; init must also have run, because the named values and
/// loader array are created there.
/// </summary>
public class PuzzleManager : MonoBehaviourSingleton< PuzzleManager >
{
   /// <summary>
   /// Raised from spawn_puzzle_item with group id, item id, metrics id and spawn type, after the
   /// piece has been positioned but before its Rigidbody is looked up.
   /// </summary>
   public static event System.Action< string, string, string, PuzzleSpawnType > on_puzzle_piece_spawned_event = null;
   public static event System.Action                                             on_puzzle_system_unlocked_event         = null;
   /// <summary>
   /// Forwarded unchanged from the current board set by on_puzzle_board_completed_listener.
   /// </summary>
   public static event PuzzleBoard.OnPuzzleBoardCompletedDelegate                on_puzzle_board_completed_event         = null;
   public static event System.Action< string, string, string >                   on_puzzle_piece_created_event           = null;
   public static event System.Action< string, string, string >                   on_multi_puzzle_piece_created_event     = null;
   public static event PuzzleBoard.OnPuzzlePieceCollectedDelegate                on_puzzle_piece_collected_event         = null;
   public static event System.Action< string, string, string >                   on_puzzle_piece_guttered_event          = null;
   public static event System.Action< string, string >                           on_puzzle_piece_discarded_event         = null;

   /// <summary>
   /// The spawn reason travels to on_puzzle_piece_spawned_event and, via ToString, to the
   /// automation log.
   /// </summary>
   public enum PuzzleSpawnType
   {
      Normal = 0,
      SystemUnlocked,
      BoardUnlocked,
      TimerDone,
      TimerPaid,
      ImpulseSpawn,
      Reward,
      Cheat,
      MasteryCompletion,
      ScratchOff,
      RewardedChest
   }

   public bool  CanPurchaseImpulseSpawnWithDozerDollars { get; private set; }
   public bool  CanPurchaseImpulseSpawnWithAds          { get; private set; }
   /// <summary>
   /// True from a successful init_puzzle_board_set until unload_puzzle_board_set clears the field.
   /// </summary>
   public bool  IsPuzzleSystemLoaded                    { get { return m_current_puzzle_board_set != null; } }
   /// <summary>
   /// Compares the player level with the registry value, so it changes when
   /// patch_puzzle_requirement_data sets that value to 0; with an unlock level of 5, level 4 is
   /// locked and level 5 is not.
   /// </summary>
   public bool  IsPuzzleSystemLocked                    { get { return ( Progression.Instance.CurrentLevel < m_puzzle_system_unlock_level.value ); } }
   /// <summary>
   /// This and the following forwarding properties read the current set directly and need a loaded
   /// set.
   /// </summary>
   public int   CurrentNumBoards                        { get { return m_current_puzzle_board_set.NumBoards; } }
   public int   CurrentNumPiecesCollected               { get { return m_current_puzzle_board_set.NumPiecesCollected; } }
   public int   CurrentMaxNumPieces                     { get { return m_current_puzzle_board_set.MaxNumPieces; } }
   public int   CurrentNumBoardsCompleted               { get { return m_current_puzzle_board_set.NumBoardsCompleted; } }
   public int   CurrentNumBoardsCompletedIncludingRidePuzzles  { get { return m_current_puzzle_board_set.NumBoardsCompletedIncludingRidePuzzles; } }
   public bool  ArePiecesOnField                        { get { return m_current_puzzle_board_set.ArePiecesOnField; } }
   public bool  HasPiecesToSpawn                        { get { return m_current_puzzle_board_set.HasPiecesToSpawn; } }
   public int   SpawnCounter                            { get { return m_bonus_spawn_counter; } }
   public PuzzleBoardSet CurrentPuzzleBoardSet          { get { return m_current_puzzle_board_set; } }
   public int   TotalMasteryCount                       { get { return m_total_puzzle_mastery_count.value; } }

   /// <summary>
   /// For example, 6 boards with 6 completed (ride puzzles included) and nothing left to spawn
   /// gives true; any piece still to spawn gives false.
   /// </summary>
   public bool AreAllPuzzlesCompleted                   { get { return CurrentNumBoards == CurrentNumBoardsCompletedIncludingRidePuzzles && !HasPiecesToSpawn; } }

   /// <summary>
   /// These registry values are created in init under string keys on NamedValueRegistry.Root, where
   /// other code can read them by name.
   /// </summary>
   private NamedValueInt  m_puzzle_system_unlock_level;
   private NamedValueBool m_is_puzzle_system_locked;
   private NamedValueInt  m_total_puzzle_mastery_count;

   /// <summary>
   /// Serialized settings; validity_checks reports the three string and dialog fields when they are
   /// empty or invalid in the editor.
   /// </summary>
   [SerializeField]                 private RigidBodySetting m_spawn_puzzle_temporary_rigid_body_setting;
   [SerializeField]                 private string           m_first_puzzle_board;
   [SerializeField]                 private string           m_first_puzzle_item;
   [SerializeField]                 private ResourceID       m_mastery_popup_dialog;

   public const string ITEM_SYSTEM_IDENTIFIER = "Puzzle";

   /// <summary>
   /// Given to each spawned piece that has a Rigidbody, so it starts moving downward.
   /// </summary>
   private static readonly Vector3 PUZZLE_ITEM_SPAWN_VELOCITY = new Vector3( 0f, -1.15f, 0f );

   /// <summary>
   /// A guttered bonus-board piece sets the counter to half the stored limit; with a limit of 20
   /// the counter becomes 10.
   /// </summary>
   private const float      ON_RIDE_PIECE_GUTTERED_BONUS_COUNTER_MULTIPLIER      = 0.5f;
   /// <summary>
   /// Each collected bonus-board piece raises the stored limit by this amount, so a limit of 20
   /// becomes 22.
   /// </summary>
   private const int        ON_RIDE_PIECE_COLLECTED_BONUS_COUNTER_LIMIT_INCREMENT  = 2;

   private const float      GOOGLE_PLAY_FIRST_PUZZLE_UPDATE_VERSION             = 3.2f;
   private const float      IPHONE_FIRST_PUZZLE_UPDATE_VERSION                  = 9.1f;
   private const float      IPAD_FIRST_PUZZLE_UPDATE_VERSION                    = 5f;

   private const string     PUZZLES_SAVED_SAVE_KEY                              = "puzzles_saved";
   /// <summary>
   /// Keys for the three ints that save writes and load reads back.
   /// </summary>
   private const string     BONUS_SPAWN_COUNTER_SAVE_KEY                        = "Puzzle.bonus_spawn_counter";
   private const string     BONUS_SPAWN_COUNTER_LIMIT_SAVE_KEY                  = "Puzzle.bonus_spawn_counter_limit";
   private const string     TOTAL_MASTERY_COUNT_SAVE_KEY                        = "Puzzle.TotalMasteryCount";
   public  const int        BONUS_SPAWN_COUNTER_LIMIT_DEFAULT                   = 20;
   /// <summary>
   /// After a counter-driven spawn, a counter at or above 20 drops to 15; should_spawn_bonus_piece
   /// then reaches 20 again on its fifth call (16, 17, 18, 19, 20).
   /// </summary>
   private const int        BONUS_SPAWN_COUNTER_RESET_ON_PUZZLE_COLLECT         = 15;

   /// <summary>
   /// The spawn x is drawn from -0.3 to 0.3 and replaces the anchor's x instead of offsetting it.
   /// </summary>
   private const float      PUZZLE_ITEM_SPAWN_RANGE_MAGNITUDE_X                 = 0.3f;
   /// <summary>
   /// Ride pieces spawn 2.5 higher and 0.2 further back in z than other pieces.
   /// </summary>
   private const float      RIDE_PUZZLE_SPAWN_POS_MODIFIER_Y                    = 2.5f;
   private const float      RIDE_PUZZLE_SPAWN_POS_MODIFIER_Z                    = -0.2f;
   /// <summary>
   /// Passed as the duration of the temporary rigidbody setting applied at spawn.
   /// </summary>
   private const float      PRIZE_ITEM_FREEZE_ROTATION_DURATION                 = 1f;

   /// <summary>
   /// Filled only by build_legacy_id_identifier_dictionary; it stays null until then, and
   /// get_board_identifier_from_legacy_id dereferences it.
   /// </summary>
   private Dictionary< int, string >   m_legacy_id_board_identifier_dictionary;

   /// <summary>
   /// Increased once per should_spawn_bonus_piece call; it is reset by that method, by
   /// counter-driven spawns and by gutters.
   /// </summary>
   private int m_bonus_spawn_counter;
   /// <summary>
   /// Restored in load with a default of 20, raised on bonus-board collects, scaled on gutters, and
   /// written back in save.
   /// </summary>
   private int m_bonus_spawn_counter_limit;

   private PuzzleBoardSet     m_current_puzzle_board_set;
  
   /// <summary>
   /// Collected once in init; get_board_set searches this array, so init must run before any
   /// machine is set.
   /// </summary>
   private ResourceLoader[]   m_puzzle_set_loaders;
   /// <summary>
   /// Recorded by get_board_set when a load succeeds, so unload_puzzle_board_set can release
   /// exactly that loader.
   /// </summary>
   private ResourceLoader     m_current_puzzle_board_set_loader;

   /// <summary>
   /// Set to true when the system is locked or has nothing to spawn, unless every puzzle is
   /// completed.
   /// </summary>
   private NamedValueBool     m_is_puzzle_purchase_locked;

   private NamedValueBool     m_are_all_puzzles_completed;


   /// <summary>
   /// Timed with StopwatchHelper; registers the shared named values, then hooks the level, machine
   /// and save events.
   /// </summary>
   public void init()
   {
      StopwatchHelper.Start( string.Empty );

      // The unlock level comes from an AB variable; patch_puzzle_requirement_data may later force
      // it to 0.
      this.m_puzzle_system_unlock_level = NamedValueRegistry.Root.set_int( "PuzzleSystemUnlockLevel", ABVariables.PUZZLE_UNLOCK_LEVEL.Value );
      // This must come after the previous line, because IsPuzzleSystemLocked reads
      // m_puzzle_system_unlock_level.
      this.m_is_puzzle_system_locked    = NamedValueRegistry.Root.set_bool( "PuzzleManager.IsPuzzleSystemLocked", IsPuzzleSystemLocked );
      this.m_is_puzzle_purchase_locked  = NamedValueRegistry.Root.set_bool( "PuzzleManager.CanPurchasePuzzlePiece", true );
      this.m_are_all_puzzles_completed  = NamedValueRegistry.Root.set_bool( "PuzzleManager.AreAllPuzzlesComplete", false );
      this.m_total_puzzle_mastery_count = NamedValueRegistry.Root.set_int("PuzzleManager.TotalMasteryCount", 0);
 
      // The level listener is needed only while locked; on_level_change_listener removes itself
      // once the unlock happens.
      if ( Progression.Instance.CurrentLevel < m_puzzle_system_unlock_level.value )
      {
         Progression.on_level_change_event += on_level_change_listener;
      }

      // get only the Loaders as not to create an issue where we have to unload the board
      this.m_puzzle_set_loaders = GetComponentsInChildren< ResourceLoader >();

      MachineProxy.on_post_machine_set_event += on_post_machine_set_listener;
      MachineProxy.on_machine_close_event += on_machine_close_listener;
      Main.on_before_save_event += on_before_save_listener;

      StopwatchHelper.Stop( string.Empty );
   }

   [Conditional( "UNITY_EDITOR" )]
   private void validity_checks()
   {
      if ( string.IsNullOrEmpty( this.m_first_puzzle_board ) )
      {
         Debug.LogError( "PuzzleManager: m_first_puzzle_board is invalid!", this );
      }

      if ( string.IsNullOrEmpty( this.m_first_puzzle_item ) )
      {
         Debug.LogError( "PuzzleManager: m_first_puzzle_item is invalid!", this );
      }

      if ( this.m_mastery_popup_dialog == null || this.m_mastery_popup_dialog.IsValid == false )
      {
         Debug.LogError( "PuzzleManager: m_mastery_popup_dialog is invalid!", this );
      }
   }
   
   
   /// <summary>
   /// The completed flag is written first because the purchase lock reads it; for example,
   /// unlocked, nothing to spawn and all completed gives a purchase lock of false.
   /// </summary>
   private void update_puzzle_lock_states()
   {
      m_are_all_puzzles_completed.set_value( AreAllPuzzlesCompleted );
      m_is_puzzle_purchase_locked.set_value( ( IsPuzzleSystemLocked || !HasPiecesToSpawn ) && !m_are_all_puzzles_completed.get_value() );
   }

   
   private void on_post_machine_set_listener( Machine machine, string load_type )
   {
      init_puzzle_board_set( machine );
   }

   
   /// <summary>
   /// Saving must happen before unloading, because save returns early once the current set is null.
   /// </summary>
   private void on_machine_close_listener()
   {
      if ( m_current_puzzle_board_set != null )
      {
         save();
         unload_puzzle_board_set();
      }
   }

   
   /// <summary>
   /// The previous set is saved and unloaded first, so its counters are written under the shared
   /// keys before the new set's values are read back.
   /// </summary>
   public void init_puzzle_board_set( Machine machine )
   {
      if ( m_current_puzzle_board_set != null )
      {
         save();
         unload_puzzle_board_set();
      }

      // This lookup also loads the loader's GameObject and records the loader as the current one.
      PuzzleBoardSet _puzzle_board_set = get_board_set( machine.Identifier );

      // If no loader matches the machine, or loading fails, the manager is left with no set
      // loaded.
      if ( _puzzle_board_set == null )
      {
         return;
      }

      if ( _puzzle_board_set == m_current_puzzle_board_set )
      {
         return;
      }

      // The new set is initialized before subscriptions, and load runs last, because load reads
      // the set and may reset its boards.
      _puzzle_board_set.init();

      m_current_puzzle_board_set = _puzzle_board_set;

      m_current_puzzle_board_set.on_puzzle_board_completed_event       += on_puzzle_board_completed_listener;
      // The static UI hiding event is tied to the lifetime of the current set and is removed again
      // in unload_puzzle_board_set.
      PuzzleBoardUI.on_puzzle_board_hiding_event                       += on_puzzle_board_hiding_listener;
      m_current_puzzle_board_set.on_puzzle_piece_created_event         += on_puzzle_piece_created_listener;
      m_current_puzzle_board_set.on_multi_puzzle_piece_created_event   += on_multi_puzzle_piece_spawned_listener;
      m_current_puzzle_board_set.on_puzzle_piece_collected_event       += on_puzzle_piece_collected_listener;
      m_current_puzzle_board_set.on_puzzle_piece_guttered_event        += on_puzzle_piece_guttered_listener;
      m_current_puzzle_board_set.on_puzzle_piece_discarded_event       += on_puzzle_piece_discarded_listener;
      

      load();
   }
   

   /// <summary>
   /// Releases the loader first, then detaches every handler added in init_puzzle_board_set, using
   /// the still-held set reference.
   /// </summary>
   private void unload_puzzle_board_set()
   {
      if ( m_current_puzzle_board_set == null )
      {
         return;
      }

      if ( m_current_puzzle_board_set_loader != null )
      {
         m_current_puzzle_board_set_loader.unload();
         m_current_puzzle_board_set_loader = null;
      }

      m_current_puzzle_board_set.on_puzzle_board_completed_event       -= on_puzzle_board_completed_listener;
      PuzzleBoardUI.on_puzzle_board_hiding_event                       -= on_puzzle_board_hiding_listener;
      m_current_puzzle_board_set.on_puzzle_piece_created_event         -= on_puzzle_piece_created_listener;
      m_current_puzzle_board_set.on_multi_puzzle_piece_created_event   -= on_multi_puzzle_piece_spawned_listener;
      m_current_puzzle_board_set.on_puzzle_piece_collected_event       -= on_puzzle_piece_collected_listener;
      m_current_puzzle_board_set.on_puzzle_piece_guttered_event        -= on_puzzle_piece_guttered_listener;
      m_current_puzzle_board_set.on_puzzle_piece_discarded_event       -= on_puzzle_piece_discarded_listener;

      m_current_puzzle_board_set = null;
   }

   // this is used for displaying puzzle and ride pieces in smoothie bar currently
   public ItemCollectable create_item( string group_id, string item_id, bool display_only = false )
   {
      PuzzleBoard board = get_board( group_id );

      if ( board != null )
      {
         return board.create_item( item_id, display_only );
      }

      return null;
   }

   public ItemCollectable get_next_puzzle_prefab()
   {
      // Passes true where spawn_next_puzzle_item passes false; here only the returned item is used
      // and nothing is spawned.
      return m_current_puzzle_board_set.get_next_puzzle_item( true );
   }
   
   public void spawn_next_puzzle_item( PuzzleSpawnType spawn_type = PuzzleSpawnType.Normal )
   {
      ItemCollectable puzzle_item = m_current_puzzle_board_set.get_next_puzzle_item( false );

      if ( puzzle_item != null )
      {
         // The as cast gives null for a non-puzzle item, which spawn_puzzle_item ignores.
         spawn_puzzle_item( ( puzzle_item as ItemTypePuzzle ), spawn_type );
      }
   }

   /// <summary>
   /// Returns false without touching the counter while a piece is on the field or the system is
   /// locked. Otherwise it first asks the set for a regular piece, and only if there is none does
   /// it count toward a bonus piece.
   /// </summary>
   public bool try_to_spawn_item_via_counter()
   {
      if ( ArePiecesOnField || IsPuzzleSystemLocked )
      {
         return false;
      }

      ItemCollectable item_to_spawn = m_current_puzzle_board_set.try_to_spawn_item_via_counter();

      if ( item_to_spawn != null )
      {
         // For example, a counter of 22 becomes 15, while a counter of 12 is left alone.
         if ( m_bonus_spawn_counter >= BONUS_SPAWN_COUNTER_LIMIT_DEFAULT )
         {
            m_bonus_spawn_counter = BONUS_SPAWN_COUNTER_RESET_ON_PUZZLE_COLLECT;
         }

         spawn_puzzle_item( ( item_to_spawn as ItemTypePuzzle ), PuzzleSpawnType.Normal );

         return true;
      }
      else if ( should_spawn_bonus_piece() )
      {
         item_to_spawn = m_current_puzzle_board_set.try_to_spawn_bonus_piece();

         if ( item_to_spawn != null )
         {
            spawn_puzzle_item( ( item_to_spawn as ItemTypePuzzle ), PuzzleSpawnType.Normal );

            return true;
         }
      }

      return false;
   }

   /// <summary>
   /// The set's return value gates the rest: the limit change and the OnCollection activators
   /// happen only when it reports true.
   /// </summary>
   public void collect_item( ItemCollectable item )
   {
      bool is_ride_piece_collected = m_current_puzzle_board_set.collect_item( item );
      if ( !is_ride_piece_collected )
      {
         return;
      }

      if ( m_current_puzzle_board_set.does_a_bonus_board_contain_id( item.GroupId ) )
      {
         m_bonus_spawn_counter_limit += ON_RIDE_PIECE_COLLECTED_BONUS_COUNTER_LIMIT_INCREMENT;
      }

      Activator.activate_all_activators( item, Activator.TriggerType.OnCollection );
   }

   /// <summary>
   /// The result is truncated: a limit of 25 gives (int)12.5, which is 12.
   /// </summary>
   public void gutter_item( ItemCollectable item )
   {
      bool is_ride_piece_guttered = m_current_puzzle_board_set.gutter_item( item );
      if ( !is_ride_piece_guttered )
      {
         return;
      }

      if ( m_current_puzzle_board_set.does_a_bonus_board_contain_id( item.GroupId ) )
      {
         m_bonus_spawn_counter = (int)( m_bonus_spawn_counter_limit * ON_RIDE_PIECE_GUTTERED_BONUS_COUNTER_MULTIPLIER );
      }

      Activator.activate_all_activators( item, Activator.TriggerType.OnGutter );
   }

   public void discard_item( ItemCollectable item )
   {
      m_current_puzzle_board_set.discard_item( item );
   }

   /// <summary>
   /// Order matters. Legacy keys are copied before the counters are read, and the debug patch needs
   /// the loaded set. Flags are refreshed before the completion check, and the defaults 0, 20 and 0
   /// apply when a key is absent.
   /// </summary>
   private void load()
   {
      patch_save_data_before_load();

      m_current_puzzle_board_set.load();

      m_bonus_spawn_counter       = SaveSystemHelper.get_int( BONUS_SPAWN_COUNTER_SAVE_KEY, 0 );
      m_bonus_spawn_counter_limit = SaveSystemHelper.get_int( BONUS_SPAWN_COUNTER_LIMIT_SAVE_KEY, BONUS_SPAWN_COUNTER_LIMIT_DEFAULT );
      m_total_puzzle_mastery_count.value = SaveSystemHelper.get_int( TOTAL_MASTERY_COUNT_SAVE_KEY, 0 );

      patch_puzzle_requirement_data();

      update_puzzle_lock_states();

      // For example, loading a fully completed collection with a mastery count of 0 resets the
      // boards and raises the count to 1, so later loads skip the reset.
      if ( m_are_all_puzzles_completed.value && TotalMasteryCount == 0 )
      {
         ResetPuzzleBoards();
      }
   }
   
   /// <summary>
   /// With no current set nothing is written, including the counters.
   /// </summary>
   private void save()
   {
      if ( m_current_puzzle_board_set == null )
      {
         return;
      }
      
      m_current_puzzle_board_set.save();
      
      SaveSystemHelper.set_int( BONUS_SPAWN_COUNTER_SAVE_KEY, m_bonus_spawn_counter );
      SaveSystemHelper.set_int( BONUS_SPAWN_COUNTER_LIMIT_SAVE_KEY, m_bonus_spawn_counter_limit );
      SaveSystemHelper.set_int( TOTAL_MASTERY_COUNT_SAVE_KEY, m_total_puzzle_mastery_count.value );
   }
   
   /// <summary>
   /// Copies each old key into its new key only when the new key is absent, so an existing value is
   /// never overwritten; the old keys are left in place.
   /// </summary>
   private void patch_save_data_before_load()
   {
      // save data patch to rename the Ride_Puzzle namespace to Puzzle namespace
      if ( SaveSystemHelper.has_key("Ride_Puzzle_spawn_counter_limit") &&
           !SaveSystemHelper.has_key( BONUS_SPAWN_COUNTER_LIMIT_SAVE_KEY ) )
      {
         int counter_limit = SaveSystemHelper.get_int( "Ride_Puzzle_spawn_counter_limit", 0 );
         SaveSystemHelper.set_int( BONUS_SPAWN_COUNTER_LIMIT_SAVE_KEY, counter_limit );
      }

      // save data patch to rename the Ride_Puzzle namespace to Puzzle namespace
      if ( SaveSystemHelper.has_key("Ride_Puzzle_spawn_counter") &&
           !SaveSystemHelper.has_key( BONUS_SPAWN_COUNTER_SAVE_KEY ) )
      {
         int counter = SaveSystemHelper.get_int( "Ride_Puzzle_spawn_counter", 0 );
         SaveSystemHelper.set_int( BONUS_SPAWN_COUNTER_SAVE_KEY, counter );
      }
   }

   /// <summary>
   /// Acts only when the saved flag equals exactly 1. It clears the unlock level and the
   /// "coindozer" board's XP prerequisite, and stops early if that board is not in the current set.
   /// </summary>
   private void patch_puzzle_requirement_data()
   {
      // used for Dev testing only
      if ( SaveSystemHelper.get_int( "No_Puzzle_Requirements", 0 ) == 1 )
      {
         m_puzzle_system_unlock_level.value = 0;
         PuzzleBoard coin_dozer_board = get_board( "coindozer" );
         if (coin_dozer_board == null )
         {
            return;
         }
         
         FeaturePrerequisiteXpLevel feature_prerequisite = coin_dozer_board.GetComponent<FeaturePrerequisiteXpLevel>();
         
         if ( feature_prerequisite != null )
         {
            feature_prerequisite.XpMinLevel = 0;
         }
      }
   }

   /// <summary>
   /// The flag is saved first so later loads repeat the patch, and the patch is then applied at
   /// once; calls disappear from builds without DEBUG.
   /// </summary>
   [Conditional("DEBUG")]
   public void set_no_puzzle_system_requirements_debug()
   {
      SaveSystemHelper.set_int( "No_Puzzle_Requirements", 1 );
      patch_puzzle_requirement_data();
   }

   /// <summary>
   /// Reuses the dictionary between calls and fills it only when the current set is "RedBrick";
   /// otherwise it is left empty. When two boards share a legacy id, the later board wins.
   /// </summary>
   public void build_legacy_id_identifier_dictionary()
   {
      if ( m_legacy_id_board_identifier_dictionary == null )
      {
         m_legacy_id_board_identifier_dictionary = new Dictionary< int, string >( 10 );
      }
      else
      {
         m_legacy_id_board_identifier_dictionary.Clear();
      }
      if ( m_current_puzzle_board_set   != null &&
           m_current_puzzle_board_set.Identifier == "RedBrick" )
      {
         foreach (PuzzleBoard puzzle_board in m_current_puzzle_board_set.PuzzleBoards )
         {
            m_legacy_id_board_identifier_dictionary[ puzzle_board.LegacyId ] = puzzle_board.Identifier;
         }
      }
   }

   /// <summary>
   /// Returns null for an unknown id; build_legacy_id_identifier_dictionary must have run at least
   /// once.
   /// </summary>
   public string get_board_identifier_from_legacy_id( int legacy_id )
   {
      string board_identifier = null;

      if ( !m_legacy_id_board_identifier_dictionary.TryGetValue( legacy_id, out board_identifier ) )
      {
         return null;
      }

      return board_identifier;
   }
   
   // NOTE: may also be zero
   public int get_board_set_count()
   {
      // Zero when init has not yet collected the loaders or when there are no child loaders.
      int board_set_count = ( m_puzzle_set_loaders != null ) ? m_puzzle_set_loaders.Length : 0;
      return board_set_count;
   }
   
   /// <summary>
   /// Returns true only when this call did the loading; an already loaded set comes back through
   /// the out parameter with false. An out-of-range index throws. The set is not made current and
   /// no handlers are attached.
   /// </summary>
   public bool load_board_set_by_index( int board_set_index, out PuzzleBoardSet puzzle_board_set )
   {
      bool did_load_board_set = false;

      // Queries the children again instead of using m_puzzle_set_loaders, so the indexing follows
      // the current hierarchy.
      ResourceLoader[] loaders = GetComponentsInChildren< ResourceLoader >();
      ResourceLoader loader = loaders[ board_set_index ];
      puzzle_board_set = loader.GetComponentInChildren< PuzzleBoardSet >();

      if ( null == puzzle_board_set )
      {
         loader.load();
         puzzle_board_set = loader.GetComponentInChildren< PuzzleBoardSet >();
         if ( null == puzzle_board_set )
         {
            return did_load_board_set;
         }

         puzzle_board_set.init();
         puzzle_board_set.load();
         did_load_board_set = true;
      }

      return did_load_board_set;
   }
   
   /// <summary>
   /// Unloads the set and its loader only when a set is found under that loader.
   /// </summary>
   public void unload_board_set_by_index( int board_set_index )
   {
      ResourceLoader[] loaders = GetComponentsInChildren< ResourceLoader >();
      ResourceLoader loader    = loaders[ board_set_index ];

      PuzzleBoardSet puzzle_board_set = loader.GetComponentInChildren< PuzzleBoardSet >();
      if ( null != puzzle_board_set )
      {
         puzzle_board_set.unload();
         loader.unload();
      }
   }

   public PuzzleBoard get_board( string board_id )
   {
      return m_current_puzzle_board_set.get_board( board_id );
   }

   /// <summary>
   /// Linear search that takes the first loader whose LoaderID equals the id. On a failed load it
   /// returns null without recording the loader.
   /// </summary>
   private PuzzleBoardSet get_board_set( string board_set_id )
   {
      int num_puzzle_set_loaders = m_puzzle_set_loaders.Length;
      
      for ( int i = 0; i < num_puzzle_set_loaders; i++ )
      {
         if ( m_puzzle_set_loaders[ i ].LoaderID == board_set_id )
         {
            GameObject loaded_game_object = m_puzzle_set_loaders[ i ].load();
            if ( loaded_game_object == null )
            {
               return null;
            }
            m_current_puzzle_board_set_loader = m_puzzle_set_loaders[ i ];
            
            return loaded_game_object.GetComponent< PuzzleBoardSet >();
         }
      }
      return null;
   }

   public PuzzleBoard get_board_by_index( int index )
   {
      // Forwards to the current set, which must be loaded.
      return m_current_puzzle_board_set.get_board_by_index( index );
   }

   /// <summary>
   /// For example, a counter of 19 becomes 20, is reset to 0 and returns true; 18 becomes 19 and
   /// returns false.
   /// </summary>
   private bool should_spawn_bonus_piece()
   {
      m_bonus_spawn_counter++;

      if ( m_bonus_spawn_counter >= BONUS_SPAWN_COUNTER_LIMIT_DEFAULT )
      {
         m_bonus_spawn_counter = 0;
         return true;
      }

      return false;
   }
   
   /// <summary>
   /// The locked flag is refreshed on every level change. Unlocking needs a move from below the
   /// unlock level to at or above it, with the new level above 1: with an unlock level of 5, going
   /// from 4 to 5 spawns the first piece, raises the event and unsubscribes.
   /// </summary>
   private void on_level_change_listener( int new_level, int old_level )
   {
      m_is_puzzle_system_locked.set_value( IsPuzzleSystemLocked );

      if ( old_level < m_puzzle_system_unlock_level.value )
      {
         if ( new_level >= m_puzzle_system_unlock_level.value && new_level > 1 )
         {
            spawn_first_puzzle_piece();
            if ( on_puzzle_system_unlocked_event != null )
            {
               on_puzzle_system_unlocked_event();
            }
            Progression.on_level_change_event -= on_level_change_listener;
         }
      }
   }

   /// <summary>
   /// The collection is reset before the flags are refreshed, so the registry sees the reset state;
   /// each call adds one to the mastery count.
   /// </summary>
   private void ResetPuzzleBoards()
   {
      CurrentPuzzleBoardSet.reset_collection();
      update_puzzle_lock_states();
      m_total_puzzle_mastery_count.value += 1;
   }

   /// <summary>
   /// The parameter is not used. Outside the "Casino" machine, a completed collection with mastery
   /// not yet completed is reset, a MasteryCompletion piece is spawned and the mastery dialog
   /// opens.
   /// </summary>
   private void on_puzzle_board_hiding_listener(bool contains_puzzle_boards)
   {
      if ( MachineProxy.CurrentMachineIdentifier != "Casino" &&
           m_are_all_puzzles_completed.value &&
           !CurrentPuzzleBoardSet.IsMasteryCompleted )
      {
         ResetPuzzleBoards();
         spawn_next_puzzle_item( PuzzleSpawnType.MasteryCompletion );
         MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_mastery_popup_dialog);
      }
   }

   private void on_puzzle_board_completed_listener( string board_id, int reward_coins, int reward_xp, int reward_dozer_dollars, string metrics_id, int mastery_tier )
   {
      if ( on_puzzle_board_completed_event != null )
      {
         on_puzzle_board_completed_event( board_id, reward_coins, reward_xp, reward_dozer_dollars, metrics_id, mastery_tier );
      }
   }

   /// <summary>
   /// Flags are refreshed before the event is raised, so listeners read updated registry values;
   /// the guttered and discarded relays below follow the same order.
   /// </summary>
   private void on_puzzle_piece_collected_listener( string board_id, string piece_id, int num_collected, bool is_ride_piece, string metrics_id )
   {
      update_puzzle_lock_states();
      
      if ( on_puzzle_piece_collected_event != null )
      {
         on_puzzle_piece_collected_event( board_id, piece_id, num_collected, is_ride_piece, metrics_id );
      }
   }
   
   private void on_puzzle_piece_guttered_listener( string board_id, string piece_id, string metrics_id )
   {
      update_puzzle_lock_states();

      if ( on_puzzle_piece_guttered_event != null )
      {
         on_puzzle_piece_guttered_event( board_id, piece_id, metrics_id );
      }
   }

   private void on_puzzle_piece_discarded_listener( string board_id, string piece_id )
   {
      update_puzzle_lock_states();

      if ( on_puzzle_piece_discarded_event != null )
      {
         on_puzzle_piece_discarded_event( board_id, piece_id );
      }
   }

   /// <summary>
   /// The creation relays forward without refreshing any flags.
   /// </summary>
   private void on_puzzle_piece_created_listener( string board_id, string piece_id, string metrics_id )
   {
      if ( on_puzzle_piece_created_event != null )
      {
         on_puzzle_piece_created_event( board_id, piece_id, metrics_id );
      }
   }
   
   private void on_multi_puzzle_piece_spawned_listener( string board_id, string piece_id, string metrics_id )
   {
      if ( on_multi_puzzle_piece_created_event != null )
      {
         on_multi_puzzle_piece_created_event( board_id, piece_id, metrics_id );
      }
   }

   private void on_before_save_listener()
   {
      save();
   }

   /// <summary>
   /// Returns silently with no current machine, a null item or a null transform. The event and
   /// automation log fire before the Rigidbody check, so a piece without a Rigidbody is still
   /// reported but gets no velocity and is not added to ItemStorage.
   /// </summary>
   public void spawn_puzzle_item( ItemTypePuzzle item_type_puzzle, PuzzleSpawnType spawn_type )
   {
      if ( !MachineProxy.HasCurrentMachine )
      {
         return;
      }
      
      if ( item_type_puzzle == null )
      {
         return;
      }
      
      Transform item_transform = item_type_puzzle.transform;

      if ( item_transform == null )
      {
         return;
      }
      
      adjust_puzzle_piece_spawn_position( item_type_puzzle );

      update_puzzle_lock_states();
      
      if ( on_puzzle_piece_spawned_event != null )
      {
         on_puzzle_piece_spawned_event( item_type_puzzle.GroupId, item_type_puzzle.ItemId, item_type_puzzle.MetricsId, spawn_type );
      }

      Utility.automation_log_spawn_info( item_type_puzzle.IsRidePiece ? "RidePiece" : "PuzzlePiece", item_type_puzzle.MetricsId, spawn_type.ToString() );

      Rigidbody item_rigid_body = item_type_puzzle.GetComponent< Rigidbody >();
      
      if ( item_rigid_body == null )
      {
         return;
      }
      
      item_rigid_body.velocity = PUZZLE_ITEM_SPAWN_VELOCITY;

      // Applies the serialized temporary rigidbody setting for
      // PRIZE_ITEM_FREEZE_ROTATION_DURATION; the piece is then handed to ItemStorage.
      RigidBodySettingsApplier.apply_temporary_setting( item_rigid_body, m_spawn_puzzle_temporary_rigid_body_setting, PRIZE_ITEM_FREEZE_ROTATION_DURATION );

      ItemStorage.Instance.add_item_collectable( item_type_puzzle );
   }
   
   /// <summary>
   /// Starts from the machine's "TrinketSpawnTransform" anchor. "coindozer" pieces use their own
   /// anchor unchanged; other pieces get a random x and keep the anchor's y and z unless they are
   /// ride pieces.
   /// </summary>
   private void adjust_puzzle_piece_spawn_position( ItemTypePuzzle item_type_puzzle )
   {
      Vector3 position = MachineProxy.CurrentMachine.get_named_transform("TrinketSpawnTransform").position;

      if ( item_type_puzzle.GroupId == "coindozer") // special hack for transform separating this board from the rest
      {
         position = MachineProxy.CurrentMachine.get_named_transform("CoinDozerPuzzlePieceTransform").position;
      }
      else
      {
         position.x = UnityEngine.Random.Range( -PUZZLE_ITEM_SPAWN_RANGE_MAGNITUDE_X, PUZZLE_ITEM_SPAWN_RANGE_MAGNITUDE_X );

         if ( item_type_puzzle.IsRidePiece )
         {
            position.y += RIDE_PUZZLE_SPAWN_POS_MODIFIER_Y;
            position.z += RIDE_PUZZLE_SPAWN_POS_MODIFIER_Z;
         }
      }
      
      item_type_puzzle.transform.position = position;
   }
   
   /// <summary>
   /// Spawns only on a machine of type First, using the serialized board and item ids, tagged
   /// SystemUnlocked.
   /// </summary>
   private void spawn_first_puzzle_piece()
   {
      if ( !MachineProxy.HasCurrentMachine || MachineProxy.CurrentMachine.MachineType != MachineType.First )
      {
         return;
      }
      
      ItemCollectable puzzle = create_item( m_first_puzzle_board, m_first_puzzle_item );

      if ( puzzle != null )
      {
         spawn_puzzle_item( ( puzzle as ItemTypePuzzle ), PuzzleSpawnType.SystemUnlocked );
      }
   }
   
   /// <summary>
   /// The board found for group_id is dereferenced without a check, so group_id must name a board
   /// in the current set.
   /// </summary>
   public ResourceID get_resource_id_from_piece_id( string group_id, string item_id )
   {
      PuzzleBoard puzzle_board = m_current_puzzle_board_set.get_board( group_id );
      return puzzle_board.get_piece_resource_id( item_id );
   }
   
   [Conditional( "DEBUG" )]
   public void spawn_ride_puzzle_item_debug()
   {
      // Tagged Cheat when spawned; calls disappear from builds without DEBUG.
      ItemCollectable puzzle_item = m_current_puzzle_board_set.spawn_next_ride_puzzle_item_debug();
      
      if ( puzzle_item != null )
      {
         spawn_puzzle_item( ( puzzle_item as ItemTypePuzzle ), PuzzleSpawnType.Cheat );
      }
   }
   
   [Conditional( "DEBUG" )]
   public void debug_spawn_and_collect_pieces( int num_to_spawn )
   {
      // Calls spawn_next_puzzle_item num_to_spawn times, so zero or a negative count spawns
      // nothing.
      for ( int debug_counter = 0; debug_counter < num_to_spawn; debug_counter++ )
      {
         spawn_next_puzzle_item( PuzzleManager.PuzzleSpawnType.Normal );
      }
   }

   private void Awake()
   {
      // Registers this component as the singleton Instance that other code reaches through
      // PuzzleManager.Instance.
      Instance = this;
   }
}
