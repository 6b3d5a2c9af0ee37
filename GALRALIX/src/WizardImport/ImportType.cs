/*
 * Import formats the wizard offers; Undefined, value zero, means no format chosen.
 */
namespace GALRALIX.WizardImport
{
    public enum ImportType
    {
        Undefined = 0,
        BlackBerry = 1
    }
}
