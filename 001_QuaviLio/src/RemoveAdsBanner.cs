/*
 * Supplies an in-house banner that draws one strip of a texture atlas across the screen and turns
 * a tap on it into a remove-ads purchase attempt. It plugs into the ad system through
 * AdWrapperBase and IBanner and into input through IInputLayer, and it reports back by sending
 * closedBanner and failedToLoadBanner messages to the callback object found in initialize.
 * m_ads_enabled gates the drawing and timing coroutines, while m_is_showing controls whether the
 * banner is drawn and receives touches.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


public class RemoveAdsBanner : AdWrapperBase, IBanner, IInputLayer
{
    private const float BANNER_HEIGHT = 80.0f;
    private const float BANNER_WIDTH = 512.0f;
    private const float ATLAS_HEIGHT = 256f;
    private const float BANNER_SEPARATION = 5.0f;
    private const int NUM_BANNERS_PER_ATLAS = 3;

    /// <summary>
    /// The value copied into display_count by show_as_next_banner.
    /// </summary>
    [SerializeField]
    private int display_frequency = 25;

    [System.Serializable]
    public class Banner
    {
        public Banner(string name, string purchase, bool enabled)
        {
            m_name = name;
            m_purchase_id = purchase;
        }
        public string m_name;
        public string m_purchase_id;
    }

    [SerializeField]
    Banner m_banner;


    [SerializeField]
    UnityEngine.Texture m_banner_atlas;     // (512 x 256)

    [SerializeField]
    int m_atlas_index;

    /// <summary>
    /// Incremented each time the ad system reports another banner loaded, and set to
    /// display_frequency by show_as_next_banner.
    /// </summary>
    int display_count;

    float m_banner_interrupt_time = 60.0f;

    float m_banner_display_time;

    public static bool m_enabled = true;
    public static bool Enabled { get { return m_enabled; } set { m_enabled = value; } }

    private bool m_ads_enabled;

    private bool m_is_showing;

    float m_normalized_banner_height;
    float m_normalized_true_height;

    GameObject m_callback_object;

    Rect m_display_rect;
    Rect m_source_rect;

    private static RemoveAdsBanner s_instance;
    private static RemoveAdsBanner Instance
    {
        get { return s_instance; }
        set { s_instance = value; }
    }


    public override string get_identity()
    {
        return "RemoveAdsBanner";
    }

    /// <summary>
    /// Precomputes the geometry. The strip height is 80/255, about 0.314 of the atlas, and each
    /// slot is 1/3, about 0.333. The on-screen rect keeps the 512:80 ratio at full width, so a
    /// screen 1080 pixels wide gives a height of 168.75. show_as_next_banner does nothing until
    /// this has set the instance.
    /// </summary>
    public override void initialize(string callback_handler)
    {
        Instance = this;
        m_normalized_banner_height = (BANNER_HEIGHT / (ATLAS_HEIGHT - 1.0f));
        m_normalized_true_height = 1.0f / NUM_BANNERS_PER_ATLAS;

        m_display_rect.width = Screen.width;
        m_display_rect.height = (BANNER_HEIGHT / BANNER_WIDTH) * Screen.width;
        m_display_rect.x = 0;

        m_source_rect = new Rect();
        m_source_rect.width = 1;
        // The negative height means the sampled band runs downward from the y set in
        // display_banner.
        m_source_rect.height = -m_normalized_banner_height;
        m_source_rect.x = 0;

        m_callback_object = GameObject.Find(callback_handler);

        AdSystem.OnBannerLoadedEvent += other_banner_loaded_listener;
    }

    public override void shutdown()
    {
        ((IBanner)this).disable();
    }

    public override void enable_test_mode()
    {
    }

    public override void create_platform_banner(Dictionary<string, object> value_table)
    {
    }

    public override void create_platform_interstitial(Dictionary<string, object> value_table)
    {
    }

    bool IBanner.enable(int refresh_frequency_in_sec, AdSystemBannerPosition position, string params_in)
    {
        return false;
    }

    /// <summary>
    /// Does nothing unless ads are enabled; otherwise it leaves the input stack if showing and
    /// stops both coroutines by name.
    /// </summary>
    void IBanner.disable()
    {
        if (!m_ads_enabled)
        {
            return;
        }

        m_ads_enabled = false;

        if (m_is_showing)
        {
            m_is_showing = false;
            InputManager.input_layer -= this;
        }

        CoroutineManager.Instance.stop_coroutine(this, "remove_ads_banner_display_coroutine");
        CoroutineManager.Instance.stop_coroutine(this, "remove_ads_banner_update_coroutine");
    }

    /// <summary>
    /// Joins the input stack only on the change from hidden to shown, so the layer is never added
    /// twice and one Displayed event is logged per showing.
    /// </summary>
    void IBanner.show()
    {
        if (!m_is_showing)
        {
            m_is_showing = true;
            InputManager.input_layer += this;
            CoinDozerMetricsHandler.track_remove_ads_event("Displayed", "RemoveAdsBanner");
        }
    }

    void IBanner.hide()
    {
        if (m_is_showing)
        {
            m_is_showing = false;
            InputManager.input_layer -= this;
        }
    }

    void IBanner.next()
    {
        fail_banner();
    }

    #region coroutine_listener
    public IEnumerator display_banner()
    {
        display_count = 0;
        while (m_ads_enabled)
        {
            if (m_is_showing && m_banner_atlas != null)
            {
                GL.PushMatrix();
                GL.LoadPixelMatrix();

                // Slot start plus strip height; with the negative source height the band starts at
                // the slot start. Index 4 gives slot 1, y ≈ 0.647 and a band from 0.333 to 0.647.
                m_source_rect.y = (m_normalized_true_height * (m_atlas_index % NUM_BANNERS_PER_ATLAS)) + m_normalized_banner_height;
                Graphics.DrawTexture(m_display_rect, m_banner_atlas, m_source_rect, 0, 0, 0, 0, null);
                GL.PopMatrix();
            }

            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// After each display period, if still enabled, sends closedBanner and failedToLoadBanner to
    /// the callback object and then ends.
    /// </summary>
    public IEnumerator update_banner()
    {
        while (m_ads_enabled)
        {
            yield return new WaitForSeconds(m_banner_display_time);

            if (m_ads_enabled)
            {
                if (m_callback_object != null)
                {
                    string payload = "RemoveAdsBanner:";
                    m_callback_object.SendMessage("closedBanner", payload, SendMessageOptions.DontRequireReceiver);
                }
                fail_banner();
                yield break;
            }
        }
    }

    public IEnumerator interrupt_banner()
    {
        yield return new WaitForSeconds(m_banner_interrupt_time);

        AdSystem.reset_banner_priority_cycle();
        yield break;
    }

    #endregion

    #region input_listener

    /// <summary>
    /// Lets touches pass unless the first touch ends inside the banner rect. Such a tap closes the
    /// banner and is swallowed. When offline nothing more happens; when online it starts the
    /// purchase of m_banner.m_purchase_id and then sends failedToLoadBanner.
    /// </summary>
    bool IInputLayer.should_continue_processing(List<TouchResult> touches)
    {
        if (touches.Count < 1)
        {
            return true;
        }

        if (!m_display_rect.Contains(touches[0].ScreenTouchPosition))
        {
            return true;
        }

        if (touches[0].Phase != TouchPhase.Ended)
        {
            return true;
        }

        close_banner();

        if (!NetworkStateManager.isConnected)
        {
            return false;
        }
        SessionManager.start_new_session_on_resume = false;
        CoinDozerMetricsHandler.track_remove_ads_event("Pressed", "RemoveAdsBanner");

        MonoBehaviourSingleton<ShopManager>.Instance.attempt_purchase_by_name(m_banner.m_purchase_id, "RemoveAdsBanner");

        fail_banner();
        return false;
    }

    #endregion


    private void other_banner_loaded_listener()
    {
        display_count++;
    }

    private void fail_banner()
    {
        if (m_callback_object != null)
        {
            m_callback_object.SendMessage("failedToLoadBanner", "RemoveAdsBanner:", SendMessageOptions.DontRequireReceiver);
        }
    }

    private void close_banner()
    {
        if (m_callback_object != null)
        {
            string payload = "RemoveAdsBanner:";
            m_callback_object.SendMessage("closedBanner", payload, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Sets display_count to display_frequency (25 by default) and restarts the banner priority
    /// cycle. Does nothing before initialize has set the instance.
    /// </summary>
    public static void show_as_next_banner()
    {
        if (Instance != null)
        {
            Instance.display_count = Instance.display_frequency;
            AdSystem.reset_banner_priority_cycle();
        }
        return;
    }
}
