/*
 * Compares two sequences of data objects position by position, using DataObjectEqualityComparer
 * for each pair. Null and same-reference cases are settled by the GenericEqualityComparer base
 * before EqualsInternal runs.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.EnterpriseManagement.Presentation.DataAccess;

namespace Cyleno.MP.Toolkit
{
    public sealed class DataObjectCollectionEqualityComparer
        : GenericEqualityComparer<IEnumerable<IDataObject>, DataObjectCollectionEqualityComparer>
    {
        public DataObjectCollectionEqualityComparer()
        {
        }

        public override int GetHashCode(IEnumerable<IDataObject> obj)
        {
            // Equal sequences have the same count, so the hash comes from it.
            return obj.Count();
        }

        protected override bool EqualsInternal(IEnumerable<IDataObject> left, IEnumerable<IDataObject> right)
        {
            // Counts are checked first because EnumerateCollectionPair stops at the shorter
            // sequence. Without this check, a longer sequence with an equal prefix would compare
            // equal.
            if (left.Count() != right.Count())
            {
                return false;
            }

            foreach (var tup in EnumerableExtensions.EnumerateCollectionPair(left, right))
            {
                if (!DataObjectEqualityComparer.Instance.Equals(tup.Left, tup.Right))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
