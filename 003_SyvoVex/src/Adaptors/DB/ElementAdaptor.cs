/*
 * Wraps a Revit Element behind IElement and reads or writes each property straight through to the
 * wrapped element, with no caching. Element ids cross the boundary as int: getters convert with
 * the GetIntValue extension, and setters build a new ElementId from the int they receive.
 */
using System;
using Autodesk.Revit.DB;
using ZenvatroPlugin.Application.API.Abstract.DB;
using SyvoVex.Services.Common;

namespace SyvoVex.Adaptors.DB
{
    internal class ElementAdaptor : IElement
    {
        /// <summary>
        /// Never null, because the constructor throws ArgumentNullException for a null argument, so
        /// members can dereference it freely.
        /// </summary>
        private readonly Element _revitElement;

        public ElementAdaptor(Element revitElement)
        {
            _revitElement = revitElement ?? throw new ArgumentNullException(nameof(revitElement));
        }

        public string Name 
        { 
            get => _revitElement.Name; 
            // Setters such as this one change the Revit document, which Revit accepts only inside
            // a started transaction, for example after TransactionAdaptor.Start.
            set => _revitElement.Name = value; 
        }

        public bool IsValidObject => _revitElement.IsValidObject;

        public int DemolishedPhaseId
        {
            get => _revitElement.DemolishedPhaseId.GetIntValue();
            set => _revitElement.DemolishedPhaseId = new ElementId(value);
        }

        public int CreatedPhaseId
        {
            get => _revitElement.CreatedPhaseId.GetIntValue();
            set => _revitElement.CreatedPhaseId = new ElementId(value);
        }

        public int OwnerViewId => _revitElement.OwnerViewId.GetIntValue();

        public bool ViewSpecific => _revitElement.ViewSpecific;

        public int AssemblyInstanceId => _revitElement.AssemblyInstanceId.GetIntValue();

        public int LevelId => _revitElement.LevelId.GetIntValue();

        public bool IsTransient => _revitElement.IsTransient;

        public string UniqueId => _revitElement.UniqueId;

        public int GroupId => _revitElement.GroupId.GetIntValue();

        public Guid VersionGuid => _revitElement.VersionGuid;

        public bool Pinned
        {
            get => _revitElement.Pinned;
            set => _revitElement.Pinned = value;
        }

        public int Id => _revitElement.Id.GetIntValue();
    }
}
