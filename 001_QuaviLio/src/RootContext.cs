/*
 * Binding context that carries the MonoBehaviour acting as its view model.
 */
using EZData;
using UnityEngine;

public class RootContext : Context
{
	public RootContext(MonoBehaviour view_model)
	{
		ViewModel = view_model;
	}
	
	public MonoBehaviour ViewModel { get; private set; }
	
}
