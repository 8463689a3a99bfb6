/*
 * Decides structural equality of two data objects. They must share a type name, and each property
 * of the left type must exist on the right with an equal value. Nested data objects and sequences
 * of them are compared recursively through the shared Instance. Other values must have the same
 * runtime type and be equal by Equals.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.EnterpriseManagement.Presentation.DataAccess;

namespace Cyleno.MP.Toolkit
{
    public sealed class DataObjectEqualityComparer 
        : GenericEqualityComparer<IDataObject, DataObjectEqualityComparer>
    {
        public DataObjectEqualityComparer()
        {
        }

        /// <summary>
        /// Equal objects share a type name, so the hash comes from it.
        /// </summary>
        public override int GetHashCode(IDataObject obj)
        {
            return obj.Type.Name.GetHashCode();
        }

        protected override bool EqualsInternal(IDataObject left, IDataObject right)
        {
            // Types compare
            if (left.Type.Name != right.Type.Name)
            {
                return false;
            }

            // Only properties declared on the left type are walked; a property present only on the
            // right type is not examined.
            foreach (var pr in left.Type.Properties)
            {
                if (right.Type.Properties[pr.Name] == null)
                {
                    return false;
                }

                var valLeft = left[pr.Name];
                var valRight = right[pr.Name];

                // This is reference equality on the boxed values, so two separately boxed 5s fall
                // through to the type and Equals checks below.
                if (valLeft == valRight)
                {
                    continue;
                }

                if (valLeft == null || valRight == null)
                {
                    return false;
                }

                if (valLeft is IDataObject)
                {
                    if (!Instance.Equals(valLeft as IDataObject, valRight as IDataObject))
                    {
                        return false;
                    }

                    continue;
                }

                if (valLeft is IEnumerable<IDataObject>)
                {
                    // A right-hand value that is not a sequence of data objects becomes empty, so
                    // it matches only an empty left sequence.
                    var seqLeft = valLeft as IEnumerable<IDataObject> ?? Enumerable.Empty<IDataObject>();
                    var seqRight = valRight as IEnumerable<IDataObject> ?? Enumerable.Empty<IDataObject>();

                    // Lengths are checked first because paired enumeration stops at the shorter
                    // sequence.
                    if (seqLeft.Count() != seqRight.Count())
                    {
                        return false;
                    }

                    foreach (var tup in EnumerableExtensions.EnumerateCollectionPair(seqLeft, seqRight))
                    {
                        if (!Instance.Equals(tup.Left, tup.Right))
                        {
                            return false;
                        }
                    }

                    continue;
                }

                if (valLeft.GetType() != valRight.GetType())
                {
                    return false;
                }

                if (!valLeft.Equals(valRight))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
