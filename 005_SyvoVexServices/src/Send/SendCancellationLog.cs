using System;
using System.Diagnostics;
using System.Threading;

namespace SyvoVex.Services.Send
{
    /// <summary>
    /// Traces how long a cancel request takes to reach the send pipeline: the interval from the
    /// request to the first observation, or to the final stop, shows where the unwinding happened.
    /// The state is shared by all callers in the process.
    /// </summary>
    public static class SendCancellationLog
    {
        private static readonly object _lock = new object();
        private static Stopwatch _sinceRequest;
        private static string _source;
        private static string _firstObservedAt;
        private static bool _observed;

        /// <summary>Clears the recorded request/checkpoint once a pipeline outcome has been reported.</summary>
        public static void Reset()
        {
            lock (_lock)
            {
                _sinceRequest = null;
                _source = null;
                _firstObservedAt = null;
                _observed = false;
            }
        }

        /// <summary>Records a cancel request and the code that received it.</summary>
        public static void Requested(string source)
        {
            bool repeated;
            long elapsed;
            string previousSource;

            lock (_lock)
            {
                repeated = _sinceRequest != null;
                elapsed = _sinceRequest?.ElapsedMilliseconds ?? 0;
                previousSource = _source;
                if (!repeated)
                {
                    _source = source;
                    _observed = false;
                    _firstObservedAt = null;
                    _sinceRequest = Stopwatch.StartNew();
                }
            }

            LoggerService.LogInfo(repeated
                ? $"SEND CANCEL: repeated request from [{source}] {elapsed} ms after the first one [{previousSource}]."
                : $"SEND CANCEL: requested from [{source}].");
        }

        /// <summary>Notes the first place that turned the cancel request into an execution stop.</summary>
        public static void Observed(string where)
        {
            long elapsed;
            bool first;

            lock (_lock)
            {
                if (_sinceRequest == null)
                {
                    return;
                }

                elapsed = _sinceRequest.ElapsedMilliseconds;
                first = !_observed;
                _observed = true;
                if (first)
                {
                    _firstObservedAt = where;
                }
            }

            LoggerService.LogInfo(first
                ? $"SEND CANCEL: first observed at [{where}] after {elapsed} ms."
                : $"SEND CANCEL: unwinding through [{where}] at {elapsed} ms.");
        }

        /// <summary>Notes the point where the pipeline finally ended as a cancellation.</summary>
        public static void Stopped(string where)
        {
            long elapsed;
            string firstObservedAt;
            bool alreadyStopped;

            lock (_lock)
            {
                alreadyStopped = _sinceRequest != null;
                elapsed = _sinceRequest?.ElapsedMilliseconds ?? 0;
                firstObservedAt = _firstObservedAt ?? "no checkpoint reported";
            }

            if (!alreadyStopped)
            {
                LoggerService.LogInfo($"SEND CANCEL: pipeline stopped at [{where}] without a recorded cancel request.");
                return;
            }

            LoggerService.LogInfo($"SEND CANCEL: pipeline stopped at [{where}] {elapsed} ms after the request. First checkpoint: [{firstObservedAt}].");
        }

        /// <summary>
        /// Throws OperationCanceledException if the token has been canceled, noting where it was first seen.
        /// Use for pipeline stages that have no cancel-aware way of their own.
        /// </summary>
        public static void ThrowIfCanceled(CancellationToken cancellationToken, string where)
        {
            if (!cancellationToken.IsCancellationRequested)
            {
                return;
            }

            ObserveAndThrow(cancellationToken, where);
        }

        /// <summary>Notes the observation, then throws OperationCanceledException for the given token.</summary>
        public static void ObserveAndThrow(CancellationToken cancellationToken, string where)
        {
            Observed(where);
            throw new OperationCanceledException(cancellationToken);
        }
    }
}
