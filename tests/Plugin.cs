using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Grasshopper.Kernel;
using MatchFEM.Example;

namespace MatchFEM.Tests
{
    /// <summary>Runs the plug-in's components through the example's host, as Grasshopper runs them.</summary>
    public static class Plugin
    {
        public static readonly Assembly Assembly = Host.LoadPlugin();

        public static GH_Component Run(string component, params (string input, object value)[] inputs)
        {
            GH_Component c = Host.Create(Assembly, component);
            foreach (var (input, value) in inputs) Host.SetInput(c, input, value);
            Host.Solve(c);
            return c;
        }

        public static List<double> Numbers(GH_Component c, string output) => Host.Values(c, output).Cast<double>().ToList();
        public static string Text(GH_Component c, string output) => (string)Host.Value(c, output);
        public static List<string> Messages(GH_Component c) => Host.Messages(c);
    }
}
