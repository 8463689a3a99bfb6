namespace Cyleno.MP.Toolkit.Logging
{
    /// <summary>
    /// Message severity level; Error lines are marked in the log.
    /// </summary>
    public enum Severity
    {
        Always,
        Error
    }
}
