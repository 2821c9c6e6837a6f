/*
 * A data-binding context that exposes the view-model MonoBehaviour it receives through its
 * constructor.
 */
using UnityEngine;

public class RootContextAutomatedScene : EZData.Context
{
	#region Constructor
	public RootContextAutomatedScene(MonoBehaviour viewModel)
	{
		ViewModelAutomatedScene = viewModel;
	}
	#endregion
	
	public MonoBehaviour ViewModelAutomatedScene { get; private set; }
}
