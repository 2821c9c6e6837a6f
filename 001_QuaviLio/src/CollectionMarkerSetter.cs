using UnityEngine;

/// <summary>
/// Script to mark the a tier manually if the tier line spawns out of place in the preview panel. 
/// </summary>
public class CollectionMarkerSetter : MonoBehaviour
{
    // Auto-attaches a marker component to this object that will mark a gameobject in the scroll panel
    void Start()
    {
        // Adds a named-position marker carrying this object's name each time the object starts.
        ScrollingPanelMarker marker = gameObject.AddComponent<ScrollingPanelMarker>();
        marker.TargetName = gameObject.name;
        marker.Type = ScrollingPanelMarker.MarkerType.NamedPosition;
    }
}       // End of CollectionMarkerSetter class.
