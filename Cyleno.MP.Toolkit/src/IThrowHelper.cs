using System;

namespace Cyleno.MP.Toolkit
{
    /// <summary>
    /// Gives actions that throw, reached through ThrowAssistant.ThrowHelper.
    /// </summary>
    public interface IThrowHelper
    {
        Action ThrowArgumentNull(string argName, string message = null);
    }
}
