namespace Cyleno.MP.Toolkit.Logging
{
    /// <summary>
    /// A log category. Its ToString is the category text written into each line.
    /// </summary>
    public interface ITid
    {
        string FullName { get; }
    }

    /// <summary>
    /// The log category of type T: its short name, with the full name for debug output.
    /// </summary>
    public sealed class Tid<T> : ITid
    {
        public static readonly ITid Instance = new Tid<T>();

        private Tid()
        {
        }

        public string FullName
        {
            get
            {
                return typeof(T).FullName;
            }
        }

        public override string ToString()
        {
            return typeof(T).Name;
        }
    }
}
