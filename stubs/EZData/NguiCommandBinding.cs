// Stand-in for NData's NguiCommandBinding and NguiOnClickBinding (not in the repo): a command binding finds
// the parameterless method at Path in its context (_command); NguiOnClickBinding runs it when its object is
// clicked (OnClick). Other triggers derive from NguiCommandBinding (the game's NguiOnClickNoDragBinding).
using System;

public class NguiCommandBinding : NguiBinding
{
    /// The bound method, or null when Path names none.
    protected Delegate _command;

    public override void UpdateBinding()
    {
        _command = null;
        EZData.Context ctx = GetContext(Path);
        if (ctx != null) _command = ctx.FindCommand(Path, this);
    }
    /// Runs the bound method (nothing when there is none).
    public void InvokeCommand() { _command?.DynamicInvoke(); }
}

/// Runs the command of Path when its object is clicked.
public class NguiOnClickBinding : NguiCommandBinding
{
    private void OnClick() { if (enabled) InvokeCommand(); }
}
