// Stands for the RSG promise library's Promise (non-generic). A working replacement written from
// the game's calls: handlers on a settled promise run at once, a throw in a handler rejects the
// promise it returns, rejections pass down the chain to Catch, and settling twice throws.
using System;
using System.Collections.Generic;

namespace RSG {
    /// <summary>
    /// While pending, a promise holds its handlers in paired resolve and reject lists; settling
    /// runs one list and drops both, and Subscribe afterwards reads the stored rejection instead.
    /// Each Then or Catch wraps its handler in a new promise that settles after the handler runs,
    /// and Forward settles that promise from the one a handler returns. Done writes rejections to
    /// standard error, unlike RSG, which raises its static Promise.UnhandledException event
    /// instead.
    /// </summary>
    public class Promise : IPromise {
        private bool _isPending = true;
        private Exception _rejection;
        private List<Action> _resolveHandlers = new List<Action>();
        private List<Action<Exception>> _rejectHandlers = new List<Action<Exception>>();

        public void Resolve() {
            if (!_isPending) {
                throw new InvalidOperationException("Resolve called on a promise that is already " + (_rejection == null ? "resolved." : "rejected."));
            }
            _isPending = false;
            var handlers = _resolveHandlers;
            ClearHandlers();
            foreach (var handler in handlers) {
                handler();
            }
        }

        public void Reject(Exception ex) {
            if (!_isPending) {
                throw new InvalidOperationException("Reject called on a promise that is already " + (_rejection == null ? "resolved." : "rejected."));
            }
            _isPending = false;
            _rejection = ex ?? new ArgumentNullException(nameof(ex));
            var handlers = _rejectHandlers;
            ClearHandlers();
            foreach (var handler in handlers) {
                handler(_rejection);
            }
        }

        public IPromise Then(Action onResolved) {
            var result = new Promise();
            Subscribe(() => {
                try {
                    onResolved();
                }
                catch (Exception ex) {
                    result.Reject(ex);
                    return;
                }
                result.Resolve();
            }, result.Reject);
            return result;
        }

        public IPromise Then(Func<IPromise> onResolved) {
            var result = new Promise();
            Subscribe(() => {
                IPromise next;
                try {
                    next = onResolved();
                }
                catch (Exception ex) {
                    result.Reject(ex);
                    return;
                }
                Forward(next, result);
            }, result.Reject);
            return result;
        }

        public IPromise<U> Then<U>(Func<IPromise<U>> onResolved) {
            var result = new Promise<U>();
            Subscribe(() => {
                IPromise<U> next;
                try {
                    next = onResolved();
                }
                catch (Exception ex) {
                    result.Reject(ex);
                    return;
                }
                Promise<U>.Forward(next, result);
            }, result.Reject);
            return result;
        }

        /// <summary>
        /// The returned promise resolves once the handler has run, or rejects if the handler throws.
        /// </summary>
        public IPromise Catch(Action<Exception> onRejected) {
            var result = new Promise();
            Subscribe(result.Resolve, ex => {
                try {
                    onRejected(ex);
                }
                catch (Exception handlerEx) {
                    result.Reject(handlerEx);
                    return;
                }
                result.Resolve();
            });
            return result;
        }

        /// <summary>
        /// Ends a chain: a rejection, or a throw in the handler, is reported on standard error.
        /// </summary>
        public void Done(Action onResolved) {
            Subscribe(() => {
                try {
                    onResolved();
                }
                catch (Exception ex) {
                    ReportUnhandled(ex);
                }
            }, ReportUnhandled);
        }

        /// <summary>
        /// Runs the functions one after another, each once the promise of the one before resolved.
        /// </summary>
        public static IPromise Sequence(params Func<IPromise>[] fns) {
            var start = new Promise();
            start.Resolve();
            IPromise chain = start;
            foreach (var fn in fns) {
                chain = chain.Then(fn);
            }
            return chain;
        }

        internal static void ReportUnhandled(Exception ex) {
            Console.Error.WriteLine("[RSG] Unhandled promise rejection: " + ex);
        }

        private static void Forward(IPromise from, Promise to) {
            if (from == null) {
                to.Reject(new NullReferenceException("A Then handler returned a null promise."));
                return;
            }
            from.Then(() => to.Resolve()).Catch(ex => to.Reject(ex));
        }

        private void Subscribe(Action onResolved, Action<Exception> onRejected) {
            if (_isPending) {
                _resolveHandlers.Add(onResolved);
                _rejectHandlers.Add(onRejected);
            }
            else if (_rejection == null) {
                onResolved();
            }
            else {
                onRejected(_rejection);
            }
        }

        private void ClearHandlers() {
            _resolveHandlers = null;
            _rejectHandlers = null;
        }
    }
}
