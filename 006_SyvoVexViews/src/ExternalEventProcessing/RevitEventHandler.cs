using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Autodesk.Revit.UI;

namespace SyvoVex.Views.ExternalEventProcessing
{
    /// <summary>
    /// Runs work in Revit's API context from anywhere (a window, a background task): the work is queued and an
    /// external event is raised; when Revit calls <see cref="Execute"/>, the queued work runs and its task completes
    /// with the result or the exception. Create it inside a Revit API call (external events can only be made there).
    /// </summary>
    public class RevitEventHandler : IExternalEventHandler
    {
        private readonly ConcurrentQueue<Action<UIApplication>> _work = new ConcurrentQueue<Action<UIApplication>>();
        private readonly ExternalEvent _externalEvent;

        public RevitEventHandler()
        {
            _externalEvent = ExternalEvent.Create(this);
        }

        public Task RaiseAsync(Action<UIApplication> action)
        {
            return RaiseAsync<object>(application =>
            {
                action(application);
                return null;
            });
        }

        public Task<T> RaiseAsync<T>(Func<UIApplication, T> function)
        {
            var completion = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            _work.Enqueue(application =>
            {
                try
                {
                    completion.SetResult(function(application));
                }
                catch (Exception ex)
                {
                    completion.SetException(ex);
                }
            });
            _externalEvent.Raise();
            return completion.Task;
        }

        public void Execute(UIApplication app)
        {
            while (_work.TryDequeue(out var work))
                work(app);
        }

        public string GetName() => typeof(RevitEventHandler).FullName;
    }
}
