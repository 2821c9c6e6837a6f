// Stand-in for NGUI's UIInput (not in the repo): a text field. It holds its value (shown on its label, or the
// default text when empty), runs onChange when the value changes and onSubmit on Submit, with UIInput.current
// set; Insert types text through onValidate and characterLimit as a keyboard would.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public enum InputType { Standard, AutoCorrect, Password }
    public enum Validation { None, Integer, Float, Alphanumeric, Username, Name, Filename }
    public enum KeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }
    public enum OnReturnKey { Default, Submit, NewLine }
    /// Filters one typed character: returns the character to insert, or '\0' to drop it.
    public delegate char OnValidate(string text, int charIndex, char addedChar);

    /// The field whose onChange or onSubmit is running.
    public static UIInput current;
    /// The field that has the keyboard focus.
    public static UIInput selection;

    /// The label that shows the text.
    public UILabel label;
    public InputType inputType = InputType.Standard;
    public Validation validation = Validation.None;
    public KeyboardType keyboardType = KeyboardType.Default;
    public OnReturnKey onReturnKey = OnReturnKey.Default;
    /// 0 means no limit.
    public int characterLimit;
    public string savedAs;
    public bool hideInput;
    public Color activeTextColor = Color.white;
    /// Called when the value changes.
    public List<EventDelegate> onChange = new List<EventDelegate>();
    /// Called when the text is submitted (return key).
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    /// Filters typed characters (see Insert).
    public OnValidate onValidate;

    [SerializeField] private string mValue = "";
    [SerializeField] private string mDefaultText = "";

    /// The text of the field; setting a new one updates the label and runs onChange.
    public string value
    {
        get { return mValue; }
        set
        {
            value = value ?? "";
            if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
            if (mValue == value) { UpdateLabel(); return; }
            mValue = value;
            UpdateLabel();
            UIInput previous = current;
            current = this;
            try { EventDelegate.Execute(onChange); }
            finally { current = previous; }
        }
    }
    /// The older NGUI name of value.
    public string text { get { return value; } set { this.value = value; } }
    /// The text the label shows while the field is empty.
    public string defaultText { get { return mDefaultText; } set { mDefaultText = value ?? ""; UpdateLabel(); } }
    /// Whether the field has the keyboard focus.
    public bool isSelected
    {
        get { return selection == this; }
        set { if (value) selection = this; else if (selection == this) selection = null; }
    }

    private void Start() { UpdateLabel(); }
    private void OnSelect(bool isSelected) { this.isSelected = isSelected; }
    private void OnClick() { isSelected = true; }

    /// Types the text at the end of the value: each character goes through onValidate (a '\0' result drops
    /// it) and stops at characterLimit.
    public void Insert(string typed)
    {
        if (string.IsNullOrEmpty(typed)) return;
        var sb = new System.Text.StringBuilder(mValue);
        foreach (char c0 in typed)
        {
            if (characterLimit > 0 && sb.Length >= characterLimit) break;
            char c = onValidate != null ? onValidate(sb.ToString(), sb.Length, c0) : c0;
            if (c != '\0') sb.Append(c);
        }
        value = sb.ToString();
    }
    /// Runs onSubmit with UIInput.current set.
    public void Submit()
    {
        UIInput previous = current;
        current = this;
        try { EventDelegate.Execute(onSubmit); }
        finally { current = previous; }
    }
    public void RemoveFocus() { isSelected = false; }

    private void UpdateLabel()
    {
        if (label == null) return;
        label.text = string.IsNullOrEmpty(mValue) ? mDefaultText : (inputType == InputType.Password ? new string('*', mValue.Length) : mValue);
    }
}
