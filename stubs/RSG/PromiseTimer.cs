// Stands in for the promise library's PromiseTimer: waits that end as Update adds up time.
using System.Collections.Generic;

namespace RSG
{
    public class PromiseTimer
    {
        private float _time;
        private List<KeyValuePair<Promise, float>> _waits = new List<KeyValuePair<Promise, float>>();

        public IPromise WaitFor(float seconds)
        {
            Promise promise = new Promise();
            _waits.Add(new KeyValuePair<Promise, float>(promise, _time + seconds));
            return promise;
        }

        public void Update(float deltaTime)
        {
            _time += deltaTime;
            foreach (KeyValuePair<Promise, float> wait in _waits.ToArray())
            {
                if (_time >= wait.Value)
                {
                    _waits.Remove(wait);
                    wait.Key.Resolve();
                }
            }
        }
    }
}
