/*
 * Report scope with the same members and values as ExportMode; Undefined is 0.
 */
namespace GALRALIX.WizardReport
{
	public enum ReportMode
	{
		Undefined,
		All,
		Selected
	}
}
