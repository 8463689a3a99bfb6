/*
 * Collects named, typed property values and then turns them into a data object in a given model.
 * Values arrive through the public Prop overloads or through dynamic member assignment on the
 * Dynamic view, which TrySetMember routes to the private Prop. All of them end in one dictionary
 * keyed by property name. GetDataObject walks that dictionary to define properties when it has to
 * create the type, and again to assign values to the new instance.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using Microsoft.EnterpriseManagement.Presentation.DataAccess;

namespace Cyleno.MP.Toolkit
{
    public sealed class DataObjectConstructor : DynamicObject
    {
        /// <summary>
        /// Each entry pairs a value with the declared Type that GetDataObject uses when defining
        /// the property.
        /// </summary>
        private Dictionary<string, IDataObjectValue> _dataObjectDict =
            new Dictionary<string, IDataObjectValue>();

        public void Prop<T>(string propertyName, T propertyValue)
        {
            if (string.IsNullOrWhiteSpace(propertyName))
            {
                throw new ArgumentException(nameof(propertyName));
            }

            // T is the compile-time type, so Prop<object>("x", 5) declares the property as Object,
            // not Int32.
            IDataObjectValue dataObjectValue = new ValueType { Type = typeof(T), Value = propertyValue };

            Set(propertyName, dataObjectValue);
        }

        public void Prop(string propertyName, Type propertyType, object propertyValue)
        {
            if (string.IsNullOrWhiteSpace(propertyName))
            {
                throw new ArgumentException(nameof(propertyName));
            }

            if (propertyType == null)
            {
                throw new ArgumentException(nameof(propertyType));
            }

            // The type match is exact: a string value with typeof(object) throws, because
            // GetType() yields String. A null value passes with any type.
            if (propertyValue != null && propertyValue.GetType() != propertyType)
            {
                throw new ArgumentException("propertyValue type must be the same as propertyType argument.");
            }

            IDataObjectValue dataObjectValue = new ValueType { Type = propertyType, Value = propertyValue };

            Set(propertyName, dataObjectValue);
        }

        private void Prop(string propertyName, object propertyValue)
        {
            if (string.IsNullOrWhiteSpace(propertyName))
            {
                throw new ArgumentException(nameof(propertyName));
            }

            // A bare null has no runtime type to declare, so a typed null must be passed as a
            // NullValueOfType result.
            if (propertyValue == null)
            {
                throw new ArgumentNullException(nameof(propertyValue));
            }

            // An IDataObjectValue is stored as given, so dynamically assigning
            // NullValueOfType<int>() records a null declared as Int32.
            var dataObjectValue = propertyValue as IDataObjectValue;
            if (dataObjectValue == null)
            {
                dataObjectValue = new ValueType
                {
                    Type = propertyValue.GetType(),
                    Value = propertyValue
                };
            }

            Set(propertyName, dataObjectValue);
        }

        /// <summary>
        /// Returning this as dynamic lets callers write c.Dynamic.Name = value, which the runtime
        /// binds to TrySetMember.
        /// </summary>
        public dynamic Dynamic
        {
            get
            {
                return this;
            }
        }

        public IDataObject GetDataObject(IDataModel dataModel, string typeName)
        {
            var dataType = dataModel.Types[typeName];

            // Only a newly created type gets its properties from the dictionary. An existing type
            // is reused unchanged, and values are assigned to it by name.
            if (dataType == null)
            {
                dataType = dataModel.Types.Create(typeName);
                
                foreach (var propValuePair in _dataObjectDict)
                {
                    dataType.Properties.Create(propValuePair.Key, propValuePair.Value.Type);
                }
            }

            var dataObject = dataModel.CreateInstance(dataType);

            foreach (var propValuePair in _dataObjectDict)
            {
                dataObject[propValuePair.Key] = propValuePair.Value.Value;
            }

            return dataObject;
        }

        private void Set(string propertyName, IDataObjectValue value)
        {
            // Dictionary.Add throws ArgumentException on a repeated name, so setting the same
            // property twice fails.
            _dataObjectDict.Add(propertyName, value);
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            Prop(binder.Name, value);
            return true;
        }

        public static IDataObjectValue NullValueOfType<T>()
        {
            return new ValueType { Value = null, Type = typeof(T) };
        }

        public static IDataObjectValue NullValueOfType(System.Type type)
        {
            return new ValueType { Value = null, Type = type };
        }

        private struct ValueType : IDataObjectValue
        {
            public object Value { get; set; }

            public Type Type { get; set; }
        }
    }
}
