using System;

namespace Cyleno.MP.Toolkit
{
    /// <summary>
    /// A property value with its declared type, as collected by DataObjectConstructor.
    /// </summary>
    public interface IDataObjectValue
    {
        object Value { get; }

        Type Type { get; }
    }
}
