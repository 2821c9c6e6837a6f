// Stand-in for Unity's input (the engine is not here): there is no touch screen, keyboard or mouse, so no touches,
// no keys, no buttons, axes at 0 and no acceleration, unless a test gives touches (Input.SetTouches), released keys
// (Input.SetKeysUp: a device's back and menu buttons) or an acceleration (Input.SetAcceleration) - stand-in extras.
// The on-screen keyboard keeps the text it was opened with; a test sets `text` and then `done` (or `active` = false)
// to finish it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum TouchType { Direct = 0, Indirect = 1, Stylus = 2 }
    public enum DeviceOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, FaceUp = 5, FaceDown = 6 }
    public enum IMECompositionMode { Auto = 0, On = 1, Off = 2 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }
        public float maximumPossiblePressure { get; set; }
        public TouchType type { get; set; }
        public float altitudeAngle { get; set; }
        public float azimuthAngle { get; set; }
        public float radius { get; set; }
        public float radiusVariance { get; set; }
    }

    public struct AccelerationEvent
    {
        internal Vector3 m_Acceleration;
        internal float m_TimeDelta;
        public Vector3 acceleration { get { return m_Acceleration; } }
        public float deltaTime { get { return m_TimeDelta; } }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Delete = 127, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263,
        Keypad8 = 264, Keypad9 = 265, KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269,
        KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        F13 = 294, F14 = 295, F15 = 296,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
        Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47, Colon = 58, Semicolon = 59, Less = 60,
        Equals = 61, Greater = 62, Question = 63, At = 64, LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94,
        Underscore = 95, BackQuote = 96,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
        RightAlt = 307, LeftAlt = 308, RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310,
        LeftWindows = 311, RightWindows = 312, AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329,
        JoystickButton0 = 330, JoystickButton1 = 331, JoystickButton2 = 332, JoystickButton3 = 333, JoystickButton4 = 334,
        JoystickButton5 = 335, JoystickButton6 = 336, JoystickButton7 = 337, JoystickButton8 = 338, JoystickButton9 = 339,
        JoystickButton10 = 340, JoystickButton11 = 341, JoystickButton12 = 342, JoystickButton13 = 343, JoystickButton14 = 344,
        JoystickButton15 = 345, JoystickButton16 = 346, JoystickButton17 = 347, JoystickButton18 = 348, JoystickButton19 = 349,
    }

    public sealed class Gyroscope
    {
        public bool enabled { get; set; }
        /// <summary>
        /// Always zero, like the gyroscope's other readings (attitude is identity), unlike Unity,
        /// where an enabled gyroscope reports the device's motion.
        /// </summary>
        public Vector3 rotationRate { get { return Vector3.zero; } }
        public Vector3 rotationRateUnbiased { get { return Vector3.zero; } }
        public Vector3 gravity { get { return Vector3.zero; } }
        public Vector3 userAcceleration { get { return Vector3.zero; } }
        public Quaternion attitude { get { return Quaternion.identity; } }
        public float updateInterval { get; set; } = 0.0167f;
    }

    public sealed class Compass
    {
        public bool enabled { get; set; }
        /// <summary>
        /// Always zero, unlike Unity, which reports the device's heading while the compass is
        /// enabled.
        /// </summary>
        public float magneticHeading { get { return 0f; } }
        public float trueHeading { get { return 0f; } }
        public float headingAccuracy { get { return 0f; } }
        public Vector3 rawVector { get { return Vector3.zero; } }
        public double timestamp { get { return 0.0; } }
    }

    public sealed class Input
    {
        private static Touch[] s_touches = new Touch[0];
        private static Vector3 s_acceleration = Vector3.zero;
        private static readonly Gyroscope s_gyro = new Gyroscope();
        private static readonly Compass s_compass = new Compass();

        /// Stand-in extra: the touches that Input reports from now on (until set again); none by default.
        public static void SetTouches(params Touch[] touches) { s_touches = touches != null ? (Touch[])touches.Clone() : new Touch[0]; }
        /// Stand-in extra: the acceleration that Input reports from now on; zero by default.
        public static void SetAcceleration(Vector3 acceleration) { s_acceleration = acceleration; }
        /// Stand-in extra: the keys released now, as a device's back or menu button is, which Input reports released
        /// in the next frame only, as Unity does; none by default.
        public static void SetKeysUp(params KeyCode[] keys) { s_keys_up = keys != null ? (KeyCode[])keys.Clone() : new KeyCode[0]; s_keys_up_frame = Time.frameCount + 1; }
        private static KeyCode[] s_keys_up = new KeyCode[0];
        private static int s_keys_up_frame;

        public static Touch[] touches { get { return (Touch[])s_touches.Clone(); } }
        public static int touchCount { get { return s_touches.Length; } }
        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= s_touches.Length) throw new ArgumentException("Index out of bounds.");
            return s_touches[index];
        }
        /// <summary>
        /// Fixed true, unlike Unity, where it depends on the device.
        /// </summary>
        public static bool touchSupported { get { return true; } }
        public static bool touchPressureSupported { get { return false; } }
        public static bool stylusTouchSupported { get { return false; } }
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static bool mousePresent { get { return false; } }

        public static Vector3 acceleration { get { return s_acceleration; } }
        /// <summary>
        /// No events even after SetAcceleration, unlike Unity, which reports here the acceleration
        /// measurements taken during the last frame.
        /// </summary>
        public static int accelerationEventCount { get { return 0; } }
        public static AccelerationEvent[] accelerationEvents { get { return new AccelerationEvent[0]; } }
        public static AccelerationEvent GetAccelerationEvent(int index) { throw new ArgumentException("Index out of bounds."); }
        public static Gyroscope gyro { get { return s_gyro; } }
        public static Compass compass { get { return s_compass; } }
        public static bool compensateSensors { get; set; } = true;
        /// <summary>
        /// Always Portrait, unlike Unity, which reports the device's physical orientation.
        /// </summary>
        public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.Portrait; } }
        public static LocationService location { get; } = new LocationService();

        public static bool GetKey(KeyCode key) { return false; }
        /// <summary>
        /// The string overloads here never throw, unlike Unity, which throws an ArgumentException
        /// for an unknown key name. GetKeyUp(string) also stays false for a key given to SetKeysUp.
        /// </summary>
        public static bool GetKey(string name) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyDown(string name) { return false; }
        public static bool GetKeyUp(KeyCode key) { return Time.frameCount == s_keys_up_frame && Array.IndexOf(s_keys_up, key) >= 0; }
        public static bool GetKeyUp(string name) { return false; }
        /// <summary>
        /// An unknown button or axis name gives false or 0 in this stub, unlike Unity, which throws
        /// an ArgumentException for a name not set up in the input settings.
        /// </summary>
        public static bool GetButton(string buttonName) { return false; }
        public static bool GetButtonDown(string buttonName) { return false; }
        public static bool GetButtonUp(string buttonName) { return false; }
        public static float GetAxis(string axisName) { return 0f; }
        public static float GetAxisRaw(string axisName) { return 0f; }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static bool anyKey { get { return false; } }
        public static bool anyKeyDown { get { return false; } }
        public static string inputString { get { return ""; } }
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static Vector2 mouseScrollDelta { get { return Vector2.zero; } }
        public static string compositionString { get { return ""; } }
        public static IMECompositionMode imeCompositionMode { get; set; }
        public static Vector2 compositionCursorPos { get; set; }
        public static bool imeIsSelected { get { return false; } }
        public static bool backButtonLeavesApp { get; set; }
        public static void ResetInputAxes() { }
        public static string[] GetJoystickNames() { return new string[0]; }
    }

    public enum LocationServiceStatus { Stopped = 0, Initializing = 1, Running = 2, Failed = 3 }
    public struct LocationInfo
    {
        public float latitude { get { return 0f; } }
        public float longitude { get { return 0f; } }
        public float altitude { get { return 0f; } }
        public float horizontalAccuracy { get { return 0f; } }
        public float verticalAccuracy { get { return 0f; } }
        public double timestamp { get { return 0.0; } }
    }
    /// No location: the service never runs.
    public sealed class LocationService
    {
        public bool isEnabledByUser { get { return false; } }
        public LocationServiceStatus status { get { return LocationServiceStatus.Stopped; } }
        public LocationInfo lastData { get { return new LocationInfo(); } }
        /// <summary>
        /// Start does nothing and status stays Stopped, unlike Unity, which moves to Initializing
        /// and then to Running or Failed.
        /// </summary>
        public void Start() { }
        public void Start(float desiredAccuracyInMeters) { }
        public void Start(float desiredAccuracyInMeters, float updateDistanceInMeters) { }
        public void Stop() { }
    }

    public enum TouchScreenKeyboardType
    {
        Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6,
        EmailAddress = 7, NintendoNetworkAccount = 8, Social = 9, Search = 10,
    }

    public struct RangeInt
    {
        public int start;
        public int length;
        public RangeInt(int start, int length) { this.start = start; this.length = length; }
        public int end { get { return start + length; } }
    }

    public class TouchScreenKeyboard
    {
        public enum Status { Visible = 0, Done = 1, Canceled = 2, LostFocus = 3 }

        private static TouchScreenKeyboard s_current;
        private Status m_status = Status.Visible;
        private bool m_active = true;

        /// <summary>
        /// autocorrection, multiline, secure and alert are ignored, while Unity passes them on to
        /// the native keyboard.
        /// </summary>
        public TouchScreenKeyboard(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder, int characterLimit)
        {
            this.text = text ?? "";
            type = keyboardType;
            this.characterLimit = characterLimit;
            this.textPlaceholder = textPlaceholder ?? "";
        }

        public static TouchScreenKeyboard Open(string text) { return Open(text, TouchScreenKeyboardType.Default, true, false, false, false, "", 0); }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType) { return Open(text, keyboardType, true, false, false, false, "", 0); }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection) { return Open(text, keyboardType, autocorrection, false, false, false, "", 0); }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline) { return Open(text, keyboardType, autocorrection, multiline, false, false, "", 0); }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure) { return Open(text, keyboardType, autocorrection, multiline, secure, false, "", 0); }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert) { return Open(text, keyboardType, autocorrection, multiline, secure, alert, "", 0); }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder) { return Open(text, keyboardType, autocorrection, multiline, secure, alert, textPlaceholder, 0); }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder, int characterLimit)
        {
            if (s_current != null && s_current.m_active) s_current.m_active = false;
            s_current = new TouchScreenKeyboard(text, keyboardType, autocorrection, multiline, secure, alert, textPlaceholder, characterLimit);
            return s_current;
        }

        public string text { get; set; }
        public string textPlaceholder { get; private set; }
        public TouchScreenKeyboardType type { get; private set; }
        public int characterLimit { get; set; }
        /// Visible until the keyboard is finished (done or active = false) or canceled.
        public Status status { get { return m_status; } }
        /// False until a test sets it (stand-in extra setter) or sets active to false.
        public bool done
        {
            get { return m_status == Status.Done; }
            set { if (value) { m_status = Status.Done; m_active = false; } else if (m_status == Status.Done) { m_status = Status.Visible; } }
        }
        public bool wasCanceled
        {
            get { return m_status == Status.Canceled; }
            set { if (value) { m_status = Status.Canceled; m_active = false; } }
        }
        public bool active
        {
            get { return m_active; }
            set
            {
                m_active = value;
                if (!value && m_status == Status.Visible) m_status = Status.Done;
                if (value && m_status != Status.Visible) m_status = Status.Visible;
            }
        }
        public bool canGetSelection { get { return true; } }
        public bool canSetSelection { get { return true; } }
        public RangeInt selection { get; set; }
        public int targetDisplay { get; set; }

        /// <summary>
        /// Fixed true, unlike Unity, where it is false on platforms without an on-screen keyboard.
        /// </summary>
        public static bool isSupported { get { return true; } }
        public static bool hideInput { get; set; }
        public static bool visible { get { return s_current != null && s_current.m_active; } }
        /// <summary>
        /// While a keyboard is visible, gives a fixed band of the full screen width and 40% of its
        /// height at the origin (1920 by 1080 gives 1920 by 432), unlike Unity, which reports the
        /// area the native keyboard covers.
        /// </summary>
        public static Rect area { get { return visible ? new Rect(0f, 0f, Screen.width, Screen.height * 0.4f) : new Rect(); } }
        public static bool isInPlaceEditingAllowed { get { return false; } }
    }
}
