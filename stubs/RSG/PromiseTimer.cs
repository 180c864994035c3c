// Stands for the RSG promise library's PromiseTimer. A working replacement written from the game's
// calls: time only moves when Update is called, and a WaitFor promise resolves in the first
// Update at which its time has passed.
using System;
using System.Collections.Generic;

namespace RSG {
    public class PromiseTimer {
        private double _currentTime;
        private readonly List<KeyValuePair<Promise, double>> _waits = new List<KeyValuePair<Promise, double>>();

        /// <summary>
        /// Returns a promise resolved by Update once the given seconds have passed from now.
        /// </summary>
        public IPromise WaitFor(float seconds) {
            var promise = new Promise();
            _waits.Add(new KeyValuePair<Promise, double>(promise, _currentTime + seconds));
            return promise;
        }

        public void Update(float deltaTime) {
            _currentTime += deltaTime;

            // Handlers may start or cancel waits, so the due ones are taken out first.
            var due = new List<Promise>();
            for (int i = 0; i < _waits.Count; ) {
                if (_currentTime >= _waits[i].Value) {
                    due.Add(_waits[i].Key);
                    _waits.RemoveAt(i);
                }
                else {
                    i++;
                }
            }
            foreach (var promise in due) {
                promise.Resolve();
            }
        }

        /// <summary>
        /// Cancels a pending wait: the promise WaitFor returned is rejected and never resolves.
        /// Any other promise matches nothing and false is returned.
        /// </summary>
        public bool Cancel(IPromise promise) {
            int index = _waits.FindIndex(wait => ReferenceEquals(wait.Key, promise));
            if (index < 0) {
                return false;
            }
            var cancelled = _waits[index].Key;
            _waits.RemoveAt(index);
            cancelled.Reject(new OperationCanceledException("The wait was cancelled."));
            return true;
        }
    }
}
