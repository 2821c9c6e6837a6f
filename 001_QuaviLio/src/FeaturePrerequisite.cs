using UnityEngine;

public abstract class FeaturePrerequisite : MonoBehaviour
{
	//-------------------------Serialized Attributes-------------------------
	[SerializeField] private MachineNames[] m_affected_machines; // Optional, but useful if this feature's prerequisite doesn't apply to every machine, but there are still shared AB test names and prefabs.

	//-------------------------Public Static Functions-------------------------
	public static void unlock_feature_if_all_prerequisites_met(GameObject game_object)
	{
		if (game_object == null)
		{
			return;
		}

		FeatureLock feature_lock = game_object.GetComponent<FeatureLock>();
		if (feature_lock == null)
		{
			return;
		}

		// An unlocked feature is never relocked or rechecked here.
		if (!feature_lock.IsLocked)
		{
			return;
		}

		FeaturePrerequisite[] feature_prereqs = game_object.GetComponents<FeaturePrerequisite>();
		if (feature_prereqs.Length == 0) // Nothing to do.
		{
			return;
		}

		for (int i = 0; i < feature_prereqs.Length; ++i)
		{
			// This check ignores m_affected_machines; every prerequisite must be met, unlike
			// are_feature_prerequisites_met.
			if (!feature_prereqs[i].IsMet)
			{
				return;
			}
		}

		feature_lock.IsLocked = false;
	}

	/// <summary>
	/// True for a null object or one with no prerequisites; prerequisites aimed at other machines
	/// are skipped.
	/// </summary>
	public static bool are_feature_prerequisites_met(GameObject game_object)
	{
		if (game_object == null)
		{
			return true;
		}

		FeaturePrerequisite[] feature_prereqs = game_object.GetComponents<FeaturePrerequisite>();
		foreach (FeaturePrerequisite prereq in feature_prereqs)
		{
			if (prereq.IsCurrentMachineValidForThisPrerequisite && !prereq.IsMet)
			{
				return false;
			}
		}

		return true;
	}

	//----------------------------Public Interface----------------------------
	public virtual bool IsMet { get; protected set; }

	//----------------------------Properties----------------------------
	private bool IsCurrentMachineValidForThisPrerequisite
	{
		// An empty or null list applies to every machine; otherwise only the listed machines
		// count.
		get
		{
			// Optional. If no machine names are supplied, assume that this prerequisite applies to all machines.
			if (m_affected_machines != null && m_affected_machines.Length > 0)
			{
				MachineNames current_machine = MachineProxy.CurrentMachineNameEnum;
				for (int i = 0; i < m_affected_machines.Length; ++i)
				{
					if (m_affected_machines[i] == current_machine)
					{
						return true;
					}
				}

				return false;
			}

			return true;
		}
	}

	//----------------------------Virtuals----------------------------
	virtual protected void init() { }
}
