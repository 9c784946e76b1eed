// Stand-in for Revit's API (Autodesk.Revit.DB.Document.EraseSchemaAndAllEntities): removes a schema's
// entities from every element of the document (the settings manager's "clear" options).
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        public void EraseSchemaAndAllEntities(Schema schema)
        {
            foreach (var element in Elements)
                element.DeleteEntity(schema);
        }
    }
}
