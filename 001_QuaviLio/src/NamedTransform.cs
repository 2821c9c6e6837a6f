/*
 * Tags a transform with an inspector-set name and a flag for inclusion in a random-transform list,
 * and exposes both read-only with the transform.
 */
using UnityEngine;

///Transform with a specific name attatched. Useful for locators.
[RequireComponent(typeof(Transform))]
public class NamedTransform : MonoBehaviour
{
    // =========================================================================================
    // Member Data...
    // =========================================================================================
    [SerializeField] private string m_name = string.Empty;
    /// <summary>
    /// Only read through AddToRandomTransformList; what uses it lies outside this class.
    /// </summary>
    [SerializeField] private bool m_add_to_random_transform_list;
    private Transform m_cached_transform = null;

    // =========================================================================================
    // Properties...
    // =========================================================================================
    public string Name
    {
        get
        {
            return m_name;
        }
    }

    public bool AddToRandomTransformList
    {
        get
        {
            return m_add_to_random_transform_list;
        }
    }

    public Transform Transform
    {
        get
        {
            // Filled on first access and filled again if the cached reference compares equal to
            // null.
            if (m_cached_transform == null)
                m_cached_transform = transform;
            return m_cached_transform;
        }
    }
}
