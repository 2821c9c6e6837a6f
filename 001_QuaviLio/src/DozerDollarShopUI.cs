/*
 * Lets any code show or hide a darkening background through a static call that goes to whichever
 * instance woke last.
 */
using UnityEngine;

public class DozerDollarShopUI : MonoBehaviour 
{
	static private DozerDollarShopUI s_instance = null;
	[SerializeField]GameObject m_darken_background;
	
	void Awake()
	{
		s_instance = this;
	}
	
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	void validity_checks()
	{
		if(m_darken_background == null)
		   Debug.LogError("m_background_blocker is null!",this);
	}
	
	public static void set_background_dark(bool darken)
	{
		// Calls made before any instance has woken are ignored.
		if(s_instance == null)
			return;
		
		s_instance.m_darken_background.SetActive(darken);
	}
}
