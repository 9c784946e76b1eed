/*
 * Wraps a Revit UIDocument, exposing its document, active view and open UI views through the
 * abstract UI interfaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenvatroPlugin.Application.API.Abstract;
using ZenvatroPlugin.Application.API.Abstract.DB;
using ZenvatroPlugin.Application.API.Abstract.UI;
using Adaptor = Autodesk.Revit.DB;
using UIAdaptor = Autodesk.Revit.UI;

namespace SyvoVex.Adaptors.UI
{
    internal class UIDocumentAdaptor : IUIDocument
    {
        private readonly UIAdaptor.UIDocument _uiDocument;
        private readonly DocumentAdaptor _document;

        public UIDocumentAdaptor(UIAdaptor.UIDocument uiDocument)
        {
            _uiDocument = uiDocument ?? throw new ArgumentNullException(nameof(uiDocument));
            // Created once and returned by every read of Document.
            _document = new DocumentAdaptor(_uiDocument.Document);
        }

        public IDocument Document => _document;

        public IView ActiveView 
        { 
            get => GetView(_uiDocument.ActiveView);
            // The value must be a ViewAdaptor or a subclass of it, and its Revit view becomes the
            // active view.
            set => _uiDocument.ActiveView = ((DB.ViewAdaptor)value).RevitView;
        }

        public IList<IUIView> GetOpenUIViews()
        {
            // Each call builds a new list of new wrappers, a snapshot of the views open at that
            // moment.
            return _uiDocument.GetOpenUIViews().Select<UIAdaptor.UIView, IUIView>(v => new SyvoVex.Adaptors.DB.UIViewAdaptor(v)).ToList();
        }
        
        private IView GetView(Adaptor.View revitView)
        {
            switch (revitView)
            {
                // Schedules get a ViewScheduleAdaptor. Every other view, sheets included, becomes
                // a plain ViewAdaptor.
                case Adaptor.ViewSchedule view:
                    return new DB.ViewScheduleAdaptor(view);
                default:
                    return new DB.ViewAdaptor(revitView);
            }
        }
    }
}
