/*
 * Wraps one CaseStudyData for binding: the study name, the current case name and a list of
 * CaseItem entries built from the case names. Selecting an entry writes its index back into the
 * shared CaseStudyData, which AutomationSetup later saves.
 */
using UnityEngine;

public class CaseStudyItem : EZData.Context
{
	private readonly EZData.Property<string> _privateStudyNameProperty = new EZData.Property<string>();
	public EZData.Property<string> StudyNameProperty { get { return _privateStudyNameProperty; } }
	public string StudyName { get { return StudyNameProperty.GetValue(); } set { StudyNameProperty.SetValue(value); } }

	private readonly EZData.Property<string> _privateCurrentCaseNameProperty = new EZData.Property<string>();
	public EZData.Property<string> CurrentCaseNameProperty { get { return _privateCurrentCaseNameProperty; } }
	public string CurrentCaseName { get { return CurrentCaseNameProperty.GetValue(); } set { CurrentCaseNameProperty.SetValue(value); } }

	private readonly EZData.Collection<CaseItem> _privateCaseList = new EZData.Collection<CaseItem>(false);
	public EZData.Collection<CaseItem> CaseList { get { return _privateCaseList; } }

	private CaseStudyData m_data;

	public CaseStudyItem(CaseStudyData data)
	{
		m_data = data;

		StudyName = m_data.name;
		// Needs chosen_case to index cases, so it must be read before this constructor runs; -1
		// would be out of range.
		CurrentCaseName = m_data.cases[m_data.chosen_case];
		foreach (string casename in m_data.cases)
		{
			CaseItem item = new CaseItem(this);
			item.CaseName = casename;
			CaseList.Add(item);
		}
	}

	/// <summary>
	/// Opens or closes this study through the setup singleton, then selects the list entry of the
	/// chosen case.
	/// </summary>
	public void open_case_study()
	{
		AutomationSetup automation_setup = MonoBehaviourSingleton<AutomationSetup>.Instance;
		if (automation_setup != null)
		{
			automation_setup.change_case_study(this);
		}
		CaseList.SelectItem(m_data.chosen_case);
	}

	/// <summary>
	/// Finds the item by reference; items are added in the same order as cases, so the list index
	/// matches the case index.
	/// </summary>
	public void set_selected_case(CaseItem item)
	{
		if (CaseList.SelectedItem != item)
		{
			for(int i = 0; i < CaseList.Count; i++)
			{
				if(CaseList.GetItem(i) == item)
				{
					CaseList.SelectItem(i);
					m_data.chosen_case = i;
					CurrentCaseName = item.CaseName;
					break;
				}
			}
		}
	}
}
