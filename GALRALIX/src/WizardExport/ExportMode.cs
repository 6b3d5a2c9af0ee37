/*
 * Export scope; Undefined is 0, so an unset field of this type holds Undefined.
 */
namespace GALRALIX.WizardExport
{
	public enum ExportMode
	{
		Undefined,
		All,
		Selected
	}
}
