using UnityEngine;

/*
 * Changes the color of the text in the object's TextMesh.
 * The Tint Color isn't used since it causes the color to wash out.
 **/
[RequireComponent(typeof(Renderer))]
public class TextColorChanger : MonoBehaviour
{
    [SerializeField]
    private Color m_my_color = Utility.COLOR_WHITE;

    // Use this for initialization
    void Start()
    {
        if (GetComponent<Renderer>() != null && GetComponent<Renderer>().material != null)
        {
            // Accessing material creates a per-renderer instance, so only this object is
            // recolored.
            GetComponent<Renderer>().material.color = m_my_color;
        }
    }
}
