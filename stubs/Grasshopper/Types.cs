// Stand-in for Grasshopper (the host): the goo types that wrap the values parameters carry.
using System;

namespace Grasshopper.Kernel.Types
{
    public interface IGH_Goo
    {
        object ScriptVariable();
    }

    public abstract class GH_Goo<T> : IGH_Goo
    {
        protected T m_value;
        protected GH_Goo(T value) { m_value = value; }
        public virtual T Value { get => m_value; set => m_value = value; }
        public virtual object ScriptVariable() => m_value;
        public override string ToString() => Convert.ToString(m_value, System.Globalization.CultureInfo.InvariantCulture);
    }

    public class GH_Number : GH_Goo<double>
    {
        public GH_Number(double value) : base(value) { }
    }

    public class GH_Integer : GH_Goo<int>
    {
        public GH_Integer(int value) : base(value) { }
    }

    public class GH_String : GH_Goo<string>
    {
        public GH_String(string value) : base(value) { }
    }

    public class GH_Boolean : GH_Goo<bool>
    {
        public GH_Boolean(bool value) : base(value) { }
    }

    /// <summary>Any other value (geometry, colours, the plug-in's own objects) travels as it is.</summary>
    public class GH_ObjectWrapper : GH_Goo<object>
    {
        public GH_ObjectWrapper(object value) : base(value) { }
    }
}

namespace GH_IO.Types { internal static class NamespacePlaceholder { } } // so that the files' `using` resolves
