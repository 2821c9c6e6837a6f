/*
 * Drops coins by tapping the main screen by itself, and only in debug builds. Setting Mode sets
 * the redirect-ignore flags on PuzzleManagerUI and TutorialManager and chooses how Update
 * schedules taps. Random taps a random spot at random intervals. Intelligent waits for Plow's
 * fully-extended event, then taps each stored position on consecutive frames before waiting again.
 * Every tap is a simulated Began then Ended touch at a point scaled from screen fractions to
 * pixels.
 */
using UnityEngine;

public class AutoCoinDropper : MonoBehaviour
{
	public enum DropMode
	{
		Off,
		Random,
		Intelligent,
	}

	[SerializeField]
	private float m_x_min = 0.232f;
	[SerializeField]
	private float m_x_max = 0.765f;
	[SerializeField]
	private float m_y_min = 0.662f;
	[SerializeField]
	private float m_y_max = 0.830f;
	[SerializeField]
	private float m_min_delay = 0.1f;
	[SerializeField]
	private float m_max_delay = 0.5f;
	[SerializeField]
	private float m_intellegent_drop_plow_delay = 0.8f;
	/// <summary>
	/// These are screen fractions, not pixels; update_intelligent walks them in order, one per
	/// frame.
	/// </summary>
	[SerializeField]
	private Vector2[] m_intellegent_drop_touch_positions = new Vector2[]
	{
		new Vector2(0.375f, 0.71f),
		new Vector2(0.500f, 0.71f),
		new Vector2(0.625f, 0.71f),
		
		new Vector2(0.375f, 0.65f),
		new Vector2(0.500f, 0.65f),
		new Vector2(0.625f, 0.65f),
		
	};

	private float m_next_drop_time = 0.0f;
	private int m_touch_index = 0;
	private Vector2 m_touch_position = MathHelper.VECTOR2_ZERO;
	private DropMode m_mode = DropMode.Off;
	public DropMode Mode
	{
		get { return m_mode; }
		set
		{
			if (m_mode == value) { return; }
			m_mode = value;

			bool is_drop_mode = (m_mode != DropMode.Off);
			PuzzleManagerUI.IgnorePlayerRedirects = TutorialManager.IgnorePlayerRedirects = is_drop_mode;

			if (m_mode == DropMode.Intelligent)
			{
				// MaxValue parks Update until on_plow_fully_extended_listener schedules a run;
				// Random and Off use 0 so Update acts on the next frame.
				m_next_drop_time = float.MaxValue;
				Plow.on_plow_fully_extended_event += on_plow_fully_extended_listener;
			}
			else
			{
				m_next_drop_time = 0.0f;
				Plow.on_plow_fully_extended_event -= on_plow_fully_extended_listener;
			}
		}
	}

	private void Update()
	{
		if (!Debug.isDebugBuild) return;
		
		// Off (the default, until the debug menu turns it on) drops nothing, whatever the screen.
		if (Mode == DropMode.Off) return;
		
		if (Menus.CurrentScreen != ScreenType.Main) return;
		
		if (Time.time < m_next_drop_time) return;
		
		switch(Mode)
		{
			case DropMode.Off: return;
			case DropMode.Random: update_random(); break;
			case DropMode.Intelligent: update_intelligent(); break;
		}
		
		// simulate a tap on the screen
		InputManager.simulate_touch(m_touch_position, TouchPhase.Began);
		InputManager.simulate_touch(m_touch_position, TouchPhase.Ended);
	}

	private void update_random()
	{
		float time = Time.time;
		m_next_drop_time = time + Random.Range(m_min_delay, m_max_delay);
		float x = Random.Range(m_x_min, m_x_max);
		float y = Random.Range(m_y_min, m_y_max);
		// Example: on a 1080-pixel-wide screen the x range 0.232 to 0.765 gives 250.6 to 826.2
		// pixels.
		m_touch_position.Set(x * Screen.width, y * Screen.height);
	}

	private void update_intelligent()
	{
		float x = m_intellegent_drop_touch_positions[m_touch_index].x * Screen.width;
		float y = m_intellegent_drop_touch_positions[m_touch_index].y * Screen.height;
		m_touch_position.Set(x, y);

		++m_touch_index;
		// After the last position the index wraps to 0 and MaxValue waits for the next plow event;
		// otherwise 0 taps the next position next frame.
		if (m_touch_index >= m_intellegent_drop_touch_positions.Length)
		{
			m_touch_index = 0;
			m_next_drop_time = float.MaxValue;
		}
		else
		{
			m_next_drop_time = 0.0f;
		}
	}

	private void on_plow_fully_extended_listener(Plow plow)
	{
		if (m_next_drop_time != float.MaxValue) { return; }
		
		// The MaxValue check above ignores plow events while a run is still going. Example: at
		// time 10 the run is set for 10.8, but it is skipped if the limiter reports a later full
		// time such as 11.5. With no used indicators that time is negative infinity, so the run
		// always goes ahead.
		float next_drop_time = Time.time + m_intellegent_drop_plow_delay;
		// do not run if we can't call a drop sooner than the delay we were going to use
		if (next_drop_time < MonoBehaviourSingleton<CoinDropLimiter>.Instance.NextFullIndicatorsTime) { return; }
		
		m_next_drop_time = next_drop_time;
	}
}
