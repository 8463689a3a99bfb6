// Stand-in for the monitoring console's data-access API, which no registry serves: a small
// in-memory data model with only the members the toolkit calls. In the console the host hands
// the model in; here a caller creates a DataModel.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.EnterpriseManagement.Presentation.DataAccess
{
    public interface IDataModel
    {
        DataTypeCollection Types { get; }

        IDataObject CreateInstance(DataType type);

        IDataObjectCollection CreateCollection();

        IDataObjectCollection CreateCollection(string typeName);
    }

    public interface IDataObject
    {
        DataType Type { get; }

        object this[string propertyName] { get; set; }

        IDataObject Clone(IDataModel model);
    }

    public interface IDataObjectCollection : IEnumerable<IDataObject>
    {
        DataType Type { get; }

        void Add(IDataObject item);
    }

    public sealed class DataModel : IDataModel
    {
        public DataTypeCollection Types { get; } = new DataTypeCollection();

        public IDataObject CreateInstance(DataType type)
        {
            return new DataObject(type);
        }

        public IDataObjectCollection CreateCollection()
        {
            return new DataObjectCollection(new DataType(null));
        }

        public IDataObjectCollection CreateCollection(string typeName)
        {
            return new DataObjectCollection(new DataType(typeName));
        }
    }

    public sealed class DataTypeCollection
    {
        private readonly Dictionary<string, DataType> _types = new Dictionary<string, DataType>();

        public DataType this[string name] => _types.TryGetValue(name, out var type) ? type : null;

        public DataType Create(string name)
        {
            var type = new DataType(name);
            _types.Add(name, type);
            return type;
        }
    }

    public sealed class DataType
    {
        internal DataType(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public DataPropertyCollection Properties { get; } = new DataPropertyCollection();
    }

    public sealed class DataPropertyCollection : IEnumerable<DataProperty>
    {
        private readonly List<DataProperty> _properties = new List<DataProperty>();

        public DataProperty this[string name] => _properties.FirstOrDefault(p => p.Name == name);

        public DataProperty Create(string name, Type type)
        {
            var property = new DataProperty { Name = name, Type = type };
            _properties.Add(property);
            return property;
        }

        public IEnumerator<DataProperty> GetEnumerator() => _properties.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class DataProperty
    {
        public string Name { get; internal set; }

        public Type Type { get; internal set; }
    }

    internal sealed class DataObject : IDataObject
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        internal DataObject(DataType type)
        {
            Type = type;
        }

        public DataType Type { get; }

        public object this[string propertyName]
        {
            get => _values.TryGetValue(propertyName, out var value) ? value : null;
            set
            {
                if (Type.Properties[propertyName] == null)
                {
                    throw new ArgumentException($"Type {Type.Name} has no property {propertyName}.");
                }

                _values[propertyName] = value;
            }
        }

        /// <summary>
        /// Copies the object, and the data objects it holds, into the model, creating its type
        /// there when the model lacks it.
        /// </summary>
        public IDataObject Clone(IDataModel model)
        {
            var type = model.Types[Type.Name];
            if (type == null)
            {
                type = model.Types.Create(Type.Name);
                foreach (var property in Type.Properties)
                {
                    type.Properties.Create(property.Name, property.Type);
                }
            }

            var copy = model.CreateInstance(type);
            foreach (var pair in _values)
            {
                copy[pair.Key] = pair.Value is IDataObject inner ? inner.Clone(model) : pair.Value;
            }

            return copy;
        }
    }

    internal sealed class DataObjectCollection : IDataObjectCollection
    {
        private readonly List<IDataObject> _items = new List<IDataObject>();

        internal DataObjectCollection(DataType type)
        {
            Type = type;
        }

        public DataType Type { get; }

        public void Add(IDataObject item) => _items.Add(item);

        public IEnumerator<IDataObject> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
