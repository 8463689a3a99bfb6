/*
 * Base for equality comparers that gives each comparer type one shared Instance. It settles
 * same-reference and null pairs before calling the subclass's EqualsInternal.
 */
using System.Collections.Generic;

namespace Cyleno.MP.Toolkit
{
    public abstract class GenericEqualityComparer<T, TComparerType> : IEqualityComparer<T>
        where TComparerType : IEqualityComparer<T>, new()
    {
        public static readonly IEqualityComparer<T> Instance;

        static GenericEqualityComparer()
        {
            // The static constructor runs once per closed generic type, so each derived comparer
            // gets its own Instance through new TComparerType().
            Instance = new TComparerType();
        }

        protected GenericEqualityComparer()
        {
        }

        public bool Equals(T x, T y)
        {
            if ((object)x == (object)y)
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            return EqualsInternal(x, y);
        }

        public virtual int GetHashCode(T obj)
        {
            return obj.GetHashCode();
        }

        protected abstract bool EqualsInternal(T x, T y);
    }
}
