using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour
{
	[SerializeField] string m_scene_name;
	[SerializeField] UISlider m_loading_progress_bar;
	[SerializeField] GameObject m_loading_progress_object;
	[SerializeField] UIButtonAction m_progress_button;
	[SerializeField] [Range(0.1f, 1f)] float m_fake_target;
	[SerializeField] [Range(0.1f, 10f)] float m_fake_speed;
	[SerializeField] [Range(0.1f, 2f)] float m_continue_button_delay;

	AsyncOperation m_async;
	
	IEnumerator load_level_coroutine()
	{
		// Loading fake setup
		m_loading_progress_bar.value = 0f;

		// The bar fills at m_fake_speed per second until it reaches m_fake_target, before any real
		// loading starts. For example, a speed of 2 and a target of 0.5 take about 0.25 seconds.
		while (m_loading_progress_bar.value < m_fake_target)
		{	
			m_loading_progress_bar.value += Time.deltaTime * m_fake_speed;
			yield return new WaitForFixedUpdate();
		}

		m_async = SceneManager.LoadSceneAsync(m_scene_name);
		// Activation is held back so the new scene only replaces this one after the continue
		// button is pressed.
		m_async.allowSceneActivation = false;

		// Actual level loading
		while (m_async.progress < 0.9f)
		{
			yield return new WaitForEndOfFrame();
		}

		loading_mostly_finished();
	}

	void Start()
	{
		if (Debug.isDebugBuild)
		{
			DebugManager.LogLevel = LogLevel.Debug;
		}

		StartCoroutine(load_level_coroutine());

		if (m_progress_button != null)
		{
			m_progress_button.gameObject.SetActive(false);
			// The button stays hidden until loading is mostly finished, so it cannot be pressed
			// while m_async is still null.
			m_progress_button.m_button_action += on_button_press;
		}
	}

	// Hook for fast forwarding loading bar if actual loading was faster than fake animation.
	void Update()
	{
		if (m_async != null)
		{
			// Max keeps the bar from moving backwards when the real progress is below the fake
			// value.
			m_loading_progress_bar.value = Mathf.Max(m_loading_progress_bar.value, m_async.progress);
		}
	}

	void loading_mostly_finished()
	{
		StartCoroutine(delay_showing_continue_button_coroutine());
	}

	IEnumerator delay_showing_continue_button_coroutine()
	{
		yield return new WaitForSeconds(m_continue_button_delay);

		m_loading_progress_object.SetActive(false);
		// m_progress_button is used here without a null check, even though Start checks it for
		// null.
		m_progress_button.gameObject.SetActive(true);
	}

	void on_button_press()
	{
		StartCoroutine(finish_loading_coroutine());
	}

	IEnumerator finish_loading_coroutine()
	{
		// Tell the SceneManager to switch to the loaded scene
		// And wait for it...
		// (This gets around a bug where a scene transition could happen mid button press)
		m_async.allowSceneActivation = true;
		yield return m_async;
	}

}
