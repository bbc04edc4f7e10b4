// Stands in for the promise library's inner state: what Promise and Promise<T> share.
using System;
using System.Collections.Generic;

namespace RSG
{
    internal class Settlement
    {
        private bool _settled;
        private Exception _error;
        private List<Action> _waiting = new List<Action>();

        public void Settle(Exception error)
        {
            if (_settled)
            {
                // The real promises throw PromiseStateException when settled twice, not
                // InvalidOperationException.
                throw new InvalidOperationException("The promise is already settled.");
            }

            _settled = true;
            _error = error;
            List<Action> waiting = _waiting;
            _waiting = null;
            foreach (Action handler in waiting)
            {
                handler();
            }
        }

        // Runs onResolved once resolved; a rejection, or what onResolved throws, goes to reject.
        public void Chain(Action<Exception> reject, Action onResolved)
        {
            When(delegate
            {
                if (_error != null)
                {
                    reject(_error);
                    return;
                }

                try
                {
                    onResolved();
                }
                catch (Exception exception)
                {
                    reject(exception);
                }
            });
        }

        public IPromise Catch(Action<Exception> onRejected)
        {
            Promise result = new Promise();
            When(delegate
            {
                if (_error != null)
                {
                    try
                    {
                        onRejected(_error);
                    }
                    catch (Exception exception)
                    {
                        result.Reject(exception);
                        return;
                    }
                }

                result.Resolve();
            });
            return result;
        }

        // A handler added after settling runs at once.
        private void When(Action handler)
        {
            if (_settled)
            {
                handler();
            }
            else
            {
                _waiting.Add(handler);
            }
        }
    }
}
