// Stands for the RSG promise library's IPromise (non-generic). A working replacement written from
// the game's calls: only the members the game uses.
using System;

namespace RSG {
    /// <summary>
    /// A promise that settles without a value.
    /// </summary>
    public interface IPromise {
        IPromise Then(Action onResolved);

        IPromise Then(Func<IPromise> onResolved);

        IPromise<U> Then<U>(Func<IPromise<U>> onResolved);

        IPromise Catch(Action<Exception> onRejected);

        void Done(Action onResolved);
    }
}
