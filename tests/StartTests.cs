/*
 * Creates one instance of every component type found in the plugin assembly and checks that the
 * set loads, has icons and identifies each component uniquely.
 */
using System;
using System.Linq;
using Grasshopper.Kernel;
using MatchFEM.Example;
using Xunit;

namespace MatchFEM.Tests
{
    public class StartTests
    {
        [Fact]
        public void EveryComponentLoadsWithItsIconAndItsOwnGuid()
        {
            var components = Host.ComponentTypes(Plugin.Assembly).Select(t => (GH_Component)Activator.CreateInstance(t)).ToList();
            Assert.Contains(components, c => c.Name == "Concrete Maturity" && c.SubCategory == "06 MatchProcessing");
            Assert.All(components, c => Assert.NotNull(c.Icon_24x24));
            // The count of distinct GUIDs must equal the component count, so any two components
            // sharing a GUID fail this.
            Assert.Equal(components.Count, components.Select(c => c.ComponentGuid).Distinct().Count());
        }
    }
}
