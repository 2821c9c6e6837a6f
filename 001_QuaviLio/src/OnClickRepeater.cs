/*
 * Repeats a message while the object is held down. On press it waits m_delay seconds, then sends
 * m_message to this GameObject every m_click_rate seconds until release. Every press or release
 * stops the running coroutine first, so at most one repeat loop runs.
 */
using UnityEngine;

/// <summary>
/// Listens to the OnPress or OnClick events and then send calls the Message to this gameobject
/// </summary>
public class OnClickRepeater : OnClickBase {
  public const string ON_CLICK = "OnClick";
  public const string ON_PRESS = "OnPress";

  [SerializeField]
  private float m_delay;
  [SerializeField]
  private float m_click_rate;
  [SerializeField]
  private string m_message = ON_CLICK;

  public string Message { get { return m_message; }  set { m_message = value; } }
  public float Delay { get { return m_delay; }  set { m_delay = value; } }
  public float ClickRate { get { return m_click_rate; }  set { m_click_rate = value; } }

  void OnPress(bool is_pressed)
  {
    StopAllCoroutines();

    if (is_pressed && (gameObject.activeInHierarchy)) {
      StartCoroutine(repeat_coroutine());
    }
  }

  System.Collections.IEnumerator repeat_coroutine()
  {
    yield return new WaitForSeconds(m_delay);

    while (true) {
      // OnPress is sent with true to act like a held press; any other message may have no
      // receiver.
      if (m_message == ON_PRESS)
          SendMessage(ON_PRESS, true);
      else
          SendMessage(m_message, SendMessageOptions.DontRequireReceiver);

      yield return new WaitForSeconds(m_click_rate);
    }
  }
}
