// Stands in for the promise library's Promise<T>: resolved with a value or rejected once.
using System;
using System.Collections.Generic;

namespace RSG
{
    public class Promise<T> : IPromise<T>
    {
        private Settlement _settlement = new Settlement();
        private T _value;

        public void Resolve(T value)
        {
            _value = value;
            _settlement.Settle(null);
        }

        public void Reject(Exception exception)
        {
            _settlement.Settle(exception);
        }

        public IPromise Then(Action<T> onResolved)
        {
            Promise result = new Promise();
            _settlement.Chain(result.Reject, delegate
            {
                onResolved(_value);
                result.Resolve();
            });
            return result;
        }

        public IPromise Then(Func<T, IPromise> onResolved)
        {
            Promise result = new Promise();
            _settlement.Chain(result.Reject, delegate
            {
                onResolved(_value).Then(result.Resolve).Catch(result.Reject);
            });
            return result;
        }

        public IPromise<U> Then<U>(Func<T, IPromise<U>> onResolved)
        {
            Promise<U> result = new Promise<U>();
            _settlement.Chain(result.Reject, delegate
            {
                onResolved(_value).Then(result.Resolve).Catch(result.Reject);
            });
            return result;
        }

        public IPromise Catch(Action<Exception> onRejected)
        {
            return _settlement.Catch(onRejected);
        }

        // Resolves with the values in order once all have resolved; rejects with the first
        // rejection.
        public static IPromise<IEnumerable<T>> All(params IPromise<T>[] promises)
        {
            Promise<IEnumerable<T>> result = new Promise<IEnumerable<T>>();
            T[] values = new T[promises.Length];
            int left = promises.Length;
            bool rejected = false;
            if (left == 0)
            {
                result.Resolve(values);
            }

            for (int i = 0; i < promises.Length; i++)
            {
                int index = i;
                promises[i].Then(delegate(T value)
                {
                    values[index] = value;
                    left--;
                    if (left == 0)
                    {
                        result.Resolve(values);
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
