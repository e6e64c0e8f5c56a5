namespace CyvaRia
{
    /// <summary>
    /// One key/value row, e.g. a property name and its value from PropertiesToCollection.
    /// </summary>
    public class ObservableKeyVal
    {
        public string Key { get; set; }
        public object Val { get; set; }
    }
}
