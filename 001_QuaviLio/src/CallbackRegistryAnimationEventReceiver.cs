/*
 * Forwards animation events that call on_animation_event_receiver to a callback registry. The
 * event's string parameter becomes the callback name, and the configured int and GameObject are
 * passed along with it. The call goes either to the default registry or up a chain of registries
 * found from this object, stopping at the first one that handles it. CallbackNames lets a registry
 * list in advance which names this object's Animation clips will fire.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//This class is used to trigger a call back registry when an animation event reaches this component.
public class CallbackRegistryAnimationEventReceiver : MonoBehaviour, ICallbackConsumer
{
    [SerializeField] private int        m_callback_parameter;
    [SerializeField] private GameObject m_callback_object;
    [SerializeField] private bool       m_use_default_registry;
    private ICallbackRegistry           m_callback_registry;

    /// <summary>
    /// Lazy iterator: it yields nothing when there is no Animation component and skips states
    /// without a clip.
    /// </summary>
    IEnumerable<string> ICallbackConsumer.CallbackNames
    {
        get
        {
            Animation animation = GetComponent<Animation>();
            if (animation == null)
            {
                yield break;
            }

            foreach (AnimationState animation_state in animation)
            {
                if (animation_state.clip == null)
                {
                    continue;
                }

                foreach (AnimationEvent anim_event in animation_state.clip.events)
                {
                    // Unity dispatches animation events by function name, so this literal must
                    // match the receiver method's name.
                    if (anim_event.functionName == "on_animation_event_receiver")
                    {
                        yield return anim_event.stringParameter;
                    }
                }
            }
        }
    }

    bool ICallbackConsumer.UseDefaultRegistry
    {
        get { return m_use_default_registry; }
    }

    public void on_animation_event_receiver(string call_back_name)
    {
        if (string.IsNullOrEmpty(call_back_name))
        {
            return;
        }

        if (m_use_default_registry)
        {
            DefaultCallbackRegistry.Instance.call(call_back_name, m_callback_parameter, m_callback_object);

            return;
        }

        // The first registry found is cached and reused as the start of the chain for later
        // events.
        if (m_callback_registry == null)
        {
            m_callback_registry = CallbackRegistry.find_registry(gameObject);
            if (m_callback_registry == null)
            {
                return;
            }
        }

        // Search through chains of callback registries going up the hierarchy (up to Dialog or Popup).
        for (ICallbackRegistry callback_registry = m_callback_registry;
             callback_registry != null; callback_registry = CallbackRegistry.find_registry(gameObject, callback_registry))
        {
            // A true result means the registry handled the name, and the search stops. Otherwise
            // find_registry is asked for the next registry after this one, and the loop ends when
            // it returns null.
            if (callback_registry.call(call_back_name, m_callback_parameter, m_callback_object))
            {
                break;
            }
        }
    }
}
