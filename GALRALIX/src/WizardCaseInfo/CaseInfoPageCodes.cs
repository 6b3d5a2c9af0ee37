/*
 * Case-info wizard page codes, numbered implicitly from 0 in declared order.
 */
namespace GALRALIX.WizardCaseInfo
{
	public enum CaseInfoPageCodes
	{
		CaseInfo,
		ExaminerInfo,
		Summary,
		Finish
	}
}
