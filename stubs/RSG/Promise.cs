// Stands in for the promise library's Promise: resolved or rejected once, by its maker.
using System;

namespace RSG
{
    public class Promise : IPromise
    {
        private Settlement _settlement = new Settlement();

        public void Resolve()
        {
            _settlement.Settle(null);
        }

        public void Reject(Exception exception)
        {
            _settlement.Settle(exception);
        }

        public IPromise Then(Action onResolved)
        {
            Promise result = new Promise();
            _settlement.Chain(result.Reject, delegate
            {
                onResolved();
                result.Resolve();
            });
            return result;
        }

        public IPromise Then(Func<IPromise> onResolved)
        {
            Promise result = new Promise();
            _settlement.Chain(result.Reject, delegate
            {
                onResolved().Then(result.Resolve).Catch(result.Reject);
            });
            return result;
        }

        public IPromise<U> Then<U>(Func<IPromise<U>> onResolved)
        {
            Promise<U> result = new Promise<U>();
            _settlement.Chain(result.Reject, delegate
            {
                onResolved().Then(result.Resolve).Catch(result.Reject);
            });
            return result;
        }

        public IPromise Catch(Action<Exception> onRejected)
        {
            return _settlement.Catch(onRejected);
        }
    }
}
