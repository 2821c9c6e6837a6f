// Stand-in for NGUI's UICamera (not in the repo): the camera script that turns touches into UI events sent by
// SendMessage (OnPress, OnClick...). It holds the event state (current touch, hovered and selected object);
// the stand-in extra UICamera.Click(go) delivers a whole click to an object the way NGUI does.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public enum EventType { World_3D, UI_3D, World_2D, UI_2D }
    public enum ControlScheme { Mouse, Touch, Controller }
    public enum ClickNotification { None, Always, BasedOnDelta }

    /// One touch (or the mouse) as NGUI follows it.
    public class MouseOrTouch
    {
        public Vector2 pos;
        public Vector2 lastPos;
        public Vector2 delta;
        public Vector2 totalDelta;
        public GameObject last;
        public GameObject current;
        public GameObject pressed;
        public GameObject dragged;
        public float pressTime;
        public float clickTime;
        public ClickNotification clickNotification = ClickNotification.Always;
        public bool touchBegan = true;
        public bool pressStarted;
        public bool dragStarted;
        public int ignoreDelta;
    }

    /// The UI cameras that are enabled.
    public static List<UICamera> list = new List<UICamera>();
    /// The touch whose event is being sent (null outside of an event).
    public static MouseOrTouch currentTouch;
    /// The id of the current touch (-1 the left mouse button).
    public static int currentTouchID = -100;
    /// The UI camera that sends the current event.
    public static UICamera current;
    /// The object under the touch or mouse.
    public static GameObject hoveredObject;
    /// The object that has the keyboard focus.
    public static GameObject selectedObject;
    /// Whether the current touch is being dragged.
    public static bool isDragging;
    /// When set, every UI event is also sent to this object.
    public static GameObject genericEventHandler;
    /// The position of the last touch.
    public static Vector2 lastTouchPosition;
    /// What the last Raycast hit.
    public static RaycastHit lastHit;
    public static ControlScheme currentScheme = ControlScheme.Touch;
    /// Called when the screen size changed.
    public static Action onScreenResize;

    public EventType eventType = EventType.UI_3D;
    /// The layers that receive events (a bit mask).
    public int eventReceiverMask = -1;
    public bool useMouse = true;
    public bool useTouch = true;
    public bool useKeyboard = true;
    public bool useController = true;
    public float mouseDragThreshold = 4f;
    public float mouseClickThreshold = 10f;
    public float touchDragThreshold = 40f;
    public float touchClickThreshold = 40f;

    /// The Camera component next to this script.
    public Camera cachedCamera { get { return GetComponent<Camera>(); } }
    /// The camera of the first enabled UICamera (null when there is none).
    public static Camera mainCamera
    {
        get
        {
            foreach (UICamera c in list) if (c != null && c.cachedCamera != null) return c.cachedCamera;
            return null;
        }
    }
    /// The first enabled UICamera.
    public static UICamera first { get { return list.Count > 0 ? list[0] : null; } }
    /// True while the touch or mouse is over a UI object.
    public static bool isOverUI { get { return hoveredObject != null; } }

    private void OnEnable() { if (!list.Contains(this)) list.Add(this); }
    private void OnDisable() { list.Remove(this); }

    /// Sends a UI event to the object (and to genericEventHandler), as NGUI does.
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go == null || !go.activeInHierarchy) return;
        go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
        if (genericEventHandler != null && genericEventHandler != go)
            genericEventHandler.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }

    /// Finds the UI object under a screen position, as NGUI does before it sends a touch's events: the nearest
    /// collider of an active object that an enabled UI camera's ray through the position hits, among the layers
    /// that the camera draws and takes events from. Sets hoveredObject (and lastHit); false when there is none.
    public static bool Raycast(Vector3 inPos)
    {
        foreach (UICamera cam in list)
        {
            Camera camera = cam != null ? cam.cachedCamera : null;
            if (camera == null) continue;
            Vector3 viewport = camera.ScreenToViewportPoint(inPos);
            if (viewport.x < 0f || viewport.x > 1f || viewport.y < 0f || viewport.y > 1f) continue;
            foreach (RaycastHit hit in Physics.RaycastAll(camera.ScreenPointToRay(inPos), camera.farClipPlane - camera.nearClipPlane, camera.cullingMask & cam.eventReceiverMask))
            {
                if (!hit.collider.gameObject.activeInHierarchy) continue;
                lastHit = hit;
                hoveredObject = hit.collider.gameObject;
                return true;
            }
        }
        hoveredObject = null;
        return false;
    }

    /// Stand-in extra (not NGUI): a touch that goes down and up on the object without moving. It sends
    /// OnPress(true), OnPress(false) and OnClick by SendMessage, with currentTouch (and hoveredObject) set to
    /// the object while it runs; once the touch is lifted it hovers nothing. Tests and the start click buttons with it. Like NGUI's raycast, the touch reaches only
    /// an object with an enabled collider (not one without a collider, nor a disabled button): else nothing is sent.
    public static void Click(GameObject go)
    {
        if (go == null || !Array.Exists(go.GetComponents<Collider>(), c => c.enabled)) return;
        MouseOrTouch previous = currentTouch;
        int previous_id = currentTouchID;
        var touch = new MouseOrTouch { current = go, last = go, pressed = go, pressTime = Time.unscaledTime, clickTime = Time.unscaledTime };
        currentTouch = touch;
        currentTouchID = -1;
        hoveredObject = go;
        try
        {
            Notify(go, "OnPress", true);
            selectedObject = go;
            Notify(go, "OnPress", false);
            if (touch.clickNotification != ClickNotification.None) Notify(go, "OnClick", null);
        }
        finally
        {
            currentTouch = previous;
            currentTouchID = previous_id;
            hoveredObject = null;
        }
    }

    /// Stand-in extra (not NGUI): Click on the component's object.
    public static void Click(Component c) { if (c != null) Click(c.gameObject); }
}
