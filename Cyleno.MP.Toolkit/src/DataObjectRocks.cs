/*
 * Extension helpers over data objects. They wrap one object or a sequence into a model collection
 * named after the item type, and compare objects and sequences with DataObjectEqualityComparer.
 * They also append one collection into another after a consistency check, and read a typed
 * property value. Wrapping clones into the target model by default; with cloning off, the same
 * instances are added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EnterpriseManagement.Presentation.DataAccess;

namespace Cyleno.MP.Toolkit
{
    public static class DataObjectRocks
    {
        public static IDataObjectCollection ToDataObjectCollection(this IDataObject dataObject, IDataModel model, bool cloneDataObject = true)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nameof(dataObject));
            }

            // The collection type is the item type name plus "[]", e.g. "Foo" gives "Foo[]".
            var dataObjectCollection = model.CreateCollection(dataObject.Type.Name + "[]");

            if (cloneDataObject)
            {
                dataObjectCollection.Add(dataObject.Clone(model));
            }
            else
            {
                dataObjectCollection.Add(dataObject);
            }

            return dataObjectCollection;
        }

        /// <summary>
        /// Converts IEnumerable of IDataObject objects to IDataObjectCollection instance stored in DataModel specified by model argument.
        /// </summary>
        /// <param name="dataObjectCollection">IEnumerable of IDataObject items</param>
        /// <param name="model">IDataModel where DataObjectCollection is stored</param>
        /// <returns> DataObjectCollection containing all IDataObjects from dataObjectCollection</returns>
        public static IDataObjectCollection ToDataObjectCollection(this IEnumerable<IDataObject> dataObjectCollection, IDataModel model, bool clone = true)
        {
            if (dataObjectCollection == null)
            {
                throw new ArgumentNullException(nameof(dataObjectCollection));
            }

            // Unlike MakeCollection, an empty input leaves this null, and null is what gets
            // returned.
            IDataObjectCollection resDataObjectCollection = null;
            using (var en = dataObjectCollection.GetEnumerator())
            {
                if (en.MoveNext())
                {
                    resDataObjectCollection = model.CreateCollection($"{en.Current.Type.Name}[]");

                    do
                    {
                        resDataObjectCollection.Add(clone ? en.Current.Clone(model) : en.Current);
                    }
                    while (en.MoveNext());
                }
            }

            return resDataObjectCollection;
        }

        public static bool IsDataObjectCollectionEquals(
            this IEnumerable<IDataObject> self,
            IEnumerable<IDataObject> another)
        {
            // This covers both arguments being null as well as both being the same instance.
            if (self == another)
            {
                return true;
            }

            // Count enumerates each sequence and the pairing below enumerates them again, so
            // inputs are walked twice. The count check is needed because pairing stops at the
            // shorter sequence.
            if (self == null || another == null || self.Count() != another.Count())
            {
                return false;
            }

            var eqComparer = DataObjectEqualityComparer.Instance;

            foreach (var tup in EnumerableExtensions.EnumerateCollectionPair(self, another))
            {
                if (!eqComparer.Equals(tup.Left, tup.Right))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Items of targetCollection are appended to sourseCollection itself, which is changed and
        /// returned; nothing is cloned. A null on either side returns the other argument unchanged.
        /// </summary>
        public static IDataObjectCollection SimpleMerge(IDataObjectCollection sourseCollection, IDataObjectCollection targetCollection)
        {
            if (sourseCollection == null)
            {
                return targetCollection;
            }

            if (targetCollection == null)
            {
                return sourseCollection;
            }

            // Both collections are checked before any Add, so an inconsistent collection throws
            // with neither collection changed.
            CheckDataObjectCollectionOnConsistent(sourseCollection);
            CheckDataObjectCollectionOnConsistent(targetCollection);

            foreach (var dataObjectTarget in targetCollection)
            {
                sourseCollection.Add(dataObjectTarget);
            }

            return sourseCollection;
        }

        /// <summary>
        /// Method check that all  objects in given dataObjectCollection 
        /// are ditignishing or insance of subtype of dataObjectCollection object.
        /// If not, then exception will be throwded.
        /// Actualy, such behaviour is not promised by type system, so it realizated in such way.
        /// </summary>
        private static void CheckDataObjectCollectionOnConsistent(IDataObjectCollection dataObjColl)
        {
            string collType = dataObjColl.Type.Name;
            using (var e = dataObjColl.GetEnumerator())
            {
                // An empty collection passes without any check.
                if (!e.MoveNext())
                {
                    return;
                }

                string eltType = e.Current.Type.Name;
                // A collection typed "Foo[]" whose first item is "Foo" passes this prefix test.
                // Every later item must then be named exactly "Foo"; any mismatch throws a plain
                // Exception.
                if (collType == null || collType.StartsWith(eltType))
                {
                    while (e.MoveNext())
                    {
                        if (!string.Equals(e.Current.Type.Name, eltType))
                        {
                            throw new Exception();
                        }
                    }

                    return;
                }

                throw new Exception();
            }
        }

        public static bool IsEquals(
            this IDataObject self,
            IDataObject another)
        {
            // Null and same-reference pairs are resolved by the comparer base before any property
            // is inspected.
            return DataObjectEqualityComparer.Instance.Equals(self, another);
        }

        public static T Property<T>(
            this IDataObject dataObject, 
            string propertyName)
        {
            if (dataObject == null)
            {
                throw new ArgumentNullException(nameof(dataObject));
            }

            if (string.IsNullOrWhiteSpace(propertyName))
            {
                throw new ArgumentException(nameof(propertyName));
            }

            // The cast unboxes or downcasts without converting, so a property holding a boxed
            // Int32 read as Property<long> throws InvalidCastException.
            return (T) dataObject[propertyName];
        }
    }
}
