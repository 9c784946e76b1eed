// Stand-in for Revit's API (external events, application events and add-in attributes). Revit runs the
// handlers of raised external events when it is idle; here the host does that by calling
// ExternalEvent.RunPending (stand-in only).
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    public enum ExternalEventRequest { Accepted, Pending, Denied, TimedOut }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }

    public partial class ExternalEvent : IDisposable
    {
        private static readonly List<ExternalEvent> Raised = new List<ExternalEvent>();
        private readonly IExternalEventHandler _handler;

        private ExternalEvent(IExternalEventHandler handler) { _handler = handler; }

        public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler ?? throw new ArgumentNullException(nameof(handler)));

        public bool IsPending { get { lock (Raised) return Raised.Contains(this); } }

        public ExternalEventRequest Raise()
        {
            lock (Raised)
            {
                if (Raised.Contains(this)) return ExternalEventRequest.Pending;
                Raised.Add(this);
                return ExternalEventRequest.Accepted;
            }
        }

        /// <summary>Stand-in only: runs the handlers of the raised events, as Revit does when it is idle; returns how many ran.</summary>
        public static int RunPending(UIApplication application)
        {
            ExternalEvent[] pending;
            lock (Raised) { pending = Raised.ToArray(); Raised.Clear(); }
            foreach (var e in pending) e._handler.Execute(application);
            return pending.Length;
        }

        public void Dispose() { lock (Raised) Raised.Remove(this); }
    }

    public partial class UIApplication
    {
        public event EventHandler<IdlingEventArgs> Idling;
        public event EventHandler<DialogBoxShowingEventArgs> DialogBoxShowing;
    }
}

namespace Autodesk.Revit.UI.Events
{
    public partial class IdlingEventArgs : EventArgs { }

    public partial class DialogBoxShowingEventArgs : EventArgs
    {
        public string DialogId { get; set; } = "";
    }
}

namespace Autodesk.Revit.DB.Events
{
    public partial class DocumentSynchronizingWithCentralEventArgs : EventArgs
    {
        public DB.Document Document { get; set; }
    }

    public partial class DocumentSynchronizedWithCentralEventArgs : EventArgs
    {
        public DB.Document Document { get; set; }
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public partial class Application
    {
        public event EventHandler<DocumentSynchronizingWithCentralEventArgs> DocumentSynchronizingWithCentral;
        public event EventHandler<DocumentSynchronizedWithCentralEventArgs> DocumentSynchronizedWithCentral;
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual, ReadOnly }
    public enum RegenerationOption { Manual }

    [AttributeUsage(AttributeTargets.Class)]
    public partial class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { Mode = mode; }
        public TransactionMode Mode { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public partial class RegenerationAttribute : Attribute
    {
        public RegenerationAttribute(RegenerationOption option) { Option = option; }
        public RegenerationOption Option { get; }
    }
}

namespace Autodesk.Revit.UI
{
    public enum PostableCommand { SynchronizeAndModifySettings, SynchronizeNow }

    public partial class RevitCommandId
    {
        private RevitCommandId(PostableCommand command) { Command = command; }
        internal PostableCommand Command { get; }
        public static RevitCommandId LookupPostableCommandId(PostableCommand command) => new RevitCommandId(command);
    }

    public partial class UIApplication
    {
        /// <summary>Stand-in only: the commands posted, which Revit would run after the current API call.</summary>
        public List<PostableCommand> PostedCommands { get; } = new List<PostableCommand>();
        /// <summary>
        /// Any non-null command id counts as postable in this stub, unlike Revit, which returns
        /// false when the command cannot be posted at that moment.
        /// </summary>
        public bool CanPostCommand(RevitCommandId commandId) => commandId != null;
        public void PostCommand(RevitCommandId commandId) => PostedCommands.Add(commandId.Command);
    }
}
