// Stands for the RSG promise library's Promise<T>. A working replacement written from the game's
// calls: handlers on a settled promise run at once, a throw in a handler rejects the promise it
// returns, rejections pass down the chain to Catch, and settling twice throws.
using System;
using System.Collections.Generic;

namespace RSG {
    public class Promise<T> : IPromise<T> {
        private bool _isPending = true;
        private T _value;
        private Exception _rejection;
        private List<Action<T>> _resolveHandlers = new List<Action<T>>();
        private List<Action<Exception>> _rejectHandlers = new List<Action<Exception>>();

        public void Resolve(T value) {
            if (!_isPending) {
                // Settling twice throws InvalidOperationException here, where RSG throws its own
                // PromiseStateException, so code catching that RSG type will not catch this.
                throw new InvalidOperationException("Resolve called on a promise that is already " + (_rejection == null ? "resolved." : "rejected."));
            }
            _isPending = false;
            _value = value;
            var handlers = _resolveHandlers;
            ClearHandlers();
            foreach (var handler in handlers) {
                handler(_value);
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

        public IPromise Then(Action<T> onResolved) {
            var result = new Promise();
            Subscribe(value => {
                try {
                    onResolved(value);
                }
                catch (Exception ex) {
                    result.Reject(ex);
                    return;
                }
                result.Resolve();
            }, result.Reject);
            return result;
        }

        public IPromise Then(Func<T, IPromise> onResolved) {
            var result = new Promise();
            Subscribe(value => {
                IPromise next;
                try {
                    next = onResolved(value);
                }
                catch (Exception ex) {
                    result.Reject(ex);
                    return;
                }
                if (next == null) {
                    result.Reject(new NullReferenceException("A Then handler returned a null promise."));
                    return;
                }
                next.Then(() => result.Resolve()).Catch(ex => result.Reject(ex));
            }, result.Reject);
            return result;
        }

        public IPromise<U> Then<U>(Func<T, IPromise<U>> onResolved) {
            var result = new Promise<U>();
            Subscribe(value => {
                IPromise<U> next;
                try {
                    next = onResolved(value);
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
        /// The returned promise resolves with the handler's result, or rejects if the handler
        /// throws.
        /// </summary>
        public IPromise<U> Then<U>(Func<T, U> transform) {
            var result = new Promise<U>();
            Subscribe(value => {
                U converted;
                try {
                    converted = transform(value);
                }
                catch (Exception ex) {
                    result.Reject(ex);
                    return;
                }
                result.Resolve(converted);
            }, result.Reject);
            return result;
        }

        /// <summary>
        /// The returned promise resolves once the handler has run, or rejects if the handler throws.
        /// </summary>
        public IPromise Catch(Action<Exception> onRejected) {
            // This Catch returns an untyped promise that drops the resolved value, unlike RSG's
            // Promise<T>.Catch, which returns IPromise<T> resolving with the same value.
            var result = new Promise();
            Subscribe(value => result.Resolve(), ex => {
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
        public void Done(Action<T> onResolved) {
            Subscribe(value => {
                try {
                    onResolved(value);
                }
                catch (Exception ex) {
                    Promise.ReportUnhandled(ex);
                }
            }, Promise.ReportUnhandled);
        }

        /// <summary>
        /// Resolves with every value, in the order of the given promises, once all have resolved;
        /// rejects with the first rejection.
        /// </summary>
        public static IPromise<IEnumerable<T>> All(IPromise<T>[] promises) {
            var result = new Promise<IEnumerable<T>>();
            var values = new T[promises.Length];
            int remaining = promises.Length;
            bool isSettled = false;
            if (remaining == 0) {
                result.Resolve(values);
                return result;
            }
            for (int i = 0; i < promises.Length; i++) {
                int index = i;
                promises[i].Then(value => {
                    values[index] = value;
                    remaining--;
                    if (remaining == 0 && !isSettled) {
                        isSettled = true;
                        result.Resolve(values);
                    }
                }).Catch(ex => {
                    if (!isSettled) {
                        isSettled = true;
                        result.Reject(ex);
                    }
                });
            }
            return result;
        }

        internal static void Forward(IPromise<T> from, Promise<T> to) {
            if (from == null) {
                to.Reject(new NullReferenceException("A Then handler returned a null promise."));
                return;
            }
            from.Then(value => to.Resolve(value)).Catch(ex => to.Reject(ex));
        }

        private void Subscribe(Action<T> onResolved, Action<Exception> onRejected) {
            if (_isPending) {
                _resolveHandlers.Add(onResolved);
                _rejectHandlers.Add(onRejected);
            }
            else if (_rejection == null) {
                onResolved(_value);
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
