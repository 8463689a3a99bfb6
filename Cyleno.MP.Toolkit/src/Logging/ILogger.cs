namespace Cyleno.MP.Toolkit.Logging
{
    /// <summary>
    /// Writes formatted lines to a log target.
    /// </summary>
    public interface ILogger
    {
        void WriteLine(string message, params object[] args);
    }
}
