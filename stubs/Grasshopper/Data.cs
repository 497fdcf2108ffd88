// Stand-in for Grasshopper (the host): data trees (paths and structures of goo).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Data
{
    public class GH_Path : IComparable<GH_Path>
    {
        public int[] Indices { get; }
        public GH_Path(params int[] indices) { Indices = indices.Length == 0 ? new[] { 0 } : (int[])indices.Clone(); }
        public int Length => Indices.Length;
        public override string ToString() => "{" + string.Join(";", Indices) + "}";
        public override bool Equals(object obj) => obj is GH_Path p && Indices.SequenceEqual(p.Indices);
        public override int GetHashCode() => Indices.Aggregate(17, (h, i) => h * 31 + i);
        public int CompareTo(GH_Path other)
        {
            for (int i = 0; i < Math.Min(Length, other.Length); i++)
                if (Indices[i] != other.Indices[i]) return Indices[i].CompareTo(other.Indices[i]);
            return Length.CompareTo(other.Length);
        }
    }

    public interface IGH_Structure
    {
        int PathCount { get; }
        int DataCount { get; }
        IList<GH_Path> Paths { get; }
        IList get_Branch(GH_Path path);
        IEnumerable<IGH_Goo> AllData(bool skipNulls);
    }

    public class GH_Structure<T> : IGH_Structure where T : IGH_Goo
    {
        /// <summary>
        /// Paths keep the order they were first added in, so Paths, AllData and get_DataList(int)
        /// follow insertion order, while Grasshopper's GH_Structure keeps its branches sorted by
        /// path.
        /// </summary>
        private readonly List<GH_Path> paths = new List<GH_Path>();
        private readonly Dictionary<GH_Path, List<T>> branches = new Dictionary<GH_Path, List<T>>();

        public int PathCount => paths.Count;
        public int DataCount => branches.Values.Sum(b => b.Count);
        public IList<GH_Path> Paths => paths.AsReadOnly();

        public List<T> EnsurePath(GH_Path path)
        {
            if (!branches.TryGetValue(path, out var branch))
            {
                branch = new List<T>();
                branches[path] = branch;
                paths.Add(path);
            }
            return branch;
        }

        public void Append(T data, GH_Path path) => EnsurePath(path).Add(data);
        public void AppendRange(IEnumerable<T> data, GH_Path path) => EnsurePath(path).AddRange(data);
        public List<T> get_DataList(int index) => branches[paths[index]];
        public List<T> get_DataList(GH_Path path) => branches.TryGetValue(path, out var b) ? b : null;
        IList IGH_Structure.get_Branch(GH_Path path) => get_DataList(path);
        public IEnumerable<T> AllItems(bool skipNulls) => paths.SelectMany(p => branches[p]).Where(d => !skipNulls || d != null);
        public IEnumerable<IGH_Goo> AllData(bool skipNulls) => AllItems(skipNulls).Cast<IGH_Goo>();
        public void Clear() { paths.Clear(); branches.Clear(); }
        public override string ToString() => string.Join(" ", paths.Select(p => p + " (N = " + branches[p].Count + ")"));
    }
}
