/*
 * Extension methods on the data model that build data objects and collections. BuildDataObject
 * hands a fresh DataObjectConstructor to the caller's Init callback, which records properties. It
 * then asks the constructor to create an object in the model under the given type name.
 * MakeCollection copies a sequence into a new model collection and names the collection type after
 * the first item's type.
 */
using System.Collections.Generic;
using Microsoft.EnterpriseManagement.Presentation.DataAccess;

namespace Cyleno.MP.Toolkit
{
    public static class DataModelRocks
    {
        /// <summary>
        /// Creates IDataObject instance.
        /// </summary>
        /// <param name="self">The data model.</param>
        public static IDataObject BuildDataObject(this IDataModel self, string typeName,
            System.Action<DataObjectConstructor> Init)
        {
            // A new constructor is made per call, so properties recorded by one build never carry
            // into another. Init must not repeat a property name, because the constructor rejects
            // duplicates.
            var doConstructor = new DataObjectConstructor();
            Init(doConstructor);

            return doConstructor.GetDataObject(self, typeName);
        }

        /// <summary>
        /// Converts enumerable of IDataObject objects to IDataObjectCollection instance.
        /// </summary>
        /// <param name="items">IDataObject enumerable.</param>
        /// <param name="dataModel">The data model.</param>
        /// <param name="deepCopy">if set to <c>true</c> [deep copy].</param>
        /// <returns>New IDataObjectCollection instance.</returns>
        public static IDataObjectCollection MakeCollection(
            this IEnumerable<IDataObject> items,
            IDataModel dataModel,
            bool deepCopy = true)
        {
            if (items == null)
            {
                throw new System.ArgumentNullException(nameof(items));
            }

            IDataObjectCollection locRes = null;

            using (var en = items.GetEnumerator())
            {
                if (en.MoveNext())
                {
                    var dataObjCur = en.Current;
                    // The collection type is named from the first item, e.g. an item of type "Foo"
                    // gives a collection of "Foo[]". Later items are added without being checked
                    // against that name.
                    locRes = dataModel.CreateCollection(dataObjCur.Type.Name + "[]");
                    do
                    {
                        dataObjCur = en.Current;
                        locRes.Add(
                            deepCopy 
                                ? dataObjCur.Clone(dataModel) 
                                : dataObjCur);
                    } while (en.MoveNext());
                }
            }

            // An empty sequence leaves locRes null, so an untyped collection is returned rather
            // than null.
            return locRes ?? dataModel.CreateCollection();
        }
    }
}
