// Stand-in for Revit's API (sheets as the Send wizard lists them): whether a sheet can be printed.
namespace Autodesk.Revit.DB
{
    public partial class ViewSheet
    {
        /// <summary>False for placeholder sheets, which Revit cannot print.</summary>
        public bool CanBePrinted => !IsPlaceholder;

        public bool IsPlaceholder { get; set; }
    }
}
