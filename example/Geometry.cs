using System;
using Newtonsoft.Json.Linq;

namespace MatchFEM.Example
{
    /// <summary>Geometry as a user would draw it in Rhino, from a definition's { "kind": data }.</summary>
    public static class Geometry
    {
        public static object Make(string kind, JToken data)
        {
            throw new ArgumentException($"Unknown value kind: {kind}");
        }
    }
}
