// Stands in for EPPZ.Cloud's Cloud: the iCloud key-value store, kept in memory.
using System.Collections.Generic;

namespace EPPZ.Cloud
{
    public static class Cloud
    {
        private static Dictionary<string, object> _values = new Dictionary<string, object>();

        public static void Initialize()
        {
        }

        // Nothing to bring in line: the store is this process's memory. (The name's spelling is the
        // callers'.)
        public static void Synchrnonize()
        {
        }

        public static string StringForKey(string key)
        {
            object value;
            _values.TryGetValue(key, out value);
            return value as string;
        }

        public static int IntForKey(string key)
        {
            object value;
            _values.TryGetValue(key, out value);
            return value is int ? (int)value : 0;
        }

        public static void SetStringForKey(string value, string key)
        {
            _values[key] = value;
        }

        public static void SetIntForKey(int value, string key)
        {
            _values[key] = value;
        }
    }
}
