using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Grasshopper.Kernel;
using IfcBIMmodel;
using MatchFEM.Example;
using Newtonsoft.Json.Linq;
using Rhino.Geometry;
using Xbim.Ifc4x3.GeometryResource;
using Xunit;

namespace MatchFEM.Tests
{
    /// <summary>Runs the plug-in's components through the example's host, as Grasshopper runs them.</summary>
    public static class Plugin
    {
        /// <summary>
        /// Loaded once per test run and shared by every Run call.
        /// </summary>
        public static readonly Assembly Assembly = Host.LoadPlugin();

        /// <summary>
        /// Sets the inputs in the order given, then solves the component once. Outputs and messages
        /// are read from the returned component.
        /// </summary>
        public static GH_Component Run(string component, params (string input, object value)[] inputs)
        {
            GH_Component c = Host.Create(Assembly, component);
            foreach (var (input, value) in inputs) Host.SetInput(c, input, value);
            Host.Solve(c);
            return c;
        }

        /// <summary>
        /// Every item of the output must be a double, or the cast throws.
        /// </summary>
        public static List<double> Numbers(GH_Component c, string output) => Host.Values(c, output).Cast<double>().ToList();
        public static string Text(GH_Component c, string output) => (string)Host.Value(c, output);
        public static List<string> Messages(GH_Component c) => Host.Messages(c);
        public static IfcBIM Model(GH_Component c) => (IfcBIM)Host.Value(c, "IfcBIM");
        public static List<T> L<T>(params T[] items) => items.ToList();
        /// <summary>
        /// Rounding to 9 decimals lets tuples compare equal despite floating-point noise.
        /// </summary>
        public static (double, double, double) R(Point3d p) => (Math.Round(p.X, 9), Math.Round(p.Y, 9), Math.Round(p.Z, 9));
        public static (double, double, double) R(Vector3d v) => R(new Point3d(v.X, v.Y, v.Z));
        /// <summary>
        /// Only cartesian points are accepted; any other IfcPoint makes the cast throw.
        /// </summary>
        public static (double, double, double) R(IfcPoint p) => R(new Point3d(((IfcCartesianPoint)p).X, ((IfcCartesianPoint)p).Y, ((IfcCartesianPoint)p).Z));

        /// <summary>Geometry as the example's definitions draw it, e.g. { box: [[0,0,0],[1,1,1]] }.</summary>
        public static object Draw(string json)
        {
            // The JSON must hold exactly one property, the shape kind, or Single throws.
            JProperty kind = JObject.Parse(json).Properties().Single();
            return Example.Geometry.Make(kind.Name, kind.Value);
        }

        /// <summary>The building Control house (storeys Ground at 0 and First at 3.5) written in the folder, with the materials named.</summary>
        public static IfcBIM House(string dir, params string[] materials) => AddMaterials(Model(Run("Building", ("ProjectName", "Riverside"), ("Building", "Control house"),
            ("Storeys", L("Ground,0.00", "First,3.50")), ("FileName", "house"), ("FilePath", dir), ("Editor", "Ada, Lovelace, MatchFEM"))), materials);

        /// <summary>Adds the materials named: S355 is steel, the others concrete.</summary>
        public static IfcBIM AddMaterials(IfcBIM model, params string[] names)
        {
            // Each Run returns the model it wrote, and that model feeds the next material, so the
            // materials build up in the order given.
            foreach (var name in names)
            {
                string category = name == "S355" ? "steel" : "concrete";
                model = Model(Run("Models.Material", ("IfcBIM", model), ("Name", name), ("Description", "Structural " + category), ("Category", category),
                    ("Properties Names", L("MassDensity")), ("Properties Values", L(2400.0))));
            }
            return model;
        }

        /// <summary>Adds elements of one component, each a box made a faceted brep, in one storey or part.</summary>
        public static IfcBIM AddElements(string component, IfcBIM model, string spatial, string type, string material, params (string name, string box)[] elements)
        {
            // Walls take the storey as SpatialElement and Beams take the geometry as
            // GeometricalReps; the other components use the names shown. Every element gets the
            // same spatial parent.
            var c = Run(component, ("IfcBIM", model), ("Names", elements.Select(e => e.name).ToList()), ("Material", material),
                (component == "Walls" ? "SpatialElement" : "SpatialElements", elements.Select(e => spatial).ToList()),
                (component == "Beams" ? "GeometricalReps" : "GeometricalRep", Host.Values(Run("Breps", ("Breps", elements.Select(e => Draw(e.box)).ToList())), "IfcFacetedBrep")),
                ("Type", type));
            // A setup that raised any message fails here, not later in the test that uses it.
            Assert.Empty(Messages(c));
            return Model(c);
        }
    }

    /// <summary>A test class's own temp folder for the files its jobs write, removed after each test.</summary>
    public abstract class TempFolder : IDisposable
    {
        /// <summary>
        /// A GUID in the name keeps folders of parallel test classes apart. xUnit builds one
        /// instance per test, so each test gets a fresh folder.
        /// </summary>
        protected readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "matchfem-" + Guid.NewGuid().ToString("N"))).FullName;
        public void Dispose() => Directory.Delete(dir, true);
    }
}
