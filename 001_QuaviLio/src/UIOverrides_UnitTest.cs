/*
 * Exercises UIOverrideManager against a manager asset loaded from Resources: colour and anchor
 * overrides are looked up per screen and override name, then set, cleared and bulk-applied through
 * a UIOverrideSettings object. Each test fetches the manager's value holders first and then
 * watches those same references change as the manager is driven. setup must run before any test
 * and shutdown after it, because every test reads the shared m_manager_instance that those two
 * methods create and release.
 */
using UnityEngine;


public class UIOverrides_UnitTest : UnitTest.TestCase
{
    /// <summary>
    /// Path inside a Resources folder, without file extension, as Resources.Load expects.
    /// </summary>
    private const string MANAGER_ASSET_FILE_PATH = "UnitTestObjects/ManagerInstances/UIOverrideManager";
    private const string ANCHOR_SCREEN_NAME = "AnchorScreen";
    private const string COLOR_SCREEN_NAME = "ColorScreen";
    private const string BOTH_TYPES_SCREEN_NAME = "CombinationScreen";
    private const string ANCHOR_OVERRIDE_TYPE_ONE = "TestAnchor1";
    private const string ANCHOR_OVERRIDE_TYPE_TWO = "TestAnchor2";
    private const string COLOR_OVERRIDE_TYPE_ONE = "TestColor1";
    private const string COLOR_OVERRIDE_TYPE_TWO = "TestColor2";

    // ---------------------------------------------
    // Members
    //
    private UIOverrideManager m_manager_instance;

    public UIOverrides_UnitTest() : base()
    {
        
    }

    public override void setup()
    {
        // Resources.Load returns null when nothing is at the path, and the as-cast gives null when
        // the asset is of another type, so either case makes init() below throw.
        m_manager_instance = UnityEngine.Resources.Load(MANAGER_ASSET_FILE_PATH) as UIOverrideManager;
        m_manager_instance.init();
    }

    public override void shutdown()
    {
        // The manager is shut down while the asset is still loaded; only then is the asset
        // released and the field cleared, so no later call reaches an unloaded object.
        m_manager_instance.shutdown();
        UnityEngine.Resources.UnloadAsset(m_manager_instance);
        m_manager_instance = null;
    }

    [UnitTest.UnitTestMethod]
    public void test_color_overrides()
    {
        // verify that we have the correct overrides during setup
        NamedValue<ComparableColor> test_color_one = m_manager_instance.get_named_value(COLOR_SCREEN_NAME, UIOverrideManager.UIOverrideType.Color, COLOR_OVERRIDE_TYPE_ONE) as NamedValue<ComparableColor>;

        // The holder is fetched once and reused by every later assert, so the test expects the
        // manager to update this same object in place.
        UnitTest.Assert.isNotNull(test_color_one);
        UnitTest.Assert.isTrue(test_color_one.Value == null || test_color_one.Value == null);

        // test setting one of the colors
        m_manager_instance.set_color(COLOR_SCREEN_NAME, COLOR_OVERRIDE_TYPE_ONE, Color.red);
        // Setting through the manager must show up in the holder obtained earlier.
        UnitTest.Assert.isTrue(test_color_one.Value.Color == Color.red);

        // test clearing one of the colors
        m_manager_instance.clear_color(COLOR_SCREEN_NAME, COLOR_OVERRIDE_TYPE_ONE);
        // Clearing must return the holder's Value to null rather than remove the holder, since the
        // same reference is still read here.
        UnitTest.Assert.isTrue(test_color_one.Value == null);
    }

    [UnitTest.UnitTestMethod]
    public void test_anchor_overrides()
    {
        // verify that we have the correct overrides during setup
        NamedValueObject test_anchor_one = m_manager_instance.get_named_value(ANCHOR_SCREEN_NAME, UIOverrideManager.UIOverrideType.Anchor, ANCHOR_OVERRIDE_TYPE_ONE) as NamedValueObject;

        UnitTest.Assert.isNotNull(test_anchor_one);
        // A fresh manager must start with no object assigned to this anchor.
        UnitTest.Assert.isNull(test_anchor_one.get_value());

        // test setting one of the anchors
        GameObject test_object = new GameObject();
        m_manager_instance.set_object(ANCHOR_SCREEN_NAME, ANCHOR_OVERRIDE_TYPE_ONE, test_object);
        // Reference equality: the anchor must hold the exact GameObject passed to set_object.
        UnitTest.Assert.isTrue(test_anchor_one.get_value() == test_object);

        // test clearing one of the anchors
        m_manager_instance.clear_object(ANCHOR_SCREEN_NAME, ANCHOR_OVERRIDE_TYPE_ONE);
        UnitTest.Assert.isNull(test_anchor_one.get_value());
    }

    [UnitTest.UnitTestMethod]
    public void test_override_settings()
    {
        // Built in code, so the only overrides it carries are the ones added below.
        UIOverrideSettings test_override_settings = new UIOverrideSettings();

        // just set some extra overrides
        test_override_settings.add_color_override_type(COLOR_SCREEN_NAME,
            COLOR_OVERRIDE_TYPE_ONE, Color.red);
        // The same override name on a second screen with a different colour checks that overrides
        // are keyed by screen as well as by name.
        test_override_settings.add_color_override_type(BOTH_TYPES_SCREEN_NAME,
            COLOR_OVERRIDE_TYPE_ONE, Color.yellow);

        GameObject anchor_override_1 = new GameObject("anchor1");
        GameObject anchor_override_2 = new GameObject("anchor2");
        test_override_settings.add_anchor_type(ANCHOR_SCREEN_NAME,
            ANCHOR_OVERRIDE_TYPE_ONE, anchor_override_1);
        test_override_settings.add_anchor_type(BOTH_TYPES_SCREEN_NAME,
            ANCHOR_OVERRIDE_TYPE_ONE, anchor_override_2);

        // verify that we have the correct overrides during setup
        NamedValue<ComparableColor> test_color_two =
            m_manager_instance.get_named_value(COLOR_SCREEN_NAME,
            UIOverrideManager.UIOverrideType.Color, COLOR_OVERRIDE_TYPE_ONE) as NamedValue<ComparableColor>;
        // test_color_four (TestColor2) and test_anchor_four (TestAnchor2) get no entry in the
        // settings; they act as controls that must stay empty throughout.
        NamedValue<ComparableColor> test_color_three =
            m_manager_instance.get_named_value(BOTH_TYPES_SCREEN_NAME,
            UIOverrideManager.UIOverrideType.Color, COLOR_OVERRIDE_TYPE_ONE) as NamedValue<ComparableColor>;
        NamedValue<ComparableColor> test_color_four =
            m_manager_instance.get_named_value(BOTH_TYPES_SCREEN_NAME,
            UIOverrideManager.UIOverrideType.Color, COLOR_OVERRIDE_TYPE_TWO) as NamedValue<ComparableColor>;

        NamedValueObject test_anchor_two =
            m_manager_instance.get_named_value(ANCHOR_SCREEN_NAME,
            UIOverrideManager.UIOverrideType.Anchor, ANCHOR_OVERRIDE_TYPE_ONE) as NamedValueObject;
        NamedValueObject test_anchor_three =
            m_manager_instance.get_named_value(BOTH_TYPES_SCREEN_NAME,
            UIOverrideManager.UIOverrideType.Anchor, ANCHOR_OVERRIDE_TYPE_ONE) as NamedValueObject;
        NamedValueObject test_anchor_four =
            m_manager_instance.get_named_value(BOTH_TYPES_SCREEN_NAME,
            UIOverrideManager.UIOverrideType.Anchor, ANCHOR_OVERRIDE_TYPE_TWO) as NamedValueObject;

        // All six holders must already exist in the manager before the settings are applied,
        // because set_active is expected to fill existing entries.
        UnitTest.Assert.isNotNull(test_color_two);
        UnitTest.Assert.isNotNull(test_color_three);
        UnitTest.Assert.isNotNull(test_color_four);
        UnitTest.Assert.isNotNull(test_anchor_two);
        UnitTest.Assert.isNotNull(test_anchor_three);
        UnitTest.Assert.isNotNull(test_anchor_four);

        UnitTest.Assert.isTrue(test_color_two.Value == null || test_color_two.Value == null);
        UnitTest.Assert.isTrue(test_color_three.Value == null || test_color_three.Value == null);
        UnitTest.Assert.isTrue(test_color_four.Value == null || test_color_four.Value == null);
        
        UnitTest.Assert.isNull(test_anchor_two.get_value());
        UnitTest.Assert.isNull(test_anchor_three.get_value());
        UnitTest.Assert.isNull(test_anchor_four.get_value());


        // test setting the override settings
        test_override_settings.set_active(true, m_manager_instance);
        // Red went to ColorScreen and yellow to CombinationScreen under the same name, so each
        // holder must show its own screen's colour.
        UnitTest.Assert.isTrue(test_color_two.Value.Color == Color.red);
        UnitTest.Assert.isTrue(test_color_three.Value.Color == Color.yellow);
        // The control holder must be untouched by set_active(true).
        UnitTest.Assert.isTrue(test_color_four.Value == null || test_color_four.Value == null);

        UnitTest.Assert.isTrue(test_anchor_two.get_value() == anchor_override_1);
        UnitTest.Assert.isTrue(test_anchor_three.get_value() == anchor_override_2);
        UnitTest.Assert.isNull(test_anchor_four.get_value());

        // test clearing the override settings - should get back to the original values
        test_override_settings.set_active(false, m_manager_instance);
        UnitTest.Assert.isTrue(test_color_two.Value == null || test_color_two.Value == null);
        UnitTest.Assert.isTrue(test_color_three.Value == null || test_color_three.Value == null);
        UnitTest.Assert.isTrue(test_color_four.Value == null || test_color_four.Value == null);

        UnitTest.Assert.isNull(test_anchor_two.get_value());
        UnitTest.Assert.isNull(test_anchor_three.get_value());
        UnitTest.Assert.isNull(test_anchor_four.get_value());
    }
}
