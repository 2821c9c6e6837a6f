/*
 * Owns the top and bottom HUD objects and their visibility. init subscribes to machine, screen and
 * machine-set events. It then runs the startup and post-set handlers once for the current machine
 * so the first HUD loads immediately. A machine startup creates the top HUD for the matching
 * machine type and points the visibility tween at it; shutdown destroys it. Visibility is
 * reference counted across hide_hud and show_hud, and the post-set handler loads the bonus buttons
 * and the tap-here indicator.
 */
using UnityEngine;
using System.Linq;

public class HUDManager : MonoBehaviourSingleton<HUDManager>
{
	//===========================================================================
	[System.Serializable]
	private class HUDReference
	{
		//=========================================================================
		public MachineType MachineType
		{ get { return m_machine_type; } }
		
		//=========================================================================
		public ResourceID ResourceID
		{ get { return m_resource_id; } }
		
		[SerializeField] private MachineType m_machine_type;
		[SerializeField] private ResourceID  m_resource_id;
	}

	/// <summary>
	/// HUDVanilla subscribes to this event to destroy and reload its layout.
	/// </summary>
	public static event System.Action on_menu_screen_changed_event;

	/// <summary>
	/// on_machine_startup_listener searches this array in order; the first entry with a matching
	/// machine type wins, so any later duplicates are ignored.
	/// </summary>
	[SerializeField] private HUDReference[] m_hud_references;
	[SerializeField] private ResourceID m_tap_here_indicator_simple_resource_id;
	
	public GameObject CurrentHUDTop
	{ get { return m_current_hud_top; } }
	
	public GameObject CurrentHUDBottom
	{ get { return m_current_hud_bottom; } }
	
	/// <summary>
	/// Reads false and ignores writes until on_post_machine_set_listener has found a
	/// TapHereIndicator.
	/// </summary>
	public bool TapHereHidden
	{
		get
		{
			if(m_tap_here_indicator_simple != null)
			{
				return m_tap_here_indicator_simple.TapHereHidden;
			}
			return false;
		}
		set
		{
			if(m_tap_here_indicator_simple != null)
			{
				m_tap_here_indicator_simple.TapHereHidden = value;
			}
		}
	}
	
	private Transform m_transform;
	private GameObject m_current_hud_top = null;
	private GameObject m_current_hud_bottom = null;
	
	//===========================================================================
	public void init()
	{
		StopwatchHelper.Start(string.Empty);
		
		// init has to run after Awake, because the listeners it calls directly use the transform
		// and tween controller that Awake caches.
		Machine.on_machine_startup_event  += on_machine_startup_listener;
		Machine.on_machine_shutdown_event += on_machine_shutdown_listener;
		Menus.on_after_screen_change_event  += on_after_screen_change_listener;
		MachineProxy.on_post_machine_set_event += on_post_machine_set_listener;
		
		// Load initial HUD.
		on_machine_startup_listener(MachineProxy.CurrentMachine);
		on_post_machine_set_listener(MachineProxy.CurrentMachine,null);
		
		StopwatchHelper.Stop(string.Empty);
	}

	//===========================================================================
	public void show_hud()
	{
		// Each hide_hud adds a request and each show_hud removes one, and the HUD only reappears
		// at zero. Example: hide, hide, show leaves 1 and the HUD stays hidden. A second show
		// reaches 0, plays the tween in reverse and reactivates the bottom HUD. Extra show calls
		// clamp at 0 and replay the reverse tween.
		--m_hide_hud_requests;
		if(m_hide_hud_requests <= 0)
		{
			m_hide_hud_requests = 0;
			
			m_hud_visibility_controller.Play( false );
			
			if(m_current_hud_bottom != null)
				NGUITools.SetActive(m_current_hud_bottom, true);
		}
	}

	//===========================================================================
	public void hide_hud()
	{
		// Every call replays the hide tween and deactivates the bottom HUD, even when the HUD is
		// already hidden.
		++m_hide_hud_requests;
		m_hud_visibility_controller.Play( true );
		
		if(m_current_hud_bottom != null)
			NGUITools.SetActive(m_current_hud_bottom, false);
	}

	//===========================================================================
	public GameObject open_bottom_hud(ResourceID resource_id)
	{
		// Only one bottom HUD is kept; any previous one is destroyed before the new instance is
		// created under this manager.
		close_bottom_hud();
		
		m_current_hud_bottom = MonoBehaviourSingleton<ResourceManager>.Instance.create(resource_id, m_transform, true);
		return m_current_hud_bottom;
	}
	
	//===========================================================================
	public void close_bottom_hud()
	{
		if(m_current_hud_bottom != null)
		{
			Destroy(m_current_hud_bottom);
			m_current_hud_bottom = null;
		}
	}
	
	// ---------------------------------------
	// PRIVATE
	//===========================================================================
	private void on_machine_startup_listener(Machine machine)
	{
		// A machine type with no matching entry creates nothing, so the top HUD reference and the
		// tween target stay as they were.
		HUDReference hud_reference = m_hud_references.FirstOrDefault(x=>x.MachineType == machine.MachineType);
		if(hud_reference == null)
		{			
			return;
		}
		
		m_current_hud_top = MonoBehaviourSingleton<ResourceManager>.Instance.create(hud_reference.ResourceID, m_transform, true);
		// Pointing the tween at the new top HUD is what lets show_hud and hide_hud animate it.
		m_hud_visibility_controller.tweenTarget = m_current_hud_top;
	}
	
	//===========================================================================
	private void on_machine_shutdown_listener(Machine machine)
	{
		// The tap-here indicator is unloaded through its loader before the top HUD is destroyed.
		ResourceLoader tap_here_indicator_loader = ResourceLoader.get_loader_from_id(m_tap_here_indicator_simple_resource_id);
		if(tap_here_indicator_loader != null)
		{
			tap_here_indicator_loader.unload();
		}
		
		Destroy(m_current_hud_top);
	}	

	//===========================================================================
	private void on_after_screen_change_listener(ScreenType old_screen, ScreenType new_screen, bool screen_change_was_forced)
	{
		// Every screen except Main and Welcome moves this object to layer 14; those two screens
		// use layer 9.
		if(new_screen != ScreenType.Main && new_screen != ScreenType.Welcome)
		{
			NGUITools.SetLayer(gameObject, 14);
		}
		else
		{
			NGUITools.SetLayer(gameObject, 9);
		}
	}
	
	//===========================================================================
	private void on_post_machine_set_listener(Machine machine, string load_type)
	{
		// Moving this here instead. Since the loads for the buttons are staggered.
		MonoBehaviourSingleton<BonusItemSlideInButtonsManager>.Instance.load_bonus_buttons();
		
		// Bonus buttons load on every machine set. The tap-here steps that follow stop early when
		// the loader or its loaded object is missing, which leaves any earlier indicator reference
		// in place.
		ResourceLoader tap_here_indicator_loader = ResourceLoader.get_loader_from_id(m_tap_here_indicator_simple_resource_id);
		
		if(tap_here_indicator_loader == null)
		{
			return;
		}
		GameObject tap_here_indicator_gameobject = tap_here_indicator_loader.load();
		if(tap_here_indicator_gameobject == null)
		{
			return;
		}
		
		// On success, the component is fetched from the loader's load result again, and the
		// indicator is made visible.
		m_tap_here_indicator_simple = ResourceLoader.get_loader_from_id(m_tap_here_indicator_simple_resource_id).load().GetComponent<TapHereIndicator>();
		TapHereHidden = false;
	}
	
	// -------------------------------------------------------------------------
	
	//=========================================================================
	void Awake()
	{
		// Registers this instance as the singleton. It also caches the transform used as the
		// parent for created HUDs and the UIPlayTweenGC that animates visibility.
		MonoBehaviourSingleton<HUDManager>.Instance = this;
		m_transform = transform;
		m_hud_visibility_controller = GetComponent<UIPlayTweenGC>();
	}
	
	// -------------------------------------------------------------------------
		
	private UIPlayTweenGC m_hud_visibility_controller;

	/// <summary>
	/// Number of hide_hud calls not yet matched by show_hud; show_hud clamps it so it never goes
	/// below zero.
	/// </summary>
	private int m_hide_hud_requests = 0;

	private NamedValueBool m_hud_menu_ftue_premium_available;
	private NamedValueBool m_free_coins_ftue_premium_available;
	private NamedValueBool m_chip_dozer_ftue_premium_available;
	private NamedValueBool m_spin_wheel_ftue_premium_available;
	private NamedValueBool m_prizes_ftue_premium_available;
	private NamedValueBool m_shop_ftue_premium_available;
	private NamedValueBool m_free_premium_ftue_premium_available;
	private NamedValueBool m_boosts_ftue_premium_available;
	private NamedValueBool m_daily_quest_ftue_premium_available;
	
	private TapHereIndicator m_tap_here_indicator_simple;
}
