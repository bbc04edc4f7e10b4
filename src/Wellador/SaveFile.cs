using System;

namespace Wellador
{
    /// <summary>
    /// A save: its data and when it was saved (a date string that DateTime.Parse reads).
    /// </summary>
    [Serializable]
    public class SaveFile<O>
    {
        public O data;
        public string dateSaved;
    }
}
