/*
 * Contract for import builders that fill a database node from a source string.
 */
namespace GALRALIX.Import
{
    using GALRALIX.DatabaseModel.Database;

    internal interface IImportBuilder
    {
        void Build(Node node, string source);
    }
}
