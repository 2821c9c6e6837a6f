/*
 * A bindable entry naming one case of a study; set_case reports it to its owning CaseStudyItem,
 * which selects it and records its index.
 */
using UnityEngine;

public class CaseItem : EZData.Context
{
	private readonly EZData.Property<string> _privateCaseNameProperty = new EZData.Property<string>();
	public EZData.Property<string> CaseNameProperty { get { return _privateCaseNameProperty; } }
	public string CaseName { get { return CaseNameProperty.GetValue(); } set { CaseNameProperty.SetValue(value); } }

	private CaseStudyItem m_case_study;

	public CaseItem(CaseStudyItem case_study)
	{
		m_case_study = case_study;
	}

	public void set_case()
	{
		m_case_study.set_selected_case(this);
	}
}
