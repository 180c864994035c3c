// Stands for SafetyNet's Option<T>. A working replacement written from the game's calls: a value
// that is either Some(value) or None, read through Match and MatchSome.
using System;

namespace SafetyNet {
    public struct Option<T> {
        private readonly bool _hasValue;
        private readonly T _value;

        private Option(T value) {
            _hasValue = true;
            _value = value;
        }

        public static Option<T> Some(T value) {
            return new Option<T>(value);
        }

        public static Option<T> None() {
            return new Option<T>();
        }

        public void Match(Action<T> onSome, Action onNone) {
            if (_hasValue) {
                onSome(_value);
            }
            else {
                onNone();
            }
        }

        public void MatchSome(Action<T> onSome) {
            if (_hasValue) {
                onSome(_value);
            }
        }
    }
}
