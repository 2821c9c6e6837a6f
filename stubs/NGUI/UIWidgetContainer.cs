// Stand-in for NGUI's UIWidgetContainer (not in the repo): the marker base of scripts that contain widgets
// (toggles, sliders, grids, tables).
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour { }
