/*
 * Adapts a Revit ViewSchedule for IViewSchedule, passing formatting flags, text type ids and row
 * height straight through to the schedule. Text type ids are exchanged as ints and turned back
 * into ElementIds on write. The schedule's definition is wrapped once at construction and handed
 * out through Definition.
 */
using Autodesk.Revit.DB;
using ZenvatroPlugin.Application.API.Abstract.DB;
using SyvoVex.Services.Common;
using System;

namespace SyvoVex.Adaptors.DB
{
    internal class ViewScheduleAdaptor : ViewAdaptor, IViewSchedule
    {
        private readonly ViewSchedule _viewSchedule;
        /// <summary>
        /// Not readonly because the Definition setter can replace it. It starts as a wrapper around
        /// the schedule's own Definition.
        /// </summary>
        private IScheduleDefinition _scheduleDefinition;

        public ViewScheduleAdaptor(ViewSchedule viewSchedule)
            : base(viewSchedule)
        {
            _viewSchedule = viewSchedule ?? throw new ArgumentNullException(nameof(viewSchedule));
            // The base constructor has already rejected a null schedule, so Definition can be read
            // here. A null Definition would make ScheduleDefinitionAdaptor throw.
            _scheduleDefinition = new ScheduleDefinitionAdaptor(_viewSchedule.Definition);
        }

        public bool IsHeaderFrozen
        {
            get => _viewSchedule.IsHeaderFrozen;
            set => _viewSchedule.IsHeaderFrozen = value;
        }


        public int TitleTextTypeId
        {
            get => _viewSchedule.TitleTextTypeId.GetIntValue();
            set => _viewSchedule.TitleTextTypeId = new ElementId(value);
        }

        public bool IsTitleblockRevisionSchedule => _viewSchedule.IsTitleblockRevisionSchedule;

        public bool UseStripedRowsOnSheets
        {
            get => _viewSchedule.UseStripedRowsOnSheets;
            set => _viewSchedule.UseStripedRowsOnSheets = value;
        }

        public bool HasStripedRows
        {
            get => _viewSchedule.HasStripedRows;
            set => _viewSchedule.HasStripedRows = value;
        }

        public double ImageRowHeight
        {
            get => _viewSchedule.RowHeight;
            // Mapped to the schedule's RowHeight, with the value passed unchanged in both
            // directions.
            set => _viewSchedule.RowHeight = value;
        }

        public string KeyScheduleParameterName
        {
            get => _viewSchedule.KeyScheduleParameterName;
            set => _viewSchedule.KeyScheduleParameterName = value;
        }

        public bool IsInternalKeynoteSchedule => _viewSchedule.IsInternalKeynoteSchedule;

        public int HeaderTextTypeId
        {
            get => _viewSchedule.HeaderTextTypeId.GetIntValue();
            set => _viewSchedule.HeaderTextTypeId = new ElementId(value);
        }

        public int BodyTextTypeId
        {
            get => _viewSchedule.BodyTextTypeId.GetIntValue();
            set => _viewSchedule.BodyTextTypeId = new ElementId(value);
        }

        public IScheduleDefinition Definition 
        { 
            get => _scheduleDefinition; 
            // Replaces only the cached wrapper and leaves the Revit schedule unchanged. The value
            // must be a ScheduleDefinitionAdaptor or null; any other type throws
            // InvalidCastException.
            set => _scheduleDefinition = (ScheduleDefinitionAdaptor)value;
        }

        public bool IsTemplate => _viewSchedule.IsTemplate;
    }
}
