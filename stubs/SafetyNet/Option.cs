// Stands in for SafetyNet's Option<T>: a value that is there (Some) or not (None).
using System;

namespace SafetyNet
{
    public struct Option<T>
    {
        private bool _isSome;
        private T _value;

        public static Option<T> Some(T value)
        {
            Option<T> option = new Option<T>();
            option._isSome = true;
            option._value = value;
            return option;
        }

        public static Option<T> None()
        {
            return new Option<T>();
        }

        public void Match(Action<T> some, Action none)
        {
            if (_isSome)
            {
                some(_value);
            }
            else
            {
                none();
            }
        }

        public void MatchSome(Action<T> some)
        {
            if (_isSome)
            {
                some(_value);
            }
        }
    }
}
