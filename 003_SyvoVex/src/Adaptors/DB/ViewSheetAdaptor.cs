/*
 * Adds reading and writing of the sheet number to the ViewAdaptor members for a Revit ViewSheet.
 */
using Autodesk.Revit.DB;
using ZenvatroPlugin.Application.API.Abstract.DB;
using System;

namespace SyvoVex.Adaptors.DB
{
    internal class ViewSheetAdaptor : ViewAdaptor, IViewSheet
    {
        private readonly ViewSheet _viewSheet;

        public ViewSheetAdaptor(ViewSheet viewSheet)
            : base(viewSheet)
        {
            _viewSheet = viewSheet ?? throw new ArgumentNullException(nameof(viewSheet));
        }

        public string SheetNumber 
        { 
            get => _viewSheet.SheetNumber; 
            // Writes to the document, so an open transaction is needed.
            set => _viewSheet.SheetNumber = value; 
        }
    }
}
