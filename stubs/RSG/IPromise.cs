// Stands in for the promise library's IPromise: a result that comes later, with no value.
using System;

namespace RSG
{
    public interface IPromise
    {
        IPromise Then(Action onResolved);

        IPromise Then(Func<IPromise> onResolved);

        IPromise<U> Then<U>(Func<IPromise<U>> onResolved);

        IPromise Catch(Action<Exception> onRejected);
    }
}
