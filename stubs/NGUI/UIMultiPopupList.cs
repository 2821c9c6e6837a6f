// Stand-in for UIMultiPopupList, a popup list of the NGUI 2 era (not in the repo; NGUI's naming, and the old
// UIPopupList's API: items, selection, an eventReceiver told of each change by message). It holds its items and
// selection, opens and closes without drawing, and sends functionName (default "OnSelectionChange") with the newly
// selected item to eventReceiver when the selection changes.
using System.Collections.Generic;
using UnityEngine;

public class UIMultiPopupList : UIWidgetContainer
{
    /// The entries, in order.
    public List<string> items = new List<string>();
    /// The object told of each selection change.
    public GameObject eventReceiver;
    /// The message sent to eventReceiver with the selected item.
    public string functionName = "OnSelectionChange";

    private string m_selection;

    /// Whether the list is open.
    public bool isOpen { get; private set; }

    /// The selected item; setting a different one tells eventReceiver.
    public string selection
    {
        get { return m_selection; }
        set
        {
            if (m_selection == value) return;
            m_selection = value;
            if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
                eventReceiver.SendMessage(functionName, m_selection, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// Opens the list.
    public void Open() { isOpen = true; }

    /// Closes the list.
    public void Close() { isOpen = false; }
}
