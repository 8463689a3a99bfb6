/*
 * Tests the toolkit over the stub data model. It covers declaring types through BuildDataObject
 * and the mistakes it refuses, and cloning into collections. It also covers structural equality
 * and its comparers, SimpleMerge, typed property reads, the shared file logger, the throw helper
 * and small helpers. xUnit creates a new class instance for each test, so every test starts with
 * an empty DataModel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Cyleno.MP.Toolkit;
using Cyleno.MP.Toolkit.Logging;
using Microsoft.EnterpriseManagement.Presentation.DataAccess;
using Xunit;

namespace Cyleno.Tests
{
    public class ToolkitTests
    {
        private readonly IDataModel _model = new DataModel();

        private IDataObject Vm(string name, object cpu = null)
        {
            return _model.BuildDataObject("Vm", c =>
            {
                c.Prop("Name", name);
                // The default 1 is a boxed int, so Cpu is declared as int unless the caller passes
                // something else.
                c.Prop("Cpu", typeof(int), cpu ?? 1);
            });
        }

        /// <summary>
        /// LoggingProvider keeps its own StreamWriter open with FileShare.ReadWrite. The read must
        /// therefore share write access and use the same Encoding.Unicode. The file is opened in
        /// append mode and so gathers lines from every test and run, which is why callers search it
        /// for markers.
        /// </summary>
        internal static string ReadLog()
        {
            var path = Path.Combine(AppContext.BaseDirectory, "Cyleno.MP.Toolkit.log");
            using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.Unicode))
            {
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public void T1_BuildDataObject_CreatesTypeOnceAndHoldsValues()
        {
            var vm = _model.BuildDataObject("Vm", c =>
            {
                c.Prop("Name", "vm1");
                c.Prop("Cpu", typeof(double), 12.5);
                c.Dynamic.Memory = 2048L;
                c.Dynamic.Note = DataObjectConstructor.NullValueOfType<string>();
            });

            // Properties keep the order they were declared in. Dynamic ones take the value's
            // runtime type: Memory gets long from 2048L.
            Assert.Equal(new[] { "Name", "Cpu", "Memory", "Note" }, vm.Type.Properties.Select(p => p.Name));
            Assert.Equal(typeof(long), vm.Type.Properties["Memory"].Type);
            Assert.Equal(typeof(string), vm.Type.Properties["Note"].Type);
            Assert.Equal(("vm1", 12.5, 2048L, (object)null), (vm["Name"], vm["Cpu"], vm["Memory"], vm["Note"]));

            // In the same model a second build reuses the type created first, even when it sets
            // fewer properties.
            var second = _model.BuildDataObject("Vm", c => c.Prop("Name", "vm2"));
            Assert.Same(vm.Type, second.Type);
            Assert.Equal("vm2", second["Name"]);
        }

        [Fact]
        public void T1_BuildDataObject_RefusesMistakes()
        {
            // This refuses, in order: a blank name, an int given for a double declaration, a
            // repeated property and a plain null.
            Assert.Throws<ArgumentException>(() => _model.BuildDataObject("Vm", c => c.Prop(" ", 1)));
            Assert.Throws<ArgumentException>(() => _model.BuildDataObject("Vm", c => c.Prop("Cpu", typeof(double), 12)));
            Assert.Throws<ArgumentException>(() => _model.BuildDataObject("Vm", c => { c.Prop("Cpu", 1); c.Dynamic.Cpu = 2; }));
            Assert.Throws<ArgumentNullException>(() => _model.BuildDataObject("Vm", c => c.Dynamic.Note = null));
            // A failed build leaves no "Vm" type behind in the model.
            Assert.Null(_model.Types["Vm"]);
        }

        [Fact]
        public void T2_Collections_AreTypedAfterTheFirstItemAndCloned()
        {
            var items = new[] { Vm("vm1"), Vm("vm2") };
            var other = new DataModel();

            // Cloning into another model creates the "Vm" type there, and the result holds copies,
            // not the originals.
            var collection = items.MakeCollection(other);
            Assert.Equal("Vm[]", collection.Type.Name);
            Assert.NotNull(other.Types["Vm"]);
            Assert.Equal(new[] { "vm1", "vm2" }, collection.Select(i => i["Name"]));
            Assert.DoesNotContain(collection, i => items.Contains(i));
            // Passing false skips cloning and keeps the original objects.
            Assert.Same(items[0], items.MakeCollection(_model, false).First());
            // An empty input still gives a collection, but its type has a null name.
            // ToDataObjectCollection gives null for the same input.
            Assert.Null(new IDataObject[0].MakeCollection(_model).Type.Name);

            var single = items[0].ToDataObjectCollection(_model);
            Assert.Equal("Vm[]", single.Type.Name);
            Assert.True(single.Single().IsEquals(items[0]));
            Assert.NotSame(items[0], single.Single());
            Assert.Equal(items, items.ToDataObjectCollection(_model, false));
            Assert.Null(new IDataObject[0].ToDataObjectCollection(_model));
        }

        [Fact]
        public void T3_Equality_IsStructural()
        {
            Assert.True(Vm("vm1").IsEquals(Vm("vm1")));
            Assert.False(Vm("vm1").IsEquals(Vm("vm2")));
            // Same name and value 1, but declared as long instead of int, makes the objects
            // unequal.
            Assert.False(Vm("vm1", 1).IsEquals(_model.BuildDataObject("Vm", c => c.Prop("Cpu", typeof(long), 1L))));
            // Distinct calls the comparer's GetHashCode first, so equal objects must also hash
            // alike.
            Assert.Single(new[] { Vm("vm1"), Vm("vm1") }.Distinct(DataObjectEqualityComparer.Instance));

            // The host holds one data object and one collection, so its equality has to recurse
            // into both.
            IDataObject Host(params IDataObject[] vms)
            {
                return _model.BuildDataObject("Host", c =>
                {
                    c.Prop("Main", vms[0]);
                    c.Prop("Vms", vms.MakeCollection(_model));
                });
            }

            Assert.True(Host(Vm("a"), Vm("b")).IsEquals(Host(Vm("a"), Vm("b"))));
            Assert.False(Host(Vm("a"), Vm("b")).IsEquals(Host(Vm("a"), Vm("c"))));
            // An extra element in the nested collection makes the hosts unequal.
            Assert.False(Host(Vm("a"), Vm("b")).IsEquals(Host(Vm("a"), Vm("b"), Vm("c"))));

            var sequence = new[] { Vm("a"), Vm("b") };
            Assert.True(sequence.IsDataObjectCollectionEquals(new[] { Vm("a"), Vm("b") }));
            // Order matters: the same items swapped are unequal.
            Assert.False(sequence.IsDataObjectCollectionEquals(new[] { Vm("b"), Vm("a") }));
            // Comparing with null gives false and does not throw.
            Assert.False(sequence.IsDataObjectCollectionEquals(null));
            Assert.True(DataObjectCollectionEqualityComparer.Instance.Equals(sequence, new[] { Vm("a"), Vm("b") }));
            Assert.False(DataObjectCollectionEqualityComparer.Instance.Equals(sequence, new[] { Vm("a") }));
            Assert.Single(new[] { sequence, new[] { Vm("a"), Vm("b") } }.Distinct(DataObjectCollectionEqualityComparer.Instance));
        }

        [Fact]
        public void T4_SimpleMerge_AppendsOrRefusesMixedTypes()
        {
            var source = new[] { Vm("vm1") }.MakeCollection(_model);
            var target = new[] { Vm("vm2") }.MakeCollection(_model);
            // A null on either side returns the other argument unchanged.
            Assert.Same(target, DataObjectRocks.SimpleMerge(null, target));
            Assert.Same(source, DataObjectRocks.SimpleMerge(source, null));

            // The target's items are appended to the source, and the source itself is returned.
            Assert.Same(source, DataObjectRocks.SimpleMerge(source, target));
            Assert.Equal(new[] { "vm1", "vm2" }, source.Select(i => i["Name"]));

            var mixed = new[] { Vm("vm3"), _model.BuildDataObject("Host", c => c.Prop("Name", "h")) }.MakeCollection(_model);
            // A target mixing "Vm" and "Host" items is refused, and the count check after it shows
            // nothing was appended.
            Assert.ThrowsAny<Exception>(() => DataObjectRocks.SimpleMerge(source, mixed));
            Assert.Equal(2, source.Count());
        }

        [Fact]
        public void T5_Property_ReadsTypedValue()
        {
            var vm = Vm("vm1", 7);
            Assert.Equal(7, vm.Property<int>("Cpu"));
            // Unboxing needs the exact stored type, so reading the int as long throws.
            Assert.Throws<InvalidCastException>(() => vm.Property<long>("Cpu"));
        }

        [Fact]
        public void T6_Logger_WritesCategoryThreadIdAndMessage()
        {
            // A fresh GUID makes this run's lines findable in a log that keeps earlier runs.
            var marker = Guid.NewGuid().ToString();
            // On Linux, /proc/thread-self links to "<pid>/task/<tid>", so the file name is the OS
            // thread id. The log shows it as four digits, hence the modulo 10000 and the "D4"
            // format.
            var threadId = int.Parse(Path.GetFileName(new FileInfo("/proc/thread-self").LinkTarget)) % 10000;
            // The doubled braces are format-string escapes, so the line is expected to read
            // "{braces}".
            LoggingProvider.Instance.GetLogger(Tid<ToolkitTests>.Instance).WriteLine("sampled {0} {{braces}}", marker);
            LoggingProvider.Instance.LogException(new InvalidOperationException("failed " + marker));

            var log = ReadLog();
            // Multiline with \r? matches a single log line, whether it ends in LF or CRLF. The
            // category is Tid's short type name.
            Assert.Matches(new Regex(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3} \[" + threadId.ToString("D4") + @"\] ToolkitTests sampled " + marker + @" {braces}\r?$", RegexOptions.Multiline), log);
            // LogException writes exception.ToString() under the LoggingProvider category.
            Assert.Matches(new Regex(@"\[\d{4}\] LoggingProvider System.InvalidOperationException: failed " + marker), log);
        }

        [Fact]
        public void T7_ThrowHelper_LogsAndThrows()
        {
            // ThrowArgumentNull only returns an action. Nothing is thrown until it is invoked.
            var action = ThrowAssistant.ThrowHelper.ThrowArgumentNull("arg", null);

            Assert.Equal("arg", Assert.Throws<ArgumentNullException>(action).ParamName);
            // The failure is also logged, with .NET's ArgumentNullException message.
            Assert.Contains("System.ArgumentNullException: Value cannot be null. (Parameter 'arg')", ReadLog());
        }

        [Fact]
        public void T8_SmallHelpers()
        {
            // 0.1 + 0.2 is 0.30000000000000004, so the round trip must keep every digit to compare
            // equal. A null input gives NaN.
            Assert.Equal(0.1 + 0.2, DoubleExt.Deserialize(DoubleExt.Serialize(0.1 + 0.2)));
            Assert.True(double.IsNaN(DoubleExt.Deserialize(null)));

            var early = new DateTime(2020, 1, 1);
            var late = new DateTime(2021, 1, 1);
            Assert.Equal((early, late), (DateTimeExt.Min(late, early), DateTimeExt.Max(early, late)));

            var pairs = EnumerableExtensions.EnumerateCollectionPair(EnumerableExtensions.AsEnumerable(1, 2, 3), new[] { 4, 5 });
            // Pairing stops at the shorter sequence: three items and two items give two pairs.
            Assert.Equal("[1,4] [2,5]", string.Join(" ", pairs));

            var raised = new List<string>();
            PropertyChangedEventHandler handler = (s, e) => raised.Add(e.PropertyName);
            // Notify raises the event with the property name.
            handler.Notify(this, "Cpu");
            ((PropertyChangedEventHandler)null).Notify(this, "Cpu");
            // The call on a null handler raised nothing and did not throw.
            Assert.Equal(new[] { "Cpu" }, raised);

            Assert.Equal(MPReferenceConstants.DisplayNameValuePairType, MPReferenceConstants.DisplayNameValuePairXSD);
        }
    }
}
