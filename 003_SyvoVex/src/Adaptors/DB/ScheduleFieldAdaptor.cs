/*
 * Adapts a Revit ScheduleField to IScheduleField, and passes hiding or showing of its column
 * through to the wrapped field.
 */
using Autodesk.Revit.DB;
using ZenvatroPlugin.Application.API.Abstract;
using ZenvatroPlugin.Application.API.Abstract.DB;
using System;

namespace SyvoVex.Adaptors.DB
{
    public class ScheduleFieldAdaptor : IScheduleField
    {
        private readonly ScheduleField _scheduleField;

        /// <summary>
        /// Throws ArgumentNullException for null, so the wrapped field is always present
        /// afterwards.
        /// </summary>
        public ScheduleFieldAdaptor(ScheduleField scheduleField)
        {
            _scheduleField = scheduleField ?? throw new ArgumentNullException(nameof(scheduleField));
        }

        public bool IsHidden 
        { 
            get => throw new NotImplementedException();
            set
            {
                // Writes to the Revit schedule field, so this is a document change and needs an
                // open transaction.
                _scheduleField.IsHidden = value;   
            }
        }

        public int ParameterId => throw new NotImplementedException();

        public string ColumnHeading 
        { 
            get => throw new NotImplementedException(); 
            set => throw new NotImplementedException(); 
        }
        public ScheduleFieldType FieldType => throw new NotImplementedException();

        public IScheduleFieldId FieldId => throw new NotImplementedException();

        public string GetName(IDocument document)
        {
            throw new NotImplementedException();
        }
    }
}
