/*
 * Adds the view title to the ElementAdaptor members for a Revit View.
 */
using System;
using Autodesk.Revit.DB;
using ZenvatroPlugin.Application.API.Abstract.DB;

namespace SyvoVex.Adaptors.DB
{
    internal class ViewAdaptor : ElementAdaptor, IView
    {
        private readonly View _view;

        public ViewAdaptor(View view)
            : base(view)
        {
            _view = view ?? throw new ArgumentNullException(nameof(view)); 
        }

        /// <summary>
        /// Exposes the wrapped view so that UIDocumentAdaptor can make it the active view.
        /// </summary>
        public View RevitView => _view;

        public string Title => _view.Title;
    }
}
