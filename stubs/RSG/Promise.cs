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

        // Resolves when all have resolved; rejects with the first rejection.
        public static IPromise All(params IPromise[] promises)
        {
            Promise result = new Promise();
            int left = promises.Length;
            bool rejected = false;
            if (left == 0)
            {
                result.Resolve();
            }

            foreach (IPromise promise in promises)
            {
                promise.Then(delegate
                {
                    left--;
                    if (left == 0)
                    {
                        result.Resolve();
                    }
                })
                .Catch(delegate(Exception exception)
                {
                    if (!rejected)
                    {
                        rejected = true;
                        result.Reject(exception);
                    }
                });
            }

            return result;
        }
    }
}
