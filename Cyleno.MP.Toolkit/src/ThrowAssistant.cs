namespace Cyleno.MP.Toolkit
{
    /// <summary>
    /// Provides static access to the method to throw found exceptions.
    /// </summary>
    public static class ThrowAssistant
    {
        /// <summary>
        /// Each access creates a new ThrowHelper.
        /// </summary>
        public static IThrowHelper ThrowHelper
        {
            get
            {
                return new ThrowHelper();
            }
        }
    }
}
