// Stands for the RSG promise library's IPromise<T>. A working replacement written from the game's
// calls: only the members the game uses.
using System;

namespace RSG {
    /// <summary>
    /// A promise that settles with a value of type T.
    /// </summary>
    public interface IPromise<T> {
        IPromise Then(Action<T> onResolved);

        IPromise Then(Func<T, IPromise> onResolved);

        IPromise<U> Then<U>(Func<T, IPromise<U>> onResolved);

        IPromise<U> Then<U>(Func<T, U> transform);

        IPromise Catch(Action<Exception> onRejected);

        void Done(Action<T> onResolved);
    }
}
