/*
 * Loads the plug-in assembly and then either prints one line per component type or runs a JSON
 * definition's steps one after another. Each step gets a new component in its own document.
 * ToValue converts the step's JSON values and they are set as inputs. The component is solved and
 * its outputs and messages are printed, and if the step asks, its button is clicked and everything
 * is printed again. Steps share one dictionary from id to component, so a wire can only name a
 * step that has already been created.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MatchFEM.Example
{
    /// <summary>
    /// Without arguments: lists the plug-in's components (category, subcategory, name).
    /// With a definition file (JSON): runs its steps in order and prints every output and runtime message.
    /// A step: { "id": "...", "component": "ClassName", "inputs": { "Parameter name": value, ... }, "click": true }
    /// A value: text, number, boolean, a list [ ... ], a tree { "tree": { "0": [ ... ], "1": [ ... ] } },
    /// geometry a user would draw (see Geometry.cs), or wired { "from": "step id", "output": "Parameter name" }.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Invariant culture keeps number parsing and printing the same on every machine, so
            // 1.5 never appears as 1,5.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Assembly plugin = Host.LoadPlugin();
            if (args.Length == 0)
            {
                foreach (Type type in Host.ComponentTypes(plugin))
                {
                    // This instance is made only to read its category and names; it is never added
                    // to a document or solved.
                    var component = (GH_Component)Activator.CreateInstance(type);
                    Console.WriteLine($"{component.Category} / {component.SubCategory} / {component.Name} ({type.FullName})");
                }
                return 0;
            }

            // DateParseHandling.None keeps date-like strings as strings. ToValue has no case for
            // date tokens, so a parsed date would fall through to the JObject cast and fail.
            JObject definition = JObject.Load(new JsonTextReader(new StringReader(File.ReadAllText(args[0]))) { DateParseHandling = DateParseHandling.None });
            // The definition is read before the directory changes, so a relative args[0] still
            // works. After this, "out" and any relative paths in the definition resolve against
            // the definition's folder.
            Directory.SetCurrentDirectory(Path.GetDirectoryName(Path.GetFullPath(args[0])));
            Directory.CreateDirectory("out"); // where definitions write their files (example/out/, ignored by git)
            var steps = new Dictionary<string, GH_Component>();
            foreach (JObject step in definition["steps"])
            {
                // Without an id the class name is the key, so two such steps of one component
                // share it and the later one wins for the wires that follow.
                string id = (string)step["id"] ?? (string)step["component"];
                GH_Component component = Host.Create(plugin, (string)step["component"]);
                steps[id] = component;
                // A missing "inputs", or one that is not an object, sets no inputs; otherwise they
                // are set in the JSON's property order.
                foreach (JProperty input in (step["inputs"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
                    Host.SetInput(component, input.Name, ToValue(input.Value, steps));
                Host.Solve(component);
                Print(id, component);
                // A missing or null "click" gives null, so only an explicit true clicks.
                if ((bool?)step["click"] == true)
                {
                    Host.ClickButton(component);
                    Print(id + " (button clicked)", component);
                }
            }
            return 0;
        }

        /// <summary>Turns a JSON value of a definition into what a user would feed the input.</summary>
        public static object ToValue(JToken token, IDictionary<string, GH_Component> steps)
        {
            switch (token.Type)
            {
                // Integers become int; a JSON integer outside the int range fails this cast.
                case JTokenType.Integer: return (int)token;
                case JTokenType.Float: return (double)token;
                case JTokenType.String: return (string)token;
                case JTokenType.Boolean: return (bool)token;
                case JTokenType.Null: return null;
                // Arrays become List<object>, which SetInput adds as one list on path {0}.
                case JTokenType.Array: return token.Select(t => ToValue(t, steps)).ToList();
            }
            // Objects are checked in this order: a wire if "from" is present, else a tree if
            // "tree" is present, else geometry. Geometry needs exactly one property, or Single
            // throws.
            var obj = (JObject)token;
            if (obj["from"] != null)
                return Host.Output(steps[(string)obj["from"]], (string)obj["output"]).VolatileData;
            if (obj["tree"] != null)
            {
                var tree = new GH_Structure<IGH_Goo>();
                foreach (JProperty branch in ((JObject)obj["tree"]).Properties())
                {
                    // A branch name such as "0;2" becomes path {0;2}; any part that is not an
                    // integer throws FormatException.
                    var path = new GH_Path(branch.Name.Split(';').Select(int.Parse).ToArray());
                    // Every item, numbers and text included, is wrapped in GH_ObjectWrapper rather
                    // than a typed goo.
                    tree.AppendRange(branch.Value.Select(t => (IGH_Goo)new GH_ObjectWrapper(ToValue(t, steps))), path);
                }
                return tree;
            }
            JProperty kind = obj.Properties().Single();
            return Geometry.Make(kind.Name, kind.Value);
        }

        private static void Print(string id, GH_Component component)
        {
            Console.WriteLine($"== {id}: {component.Name}");
            foreach (IGH_Param output in component.Params.Output)
            {
                IGH_Structure data = output.VolatileData;
                // An output with at most one value on at most one path prints on one line. An
                // empty output prints "<null>" because FirstOrDefault gives null.
                if (data.DataCount <= 1 && data.PathCount <= 1)
                {
                    Console.WriteLine($"  {output.Name} = {Format(data.AllData(false).FirstOrDefault())}");
                    continue;
                }
                Console.WriteLine($"  {output.Name} ({data.DataCount} items)");
                foreach (GH_Path path in data.Paths)
                {
                    // The index restarts in each branch, so the second item of branch {0;1} prints
                    // as {0;1}[1].
                    int i = 0;
                    foreach (object item in data.get_Branch(path))
                        Console.WriteLine($"    {path}[{i++}] {Format((IGH_Goo)item)}");
                }
            }
            foreach (string message in Host.Messages(component))
                Console.WriteLine("  " + message);
        }

        private static string Format(IGH_Goo goo)
        {
            object value = goo?.ScriptVariable();
            // "R" prints doubles so they read back to the same value, e.g. 0.1 as 0.1 rather than
            // a rounded or padded form. A null goo or null value prints "<null>".
            string text = value is double d ? d.ToString("R", CultureInfo.InvariantCulture) : value == null ? "<null>" : Convert.ToString(value, CultureInfo.InvariantCulture);
            // CRLF is turned into LF first so no line break is doubled, then each line break gets
            // an indent so multi-line text lines up under its item.
            return text.Replace("\r\n", "\n").Replace("\n", "\n      ");
        }
    }
}
