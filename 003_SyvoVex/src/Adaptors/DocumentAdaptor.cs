/*
 * Wraps a Revit Document behind the plugin's IDocument interface. Simple flags are forwarded
 * directly, and the factory methods build a new adaptor on each call (view, transaction, filtered
 * element provider, data storage manager), all sharing the same underlying Document.
 * GetLinkedDocuments walks the link instances in the model and returns adaptors only for top-level
 * links whose documents are loaded.
 */
using ZenvatroPlugin.Application.API.Abstract;
using ZenvatroPlugin.Application.API.Abstract.DB;
using SyvoVex.Adaptors.DB;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace SyvoVex.Adaptors
{
    internal class DocumentAdaptor : IDocument
    {
        /// <summary>
        /// This field is internal so other adaptors in the assembly can reach the raw Revit
        /// document.
        /// </summary>
        internal readonly Autodesk.Revit.DB.Document _document;

        public DocumentAdaptor(Autodesk.Revit.DB.Document document)
        {
            _document = document ?? throw new ArgumentNullException("document");
        }

        public bool IsFamilyDocument => _document.IsFamilyDocument;
        public string PathName => _document.PathName;
        public string Title => _document.Title;
        public bool IsModifiable => _document.IsModifiable;
        public bool IsModified => _document.IsModified;
        public bool IsReadOnly => _document.IsReadOnly;
        public bool IsReadOnlyFile => _document.IsReadOnlyFile;
        public bool IsLinked => _document.IsLinked;
        public bool IsWorkshared => _document.IsWorkshared;
        public bool IsDetached => _document.IsDetached;
        public bool IsValidObject => _document.IsValidObject;
        public bool IsModelInCloud => _document.IsModelInCloud;
        public bool ReactionsAreUpToDate => _document.ReactionsAreUpToDate;
        public IProjectInfo ProjectInformation => throw new NotSupportedException();

        public Guid WorksharingCentralGUID => _document.WorksharingCentralGUID;
        public IView ActiveGraphicalView => throw new NotSupportedException();
        /// <summary>
        /// The active view goes through GetView, so schedules come back as the more specific
        /// adaptor type.
        /// </summary>
        public IView ActiveView => GetView(_document.ActiveView);

        public IApplication Application => throw new NotSupportedException();

        /// <summary>
        /// The ViewSchedule case has to stay above default, because a schedule is also a View and
        /// would otherwise be wrapped as a plain ViewAdaptor.
        /// </summary>
        private IView GetView(Autodesk.Revit.DB.View revitView)
        {
            switch (revitView)
            {
                case ViewSchedule viewSchedule:
                    return new ViewScheduleAdaptor(viewSchedule);

                default:
                    return new ViewAdaptor(revitView);
            }
        }

        /// <summary>
        /// The result can hold fewer entries than there are link instances, since nested links and
        /// links with no loaded document are skipped. Two instances of the same link give two
        /// adaptors over the same linked document.
        /// </summary>
        public IList<IDocument> GetLinkedDocuments()
        {
            FilteredElementCollector col = new FilteredElementCollector(_document);
            // OfCategory narrows the collector itself, so the OfClass call on the next line
            // filters the same collector further.
            col.OfCategory(BuiltInCategory.OST_RvtLinks);
            FilteredElementCollector linkInstances = col.OfClass(typeof(RevitLinkInstance));

            List<IDocument> linkedDocuments = new List<IDocument>();
            foreach (Element item in linkInstances)
            {
                RevitLinkType revitLinkType = _document.GetElement(item.GetTypeId()) as RevitLinkType;
                // Only top-level links are kept, and links nested inside other links are left out.
                if (!revitLinkType.IsNestedLink)
                {
                    Autodesk.Revit.DB.Document linkedDocument = (item as RevitLinkInstance).GetLinkDocument();
                    // GetLinkDocument returns null when the link is not loaded, so those instances
                    // are dropped from the result.
                    if (linkedDocument != null)
                    {
                        linkedDocuments.Add(new DocumentAdaptor(linkedDocument));
                    }
                }
            }

            return linkedDocuments;
        }

        public IFilteredElementProvider GetFilteredElementProvider()
        {
            return new FilteredElementProvider(_document);
        }

        public void Regenerate()
        {
            _document.Regenerate();
        }

        public ITransaction GetTransaction(string message)
        {
            return new TransactionAdaptor(_document, message);
        }

        public ITransactionGroup GetTransactionGroup(string message)
        {
            throw new NotSupportedException();
        }

        public IParameterElement GetParameterElement(int parameterId)
        {
            throw new NotSupportedException();
        }

        public bool ContainsDefinition(IDefinition definition)
        {
            throw new NotSupportedException();
        }

        public IDataStorageManager GetDataStorageManager()
        {
            return new DataStorageManager(_document);
        }
    }
}
