/*
 * Central data source for UI bindings: exposes inspector-assigned game systems and several scene
 * singletons as read-only properties, and in Awake wraps itself in a RootContext handed to the
 * NGUI root context View, so bound paths resolve against these properties. View must be assigned
 * before Awake runs, and RootContext stays null until then.
 */
using System.Diagnostics;
using UnityEngine;

public class ViewModel : MonoBehaviour
{
	public RootContext RootContext { get; private set; }
	/// <summary>
	/// Must be set in the inspector; Awake calls SetContext on it without a null check.
	/// </summary>
	public NguiRootContext View;
	
	/// <summary>
	/// Assigned in the inspector; the getters below return them without null checks.
	/// </summary>
	[SerializeField] private Menus menus;
	[SerializeField] private State state;
	[SerializeField] private sGame sgame;
	[SerializeField] private DisplayValueManager display_value_manager;
	[SerializeField] private Progression progression;
	[SerializeField] private Spawner spawner;
	[SerializeField] private ItemHandler m_item_handler;
	[SerializeField] private ItemHandlerUI m_item_handler_ui;
	[SerializeField] private CoinManager m_coin_manager;
	[SerializeField] private CoinManagerUI m_coin_manager_ui;
	[SerializeField] private CollectionsManager collectionsManager;
	[SerializeField] private CollectionsManagerUI collectionsManagerUI;
	[SerializeField] private PuzzleManagerUI m_puzzle_manager_ui;
	[SerializeField] private CoinCountPromptBinding m_coin_count_prompt;
	[SerializeField] private StatusMessage statusMessage;
	[SerializeField] private CoinDropSystem m_coin_drop_system;
	[SerializeField] private RegenManagerUI regen_manager_ui;
	[SerializeField] private ShakeSystem m_shake_system;
	[SerializeField] private DozerDollarManager m_dozer_dollar_manager;
	[SerializeField] private LevelBonusManager m_level_bonus_manager;
	[SerializeField] private MachineUnlockEvents m_machine_unlock_events;

	/// <summary>
	/// Constant false, so any code branching on it always takes the false branch.
	/// </summary>
	public bool IsChina { get { return false; } }
	/// <summary>
	/// Each read goes through SingletonObject, which searches the scene with FindObjectOfType until
	/// an instance is found and returns the cached one afterwards.
	/// </summary>
	public AdSystemCoinDozer AdSystem { get { return MonoBehaviourSingleton<AdSystemCoinDozer>.Instance; } }
	public FpsTrackerUI FpsTrackerUI { get { return MonoBehaviourSingleton<FpsTrackerUI>.Instance; } }
	public Menus Menus { get { return menus; } }
	public State State { get { return state; } }
	public sGame sGame { get { return sgame; } }
	public DisplayValueManager DisplayValueManager { get { return display_value_manager; } }
	public Progression Progression { get { return progression; } }
	public Spawner Spawner { get { return spawner; } }
	public ItemHandler ItemHandler { get { return m_item_handler; } }
	public TutorialPopup TutorialPopup { get { return MonoBehaviourSingleton<TutorialPopup>.Instance; } }
	public ItemHandlerUI ItemHandlerUI { get { return m_item_handler_ui; } }
	public CoinManager CoinManager { get { return m_coin_manager; } }
	public CoinManagerUI CoinManagerUI { get { return m_coin_manager_ui; } }
	public CollectionsManager CollectionsManager { get { return collectionsManager; } }
	public CollectionsManagerUI CollectionsManagerUI { get { return collectionsManagerUI; } }
	public PuzzleManagerUI PuzzleManagerUI { get { return m_puzzle_manager_ui; } }
	public CoinCountPromptBinding InitialCoinCountPrompt { get { return m_coin_count_prompt; } }
	public StatusMessage StatusMessage { get { return statusMessage; } }
	public GameCenterScript GameCenterScript { get { return MonoBehaviourSingleton<GameCenterScript>.Instance; } }
	public ProductSaleManager ProductSaleManager { get { return MonoBehaviourSingleton<ProductSaleManager>.Instance; } }
	public CoinDropSystem CoinDropSystem { get { return m_coin_drop_system; } }
	public IAPHelper IAPHelper { get { return MonoBehaviourSingleton<IAPHelper>.Instance; } }
	public RegenManagerUI RegenManagerUI { get { return regen_manager_ui; } }
	public ShakeSystem ShakeSystem { get { return m_shake_system; } }
	public DozerDollarManager DozerDollarManager { get { return m_dozer_dollar_manager; } }
	public LevelBonusManager LevelBonusManager { get { return m_level_bonus_manager; } }
	public MachineUnlockEvents MachineUnlockEvents { get { return m_machine_unlock_events; } }
	public MultivariativeTestManager MultivariativeTestManager { get { return Singleton<MultivariativeTestManager>.Instance; } }
	public DailyMysteryBoxManager DailyMysteryBoxManager { get { return MonoBehaviourSingleton<DailyMysteryBoxManager>.Instance; } }


	private void Awake()
	{
		// The context is built from this object before View receives it, so its ViewModel already
		// points here when handed over.
		RootContext = new RootContext(this);
		View.SetContext(RootContext);
	
	}
	
	/// <summary>
	/// Conditional drops every call to this method from builds where UNITY_EDITOR is not defined,
	/// so the serialized-field null check runs only in editor builds.
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		Utility.serialized_field_null_check(this);
	}
	
}
