// Stands in for the promise library's IPromise<T>: a value that comes later (not an IPromise).
using System;

namespace RSG
{
    public interface IPromise<T>
    {
        IPromise Then(Action<T> onResolved);

        IPromise Then(Func<T, IPromise> onResolved);

        IPromise<U> Then<U>(Func<T, IPromise<U>> onResolved);

        IPromise Catch(Action<Exception> onRejected);
    }
}
