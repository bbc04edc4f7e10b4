namespace Wellador
{
    /// <summary>
    /// The values formatted into one localized text, in the order of its {0}, {1}... places.
    /// </summary>
    public class LocalizationVariables
    {
        public string[] values;

        public LocalizationVariables(params string[] values)
        {
            this.values = values;
        }
    }
}
