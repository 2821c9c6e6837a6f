using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public class ViewModelAutomatedScene : MonoBehaviour
{
	#region NGUI Integration
	/// <summary>
	/// Wrapper class for EZData.Context, specifically for the ViewModelAutomatedScene class.
	/// </summary> 
	public RootContextAutomatedScene RootContext { get; private set; }
	#endregion
	
	#region Serialized Variables
    [SerializeField] private NguiRootContext m_view = null;
    [SerializeField] private AutomationSetup m_auto_setup = null;
    #endregion
    
    /// <summary>
    /// Accessor for the Automation setup script, the Model in this MVVM implementation.
    /// </summary>
    public AutomationSetup AutoSetup
    {
    	get { return m_auto_setup; }
    	set { m_auto_setup = value; }
    }
	
	private void Awake()
	{
        // The context is created in Awake, so it exists before the view binds to it.
        RootContext = new RootContextAutomatedScene(this);

        // Specify that RootContext is the context that the view uses now.
        m_view.SetContext(RootContext);
	}
	
	#region Validty Checks
	/// <summary>
	/// This check is compiled only in the editor, and calls to it are removed in other builds.
	/// </summary>
	[Conditional ("UNITY_EDITOR")]
	private void validity_checks()
	{
		if (m_auto_setup == null)
		{
			Debug.LogError ("ViewModelAutomatedScene: Automation Setup is null", this);
		}
	}
	#endregion
}
