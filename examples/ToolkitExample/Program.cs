/*
 * Builds three "Vm" data objects in an in-memory model, one of them a twin of the first. It copies
 * them into a collection and prints every property of each copy. It logs each object's name and
 * CPU, then compares the objects structurally.
 */
using System;
using System.Linq;
using Cyleno.MP.Toolkit;
using Cyleno.MP.Toolkit.Logging;
using Microsoft.EnterpriseManagement.Presentation.DataAccess;

namespace ToolkitExample
{
    internal class Program
    {
        private static void Main()
        {
            var logger = LoggingProvider.Instance.GetLogger(Tid<Program>.Instance);
            IDataModel model = new DataModel();

            var vms = new[] { ("vm1", 12.5, 2048L), ("vm2", 40.0, 4096L), ("vm1", 12.5, 2048L) }
                .Select(vm => model.BuildDataObject("Vm", c =>
                {
                    // Without a type argument, the property's type is taken from the value. With a
                    // type argument, the value must be exactly that type: ToolkitTests expects an
                    // int given for double to be refused.
                    c.Prop("Name", vm.Item1);
                    c.Prop("Cpu", typeof(double), vm.Item2);
                    c.Dynamic.Memory = vm.Item3;
                    // A plain null assignment is refused with ArgumentNullException. This call
                    // gives a null value that still declares string as its type.
                    c.Dynamic.Note = DataObjectConstructor.NullValueOfType<string>();
                }))
                .ToList();

            // By default the objects are cloned into the model. The collection's type is named
            // after the first item, here "Vm[]".
            var collection = vms.MakeCollection(model);
            Console.WriteLine($"Collection {collection.Type.Name}:");
            foreach (var vm in collection)
            {
                // Note holds null, so it prints as "null".
                Console.WriteLine($"  {vm.Type.Name}: " + string.Join(", ",
                    vm.Type.Properties.Select(p => $"{p.Name}={vm[p.Name] ?? "null"}")));
                // The type argument must match the stored type exactly. Reading an int property as
                // long throws InvalidCastException.
                logger.WriteLine("Built {0} with Cpu {1}", vm.Property<string>("Name"), vm.Property<double>("Cpu"));
            }

            Console.WriteLine($"vm1 equals vm2: {vms[0].IsEquals(vms[1])}");
            // Equality compares property values and types, not references, so this prints true.
            Console.WriteLine($"vm1 equals its twin: {vms[0].IsEquals(vms[2])}");
            logger.WriteLine("Compared vm1 with vm2: {0}", vms[0].IsEquals(vms[1]));
            Console.WriteLine($"Log: {AppContext.BaseDirectory}Cyleno.MP.Toolkit.log");
        }
    }
}
