using System;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Named values, the game's model-to-UI layer: an owner sets a value under a name in a registry, and
/// a binding on a widget finds it by name (in the nearest registry up its object tree, else the root)
/// and follows its changes.
/// </summary>
public class NamedValueTests : EngineTestBase
{
	/// <summary>
	/// A panel that holds named values for the widgets below it, the way CasinoHUD does.
	/// </summary>
	private sealed class PanelRegistry : MonoBehaviour, INamedValueRegistry
	{
		private readonly NamedValueRegistry m_named_values = new NamedValueRegistry();

		public NamedValueRegistry Values { get { return m_named_values; } }

		void INamedValueRegistry.register_value(string name, NamedValue value_in) { m_named_values.register_value(name, value_in); }
		NamedValue INamedValueRegistry.get_named_value(string name) { return m_named_values.get_named_value(name); }
		T INamedValueRegistry.get_named_value<T>(string name) { return m_named_values.get_named_value<T>(name); }
		void INamedValueRegistry.output_debug_info() { m_named_values.output_debug_info(); }
	}

	public NamedValueTests()
	{
		Engine.FrameStep = 1f / 60f;
	}

	/// <summary>
	/// Sets a serialized field the way the scene would, before the object wakes.
	/// </summary>
	private static void set_field(object target, string name, object value)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo field = t.GetField(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (field != null)
			{
				field.SetValue(target, value);
				return;
			}
		}
		throw new ArgumentException(name);
	}

	/// <summary>
	/// An inactive object with a label showing the named int, counting and blinking switched off.
	/// </summary>
	private static ValueTextFieldNumberBinding make_number_label(string named_value, string prefix, Transform parent = null)
	{
		GameObject label_object = new GameObject("Label");
		label_object.SetActive(false);
		if (parent != null)
		{
			label_object.transform.parent = parent;
		}
		ValueTextFieldNumberBinding binding = label_object.AddComponent<ValueTextFieldNumberBinding>();
		set_field(binding, "m_named_value", named_value);
		set_field(binding, "m_prefix", prefix);
		set_field(binding, "m_enable_count_up", false);
		set_field(binding, "m_enable_count_down", false);
		set_field(binding, "m_blinks_per_second", 0f);
		return binding;
	}

	[Fact]
	public void the_fps_counter_label_shows_what_the_tracker_measures_through_the_root_registry()
	{
		GameObject tracker_object = new GameObject("FpsTracker");
		FpsTracker tracker = tracker_object.AddComponent<FpsTracker>();
		tracker.IsTrackingFPS = true;
		new GameObject("FpsTrackerUI").AddComponent<FpsTrackerUI>();

		GameObject label_object = new GameObject("FpsLabel");
		label_object.SetActive(false);
		ValueTextFieldNumberBinding count_binding = label_object.AddComponent<ValueTextFieldNumberBinding>();
		set_field(count_binding, "m_named_value", "FPSCount");
		set_field(count_binding, "m_prefix", "FPS ");
		set_field(count_binding, "m_blinks_per_second", 0f);      // the colour comes from the colour binding
		ValueColorUIBinding color_binding = label_object.AddComponent<ValueColorUIBinding>();
		set_field(color_binding, "m_named_value", "FPSCounterColor");
		label_object.SetActive(true);
		UILabel label = label_object.GetComponent<UILabel>();

		run_frames(2);                  // FpsTrackerUI registers its values in Start; the label binds
		Assert.Equal("FPS 0", label.text);

		run_frames(300);                // the tracker reports 60 every half second; the label counts up to it over 3 s
		Assert.Equal("FPS 60", label.text);
		Assert.Equal(Utility.COLOR_GREEN, label.color);
		Assert.Equal(0, Debug.ErrorCount);
		Assert.Equal(0, Debug.ExceptionCount);
	}

	[Fact]
	public void a_binding_reads_the_registry_up_its_object_tree_before_the_root()
	{
		NamedValueRegistry.Root.set_float("NamedValueTests.Progress", 10f);
		GameObject panel = new GameObject("Panel");
		NamedValueFloat panel_progress = panel.AddComponent<PanelRegistry>().Values.set_float("NamedValueTests.Progress", 50f);

		GameObject bar = new GameObject("Bar");
		bar.SetActive(false);
		bar.transform.parent = panel.transform;
		UISprite sprite = bar.AddComponent<UISprite>();
		ValueSpriteFillBinding fill = bar.AddComponent<ValueSpriteFillBinding>();
		set_field(fill, "m_named_value", "NamedValueTests.Progress");
		set_field(fill, "m_min_value", 0f);
		set_field(fill, "m_max_value", 100f);
		bar.SetActive(true);
		run_frames(1);

		Assert.Equal(0.5f, sprite.fillAmount, 3);

		panel_progress.set_value(75f);
		Assert.Equal(0.75f, sprite.fillAmount, 3);
		NamedValueRegistry.Root.set_float("NamedValueTests.Progress", 20f);
		run_frames(1);
		Assert.Equal(0.75f, sprite.fillAmount, 3);
	}

	[Fact]
	public void registering_a_name_again_replaces_the_value_and_moves_its_bindings_to_the_new_one()
	{
		NamedValueInt first_owner = NamedValueRegistry.Root.set_int("NamedValueTests.Coins", 5);
		ValueTextFieldNumberBinding binding = make_number_label("NamedValueTests.Coins", "x");
		binding.gameObject.SetActive(true);
		UILabel label = binding.GetComponent<UILabel>();
		run_frames(1);
		Assert.Equal("x5", label.text);

		NamedValueInt second_owner = NamedValueRegistry.Root.set_int("NamedValueTests.Coins", 40);
		run_frames(1);
		Assert.Equal("x40", label.text);
		Assert.Same(second_owner, NamedValueRegistry.Root.get_named_value("NamedValueTests.Coins"));

		first_owner.set_value(6);           // the replaced value no longer reaches the label
		Assert.Equal("x40", label.text);
		second_owner.set_value(41);
		Assert.Equal("x41", label.text);
	}

	[Fact]
	public void a_value_changed_before_its_binding_wakes_is_shown_when_it_wakes()
	{
		NamedValueString sprite_name = NamedValueRegistry.Root.set_string("NamedValueTests.SpriteName", "coin_gold");
		sprite_name.set_value("coin_silver");

		GameObject icon = new GameObject("Icon");
		icon.SetActive(false);
		UISprite sprite = icon.AddComponent<UISprite>();
		ValueSpriteBinding binding = icon.AddComponent<ValueSpriteBinding>();
		set_field(binding, "m_named_value", "NamedValueTests.SpriteName");
		icon.SetActive(true);

		Assert.Equal("coin_silver", sprite.spriteName);     // at once, before any frame
		sprite_name.set_value("coin_bronze");
		Assert.Equal("coin_bronze", sprite.spriteName);
	}

	[Fact]
	public void setting_the_value_a_named_value_already_holds_tells_no_one()
	{
		NamedValueBool flag = NamedValueRegistry.Root.set_bool("NamedValueTests.Flag", false);
		int changes = 0;
		flag.on_changed_event += value_in => changes++;

		flag.set_value(false);
		flag.Value = true;
		flag.set_value(true);

		Assert.Equal(1, changes);
		Assert.True(flag);
	}
}
