// Stand-in for Grasshopper (the host): components, parameters, data access, the document and assembly info.
// A component runs as Grasshopper runs it: data is put into its input parameters, ComputeData() calls
// SolveInstance once per iteration, outputs are read from its output parameters, and runtime messages
// from the component and its parameters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters.Hints { internal static class NamespacePlaceholder { } } // so that the files' `using` resolves (Grasshopper.Kernel.Parameters too)

namespace Grasshopper.Kernel
{
    public enum GH_ParamAccess { item, list, tree }

    public enum GH_RuntimeMessageLevel { Blank, Remark, Warning, Error }

    public interface IGH_DocumentObject
    {
        string Name { get; }
        string NickName { get; }
    }

    public interface IGH_ActiveObject : IGH_DocumentObject
    {
        bool Locked { get; set; }
        void ExpireSolution(bool recompute);
        void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text);
    }

    public interface IGH_Component : IGH_ActiveObject
    {
        GH_ComponentParamServer Params { get; }
    }

    public interface IGH_Param : IGH_ActiveObject
    {
        bool Optional { get; set; }
        IGH_Structure VolatileData { get; }
        void AddVolatileData(GH_Path path, int index, object data);
        void AddVolatileDataList(GH_Path path, IEnumerable list);
        void AddVolatileDataTree(IGH_Structure tree);
        void ClearData();
    }

    public abstract class GH_DocumentObject : IGH_DocumentObject
    {
        protected IGH_Attributes m_attributes;
        internal GH_Document document;

        protected GH_DocumentObject(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name; NickName = nickname; Description = description; Category = category; SubCategory = subCategory;
        }

        public string Name { get; set; }
        public string NickName { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public string SubCategory { get; set; }
        public abstract Guid ComponentGuid { get; }
        protected virtual Bitmap Icon => null;
        public Bitmap Icon_24x24 => Icon;

        public IGH_Attributes Attributes
        {
            get { if (m_attributes == null) CreateAttributes(); return m_attributes; }
        }

        public virtual void CreateAttributes() { m_attributes = new GH_GenericAttributes(this); }
        public GH_Document OnPingDocument() => document;
        public virtual void AddedToDocument(GH_Document document) { }
        public virtual void RemovedFromDocument(GH_Document document) { }
    }

    public abstract class GH_ActiveObject : GH_DocumentObject, IGH_ActiveObject
    {
        private readonly List<KeyValuePair<GH_RuntimeMessageLevel, string>> messages = new List<KeyValuePair<GH_RuntimeMessageLevel, string>>();

        protected GH_ActiveObject(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory) { }

        public bool Locked { get; set; }
        public bool Expired { get; protected set; } = true;

        public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text)
        {
            lock (messages) messages.Add(new KeyValuePair<GH_RuntimeMessageLevel, string>(level, text));
        }

        public IList<string> RuntimeMessages(GH_RuntimeMessageLevel level)
        {
            lock (messages) return messages.Where(m => m.Key == level).Select(m => m.Value).ToList();
        }

        public virtual void ClearRuntimeMessages() { lock (messages) messages.Clear(); }

        public virtual void ExpireSolution(bool recompute)
        {
            Expired = true;
            if (!recompute) return;
            if (document != null) document.NewSolution(false);
            else ComputeData();
        }

        public virtual void ComputeData() { Expired = false; }
    }

    /// <summary>A parameter of a component: its access, its type and the data it carries in this solution.</summary>
    public class GH_Param : GH_ActiveObject, IGH_Param
    {
        private readonly GH_Structure<IGH_Goo> data = new GH_Structure<IGH_Goo>();

        public GH_Param(string typeName, string name, string nickname, string description, GH_ParamAccess access)
            : base(name, nickname, description, "Params", "Primitive")
        {
            TypeName = typeName;
            Access = access;
        }

        public string TypeName { get; }
        public GH_ParamAccess Access { get; set; }
        public bool Optional { get; set; }
        public override Guid ComponentGuid => Guid.Empty;
        public IGH_Structure VolatileData => data;
        internal GH_Structure<IGH_Goo> Data => data;

        public void AddVolatileData(GH_Path path, int index, object value)
        {
            var branch = data.EnsurePath(path);
            while (branch.Count <= index) branch.Add(null);
            branch[index] = Wrap(value);
        }

        public void AddVolatileDataList(GH_Path path, IEnumerable list)
        {
            var branch = data.EnsurePath(path);
            foreach (object item in list) branch.Add(Wrap(item));
        }

        public void AddVolatileDataTree(IGH_Structure tree)
        {
            foreach (GH_Path path in tree.Paths) AddVolatileDataList(path, tree.get_Branch(path));
        }

        public void ClearData() { data.Clear(); ClearRuntimeMessages(); }

        /// <summary>Casts a value to this parameter's type, as Grasshopper does when data enters a parameter.</summary>
        internal IGH_Goo Wrap(object value)
        {
            if (value == null) return null;
            object raw = value is IGH_Goo goo ? goo.ScriptVariable() : value;
            // Point, Line, Curve, Brep, Colour and Generic parameters all fall to the default
            // branch here, so any value enters them unconverted in an object wrapper with no
            // error, while Grasshopper converts data to those types and reports values it cannot
            // convert.
            switch (TypeName)
            {
                case "Number": return GH_DataAccess.TryCast(raw, typeof(double), out object d) ? new GH_Number((double)d) : Failed(raw);
                case "Integer": return GH_DataAccess.TryCast(raw, typeof(int), out object i) ? new GH_Integer((int)i) : Failed(raw);
                case "Boolean": return GH_DataAccess.TryCast(raw, typeof(bool), out object b) ? new GH_Boolean((bool)b) : Failed(raw);
                case "Text": return new GH_String(raw is string s ? s : Convert.ToString(raw, CultureInfo.InvariantCulture));
                default: return value as IGH_Goo ?? new GH_ObjectWrapper(raw);
            }
        }

        private IGH_Goo Failed(object raw)
        {
            // The message names the .NET type of the value, such as String or Double, where
            // Grasshopper names its own data type, such as Text or Number.
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Data conversion failed from " + raw.GetType().Name + " to " + TypeName);
            return null;
        }
    }

    public class GH_ComponentParamServer
    {
        public List<IGH_Param> Input { get; } = new List<IGH_Param>();
        public List<IGH_Param> Output { get; } = new List<IGH_Param>();
    }

    public abstract class GH_Component : GH_ActiveObject, IGH_Component
    {
        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
            RegisterInputParams(new GH_InputParamManager(this));
            RegisterOutputParams(new GH_OutputParamManager(this));
        }

        public GH_ComponentParamServer Params { get; } = new GH_ComponentParamServer();

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);
        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
        protected abstract void SolveInstance(IGH_DataAccess DA);

        public override void CreateAttributes() { m_attributes = new Attributes.GH_ComponentAttributes(this); }

        public override void ClearRuntimeMessages()
        {
            base.ClearRuntimeMessages();
            foreach (var p in Params.Output.OfType<GH_ActiveObject>()) p.ClearRuntimeMessages();   // an input keeps its conversion messages until new data comes in
        }

        /// <summary>Solves the component: once per iteration over its item and list inputs.</summary>
        public override void ComputeData()
        {
            base.ComputeData();
            ClearRuntimeMessages();
            foreach (GH_Param output in Params.Output) output.Data.Clear();

            bool missing = false;
            foreach (GH_Param input in Params.Input)
            {
                if (!input.Optional && input.Data.DataCount == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Input parameter " + input.NickName + " failed to collect data");
                    missing = true;
                }
            }
            if (missing) return;

            // Item inputs are counted across all branches as one flat list and list inputs by
            // branch count: three numbers on one item input and two branches on a list input give
            // three iterations. Grasshopper instead matches inputs branch by branch and repeats
            // the last item of a shorter list within each branch.
            int iterations = 1;
            foreach (GH_Param input in Params.Input)
            {
                if (input.Access == GH_ParamAccess.item) iterations = Math.Max(iterations, input.Data.DataCount);
                else if (input.Access == GH_ParamAccess.list) iterations = Math.Max(iterations, input.Data.PathCount);
            }

            for (int i = 0; i < iterations; i++)
            {
                try
                {
                    SolveInstance(new GH_DataAccess(this, i, iterations));
                }
                catch (Exception ex)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Solution exception:" + (ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException.Message : ex.Message));
                }
            }
        }

        /// <summary>Adds the parameters of one side (inputs or outputs) of a component.</summary>
        public abstract class GH_ParamManager
        {
            private readonly List<IGH_Param> list;
            internal GH_ParamManager(List<IGH_Param> list) { this.list = list; }
            public IGH_Param this[int index] => list[index];

            protected int Add(string type, string name, string nickname, string description, GH_ParamAccess access)
            {
                list.Add(new GH_Param(type, name, nickname, description, access));
                return list.Count - 1;
            }

            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access) => Add("Number", name, nickname, description, access);
            public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access) => Add("Integer", name, nickname, description, access);
            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access) => Add("Text", name, nickname, description, access);
            public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access) => Add("Boolean", name, nickname, description, access);
            public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) => Add("Generic", name, nickname, description, access);
            public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access) => Add("Point", name, nickname, description, access);
            public int AddLineParameter(string name, string nickname, string description, GH_ParamAccess access) => Add("Line", name, nickname, description, access);
            public int AddCurveParameter(string name, string nickname, string description, GH_ParamAccess access) => Add("Curve", name, nickname, description, access);
            public int AddBrepParameter(string name, string nickname, string description, GH_ParamAccess access) => Add("Brep", name, nickname, description, access);
            public int AddColourParameter(string name, string nickname, string description, GH_ParamAccess access) => Add("Colour", name, nickname, description, access);
        }

        public class GH_InputParamManager : GH_ParamManager
        {
            internal GH_InputParamManager(GH_Component owner) : base(owner.Params.Input) { }
        }

        public class GH_OutputParamManager : GH_ParamManager
        {
            internal GH_OutputParamManager(GH_Component owner) : base(owner.Params.Output) { }
        }
    }

    public interface IGH_DataAccess
    {
        bool GetData<T>(int index, ref T destination);
        bool GetData<T>(string name, ref T destination);
        bool GetDataList<T>(int index, List<T> list);
        bool GetDataList<T>(string name, List<T> list);
        bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo;
        bool SetData(int index, object data);
        bool SetData(string name, object data);
        bool SetDataList(int index, IEnumerable data);
        bool SetDataList(string name, IEnumerable data);
        bool SetDataTree(int index, IGH_Structure tree);
    }

    /// <summary>Hands one iteration's input data to SolveInstance and collects what it sets on the outputs.</summary>
    public class GH_DataAccess : IGH_DataAccess
    {
        private readonly GH_Component component;
        private readonly int iterations;

        public GH_DataAccess(GH_Component component, int iteration, int iterations)
        {
            this.component = component;
            Iteration = iteration;
            this.iterations = iterations;
        }

        public int Iteration { get; }

        private GH_Param Input(int index) => (GH_Param)component.Params.Input[index];
        private GH_Param Output(int index) => (GH_Param)component.Params.Output[index];
        private int InputIndex(string name) => component.Params.Input.FindIndex(p => p.Name == name || p.NickName == name);
        private int OutputIndex(string name) => component.Params.Output.FindIndex(p => p.Name == name || p.NickName == name);

        public bool GetData<T>(int index, ref T destination)
        {
            var items = Input(index).Data.AllItems(false).ToList();
            if (items.Count == 0) return false;
            // A failed cast here only returns false, whereas Grasshopper's data access also adds a
            // "Data conversion failed" error to the component.
            IGH_Goo goo = items[Math.Min(Iteration, items.Count - 1)];
            if (goo == null || !TryCast(goo, typeof(T), out object value)) return false;
            destination = (T)value;
            return true;
        }

        public bool GetData<T>(string name, ref T destination) => GetData(InputIndex(name), ref destination);

        public bool GetDataList<T>(int index, List<T> list)
        {
            var data = Input(index).Data;
            if (data.PathCount == 0) return false;
            foreach (IGH_Goo goo in data.get_DataList(Math.Min(Iteration, data.PathCount - 1)))
            {
                if (goo != null && TryCast(goo, typeof(T), out object value)) list.Add((T)value);
            }
            return true;
        }

        public bool GetDataList<T>(string name, List<T> list) => GetDataList(InputIndex(name), list);

        public bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo
        {
            tree = new GH_Structure<T>();
            var data = Input(index).Data;
            foreach (GH_Path path in data.Paths)
            {
                var branch = tree.EnsurePath(path);
                foreach (IGH_Goo goo in data.get_DataList(path))
                    if (goo != null && TryCast(goo, typeof(T), out object value)) branch.Add((T)value);
            }
            return data.PathCount > 0;
        }

        /// <summary>
        /// With several iterations, each list or tree output of iteration i goes to path {i},
        /// ignoring the input paths, whereas Grasshopper derives output paths from the branches of
        /// the inputs.
        /// </summary>
        private GH_Path OutputPath(GH_Param output) =>
            output.Access == GH_ParamAccess.item || iterations == 1 ? new GH_Path(0) : new GH_Path(Iteration);

        public bool SetData(int index, object data)
        {
            GH_Param output = Output(index);
            output.Data.Append(output.Wrap(data), OutputPath(output));
            return true;
        }

        public bool SetData(string name, object data) => SetData(OutputIndex(name), data);

        public bool SetDataList(int index, IEnumerable data)
        {
            GH_Param output = Output(index);
            var branch = output.Data.EnsurePath(OutputPath(output));
            if (data != null) foreach (object item in data) branch.Add(output.Wrap(item));
            return true;
        }

        public bool SetDataList(string name, IEnumerable data) => SetDataList(OutputIndex(name), data);

        public bool SetDataTree(int index, IGH_Structure tree)
        {
            GH_Param output = Output(index);
            foreach (GH_Path path in tree.Paths)
            {
                var branch = output.Data.EnsurePath(path);
                foreach (object item in tree.get_Branch(path)) branch.Add(output.Wrap(item));
            }
            return true;
        }

        /// <summary>Casts a value to the type the component asks for, as Grasshopper's conversions do.</summary>
        public static bool TryCast(object value, Type type, out object result)
        {
            result = null;
            if (value is IGH_Goo goo && !type.IsInstanceOfType(value)) value = goo.ScriptVariable();
            if (value == null) return false;
            if (type.IsInstanceOfType(value)) { result = value; return true; }
            try
            {
                if (typeof(IGH_Goo).IsAssignableFrom(type))
                {
                    foreach (ConstructorInfo ctor in type.GetConstructors())
                    {
                        var ps = ctor.GetParameters();
                        if (ps.Length == 1 && TryCast(value, ps[0].ParameterType, out object inner)) { result = ctor.Invoke(new[] { inner }); return true; }
                    }
                    return false;
                }
                if (type == typeof(string)) { result = Convert.ToString(value, CultureInfo.InvariantCulture); return true; }
                if (type == typeof(int) && value is IConvertible)
                {
                    double d = value is string s ? double.Parse(s, CultureInfo.InvariantCulture) : Convert.ToDouble(value, CultureInfo.InvariantCulture);
                    result = (int)Math.Round(d);
                    return true;
                }
                if (type == typeof(bool) && value is string text)
                {
                    if (bool.TryParse(text, out bool b)) { result = b; return true; }
                    return false;
                }
                if (type.IsPrimitive && value is IConvertible) { result = Convert.ChangeType(value, type, CultureInfo.InvariantCulture); return true; }
            }
            catch (FormatException) { return false; }
            catch (InvalidCastException) { return false; }
            catch (OverflowException) { return false; }

            // Geometry conversions (a line or arc to a curve, a box to a brep …) and the types' own conversions.
            foreach (MethodInfo m in value.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                if (m.GetParameters().Length == 0 && (m.Name == "ToNurbsCurve" || m.Name == "ToBrep") && type.IsAssignableFrom(m.ReturnType))
                {
                    result = m.Invoke(value, null);
                    return result != null;
                }
            }
            foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | BindingFlags.Static).Concat(value.GetType().GetMethods(BindingFlags.Public | BindingFlags.Static)))
            {
                if ((m.Name == "op_Implicit" || m.Name == "op_Explicit") && m.ReturnType == type && m.GetParameters()[0].ParameterType.IsInstanceOfType(value))
                {
                    result = m.Invoke(null, new[] { value });
                    return true;
                }
            }
            return false;
        }
    }

    public class GH_Document
    {
        public delegate void GH_ScheduleDelegate(GH_Document doc);

        private readonly List<IGH_DocumentObject> objects = new List<IGH_DocumentObject>();

        public bool AddObject(IGH_DocumentObject obj, bool update)
        {
            if (!(obj is GH_DocumentObject o)) return false;
            o.document = this;
            objects.Add(obj);
            o.AddedToDocument(this);
            return true;
        }

        /// <summary>Solves every expired object.</summary>
        public void NewSolution(bool expireAllObjects)
        {
            // Objects are solved in the order they were added, and no data flows between them
            // since this stub has no wires; in Grasshopper a component first collects data from
            // its upstream sources, solving them as needed.
            lock (objects)
            {
                foreach (GH_ActiveObject obj in objects.OfType<GH_ActiveObject>().ToList())
                    if (expireAllObjects || obj.Expired) obj.ComputeData();
            }
        }

        /// <summary>Waits the delay, runs the callback, then solves the document.</summary>
        public void ScheduleSolution(int delay, GH_ScheduleDelegate callback)
        {
            // This stub blocks the calling thread for the delay and then solves at once, while
            // Grasshopper's ScheduleSolution returns immediately and runs the callback and the
            // solution later on its own schedule.
            if (delay > 0) System.Threading.Thread.Sleep(delay);
            callback?.Invoke(this);
            NewSolution(false);
        }
    }

    public abstract class GH_AssemblyInfo
    {
        public virtual string Name => "";
        public virtual Bitmap Icon => null;
        public virtual string Description => "";
        public virtual Guid Id => Guid.Empty;
        public virtual string AuthorName => "";
        public virtual string AuthorContact => "";
    }

    public static class GH_Convert
    {
        public static Rectangle ToRectangle(RectangleF rec) =>
            Rectangle.FromLTRB((int)Math.Round(rec.Left), (int)Math.Round(rec.Top), (int)Math.Round(rec.Right), (int)Math.Round(rec.Bottom));
    }
}
