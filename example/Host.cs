using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace MatchFEM.Example
{
    /// <summary>
    /// Does for the plug-in what Grasshopper does for a user: loads the plug-in assembly, finds its components,
    /// puts data into their inputs, solves them, reads their outputs and messages, and clicks their buttons.
    /// </summary>
    public static class Host
    {
        public static Assembly LoadPlugin() =>
            Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MatchFEM.dll"));

        /// <summary>The component types of the plug-in, as Grasshopper finds them: public, concrete, with a default constructor.</summary>
        public static List<Type> ComponentTypes(Assembly plugin) =>
            plugin.GetTypes()
                .Where(t => t.IsPublic && !t.IsAbstract && typeof(GH_Component).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                .OrderBy(t => t.FullName)
                .ToList();

        public static GH_Component Create(Assembly plugin, string className)
        {
            var types = ComponentTypes(plugin).Where(t => t.FullName == className || t.Name == className).ToList();
            if (types.Count != 1) throw new ArgumentException(types.Count == 0 ? $"No component named {className}" : $"Several components named {className}: use the full name");
            var component = (GH_Component)Activator.CreateInstance(types[0]);
            new GH_Document().AddObject(component, false);
            return component;
        }

        public static IGH_Param Input(GH_Component component, string name) => Find(component.Params.Input, name);
        public static IGH_Param Output(GH_Component component, string name) => Find(component.Params.Output, name);

        private static IGH_Param Find(List<IGH_Param> list, string name) =>
            list.FirstOrDefault(p => p.Name == name) ?? list.FirstOrDefault(p => p.NickName == name)
            ?? throw new ArgumentException($"No parameter named {name}");

        /// <summary>Puts a value into an input: a single value, a list (IList) or a tree (IGH_Structure).</summary>
        public static void SetInput(GH_Component component, string name, object value)
        {
            IGH_Param param = Input(component, name);
            param.ClearData();
            if (value is IGH_Structure tree) param.AddVolatileDataTree(tree);
            else if (value is IList list && !(value is string)) param.AddVolatileDataList(new GH_Path(0), list);
            else param.AddVolatileData(new GH_Path(0), 0, value);
        }

        public static void Solve(GH_Component component) => component.ComputeData();

        /// <summary>The host lays out the component's attributes, then sends a left click inside the button under the parameters.</summary>
        public static GH_ObjectResponse ClickButton(GH_Component component)
        {
            IGH_Attributes attributes = component.Attributes;
            attributes.PerformLayout();
            RectangleF bounds = attributes.Bounds;
            var click = new GH_CanvasMouseEvent(MouseButtons.Left, new PointF(bounds.X + bounds.Width / 2, bounds.Bottom - 6));
            return attributes.RespondToMouseDown(new GH_Canvas(), click);
        }

        /// <summary>All the values of an output, in path order.</summary>
        public static List<object> Values(GH_Component component, string output) =>
            Output(component, output).VolatileData.AllData(false).Select(g => g?.ScriptVariable()).ToList();

        public static object Value(GH_Component component, string output) => Values(component, output).FirstOrDefault();

        /// <summary>The runtime messages of the component and its parameters, as "Level: text".</summary>
        public static List<string> Messages(GH_Component component)
        {
            var sources = new List<GH_ActiveObject> { component };
            sources.AddRange(component.Params.Input.Concat(component.Params.Output).OfType<GH_ActiveObject>());
            var levels = new[] { GH_RuntimeMessageLevel.Error, GH_RuntimeMessageLevel.Warning, GH_RuntimeMessageLevel.Remark };
            return levels.SelectMany(level => sources.SelectMany(s => s.RuntimeMessages(level)).Select(m => level + ": " + m)).ToList();
        }
    }
}
