/*
 * Runs the IoT components against a platform server loaded from platform.json, and also the
 * offline GUIDconverter. The PlatformFixture starts that server once per test class and points
 * IoT.BaseUrl at it, so every request in these tests goes there, and any data a test creates stays
 * for the class's other tests. Each request-making test first runs Login for a Credentials object,
 * then passes it in with Do Request set to true.
 */
using System;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using IoT_API;
using IoTPlatform;
using MatchFEM.Example;
using Xunit;
using static MatchFEM.Tests.Plugin;

namespace MatchFEM.Tests
{
    /// <summary>The IoT platform stand-in, started on a free port with its data file, with the client pointed at it.</summary>
    public sealed class PlatformFixture : IDisposable
    {
        /// <summary>
        /// The data file is looked up beside the test binaries. Start returns the server, so it can
        /// initialise the field directly.
        /// </summary>
        public readonly PlatformServer Server = new PlatformServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "platform.json")).Start();
        /// <summary>
        /// IoT.BaseUrl is static, so setting it here redirects every client call made after the
        /// fixture is built.
        /// </summary>
        public PlatformFixture() { IoT.BaseUrl = Server.Url; }
        /// <summary>
        /// xUnit disposes the fixture once, after the class's last test, which stops the server.
        /// </summary>
        public void Dispose() => Server.Dispose();
    }

    public class SensorsIoTTests : IClassFixture<PlatformFixture>
    {
        /// <summary>
        /// Ids of the organization, things and variables that the server's data is expected to
        /// hold. The assertions below rely on them.
        /// </summary>
        private const string Organization = "38b4f21e-0e47-49e6-bec8-33b8c8de0471";
        private const string Bridge = "e1c38402-27fa-458d-bfd5-e63aeacd03f5";
        private const string Slab = "20035dde-852d-424d-a793-c36ebd90e5bd";
        private const string Center = "9d5ac5bd-b344-4229-a7f9-167c34089d3f";
        private const string SupportA = "d249a4a3-c9dd-412a-9ffd-322fae671b57";

        /// <summary>
        /// Returns the Credentials output of a Login run. The component itself comes back through
        /// the out parameter, so callers can read its messages and Request Result.
        /// </summary>
        private static object Login(out GH_Component login, string secret = "matchfem-demo-secret", string organization = Organization)
        {
            login = Run("Login", ("ClientID", "matchfem-demo-client"), ("ClientSecret", secret), ("OrganizationID", organization), ("Do Request", true));
            return Host.Value(login, "Credentials");
        }

        /// <summary>
        /// Fresh credentials for the valid client on every call.
        /// </summary>
        private static object Credentials() => Login(out _);

        [Fact]
        public void LoginGivesCredentialsOnlyForTheRightClient()
        {
            Assert.IsType<Credentials>(Login(out var ok));
            Assert.StartsWith("Hooray!", Text(ok, "Request Result"));

            // A wrong secret leaves Credentials null and reports the refusal as result text, not
            // as an error message.
            Assert.Null(Login(out var refused, "wrong-secret"));
            Assert.Equal("Credentials combination is not valid", Text(refused, "Request Result"));

            // A malformed organization id is rejected with a single error.
            Login(out var bad, organization: "not-a-guid");
            Assert.Equal(new[] { "Error: Organization ID is not a valid GUID" }, Messages(bad));
        }

        [Fact]
        public void QueryThingsListsTheThingsOfTheOrganization()
        {
            var c = Run("QueryThings", ("Credentials", Credentials()), ("Do Request", true));
            Assert.Contains("Bridge_Span1_LoadTest", Host.Values(c, "Things Names"));
            Assert.Contains(Bridge, Host.Values(c, "Things IDs"));
            // Names and IDs are parallel lists, so their counts must match.
            Assert.Equal(Host.Values(c, "Things Names").Count, Host.Values(c, "Things IDs").Count);
        }

        [Fact]
        public void QueryVariablesListsTheVariablesOfAThing()
        {
            var c = Run("QueryVariables", ("Thing ID", Bridge), ("Credentials", Credentials()), ("Do Request", true));
            // Variables come back in this order, with the centre LVDT first, which FromIoT's tests
            // rely on.
            Assert.Equal(new object[] { "lvdt_center", "lvdt_support_a", "lvdt_support_b", "strain_gauge_1" }, Host.Values(c, "Variables Names"));
            Assert.Equal(Center, Host.Values(c, "Variables IDs")[0]);

            Assert.Contains("Error: Thing ID is not a valid GUID format", Messages(Run("QueryVariables", ("Thing ID", "thing-1"), ("Credentials", Credentials()), ("Do Request", true))));
            // With Do Request false no query is sent, and only a prompt text appears.
            var idle = Run("QueryVariables", ("Thing ID", Bridge), ("Credentials", Credentials()), ("Do Request", false));
            Assert.Equal("Turn true the Do Request input to perform the query", Text(idle, "Request Result"));
        }

        [Fact]
        public void CreatedVariablesAreSeenByQueryVariables()
        {
            // Creates two variables on the slab. The server is shared, so they remain for later
            // tests in this class.
            var c = Run("CreateVariables", ("Thing ID", Slab), ("Variable Names", L("core_temperature", "surface_temperature")),
                ("Credentials", Credentials()), ("Do Request", true));
            Assert.Equal("Variable creation completed: 2/2 FLOAT READ_ONLY variables created successfully", Text(c, "Request Result"));
            Assert.All(Host.Values(c, "Creation Status"), s => Assert.StartsWith("✓ Success", (string)s));

            var q = Run("QueryVariables", ("Thing ID", Slab), ("Credentials", Credentials()), ("Do Request", true));
            Assert.Contains("core_temperature", Host.Values(q, "Variables Names"));
            // The second created ID must be among the slab's queried IDs, so creation and query
            // agree.
            Assert.Contains(Host.Values(c, "Variable IDs")[1], Host.Values(q, "Variables IDs"));

            // Creating a name that already exists fails in its status entry rather than as a
            // component error.
            var again = Run("CreateVariables", ("Thing ID", Slab), ("Variable Names", L("core_temperature")), ("Credentials", Credentials()), ("Do Request", true));
            Assert.StartsWith("✗ Failed", (string)Host.Value(again, "Creation Status"));
        }

        [Fact]
        public void CreateVariablesChecksTheNames()
        {
            // A name that starts with a digit and holds a hyphen breaks the naming rule. The
            // single error and the empty ID list show the whole batch is rejected, so ok_name is
            // not created either.
            var c = Run("CreateVariables", ("Thing ID", Slab), ("Variable Names", L("ok_name", "2bad-name")), ("Credentials", Credentials()), ("Do Request", true));
            Assert.Equal(new[] { "Error: Variable name '2bad-name' contains invalid characters. Use only letters, numbers, and underscores, starting with a letter or underscore." }, Messages(c));
            Assert.Empty(Host.Values(c, "Variable IDs"));
            Assert.Contains("Error: Variable name at index 0 cannot be empty",
                Messages(Run("CreateVariables", ("Thing ID", Slab), ("Variable Names", L("")), ("Credentials", Credentials()), ("Do Request", true))));
        }

        /// <summary>
        /// Reads the given bridge variables between two UTC times, using fresh credentials.
        /// </summary>
        private static GH_Component FromIoT(string start, string end, params string[] variables) =>
            Run("FromIoT", ("Thing ID", Bridge), ("Variables IDs", variables.ToList()), ("Start Time", start), ("End Time", end),
                ("Credentials", Credentials()), ("Do Request", true));

        [Fact]
        public void FromIoTGivesOneBranchPerVariableForTheWindow()
        {
            // The window from 10:02 to 10:06 takes in five readings per variable, one a minute,
            // with both ends included.
            var c = FromIoT("2024-01-15T10:02:00Z", "2024-01-15T10:06:00Z", Center, SupportA);
            Assert.Empty(Messages(c));
            IGH_Structure values = Host.Output(c, "Values").VolatileData;
            // Each requested variable gets its own branch, numbered in input order.
            Assert.Equal(new[] { new GH_Path(0), new GH_Path(1) }, values.Paths);
            Assert.Equal(5, values.get_Branch(new GH_Path(0)).Count);
            // Values flattens the branches, so its first item is the centre's first reading.
            Assert.Equal(-4.3, Host.Values(c, "Values")[0]);
            // Time Seconds counts from the first reading, 0 to 240 over the five minutes.
            Assert.Equal(new object[] { 0.0, 60.0, 120.0, 180.0, 240.0 }, Host.Values(c, "Time Seconds").Take(5));
            Assert.Equal("2024-01-15T10:02:00Z", Host.Values(c, "Timestamps")[0]);
        }

        [Fact]
        public void FromIoTChecksIdsAndTimes()
        {
            Assert.Contains("Error: Variable ID at index 1 is not a valid GUID format", Messages(FromIoT("2024-01-15T10:02:00Z", "2024-01-15T10:06:00Z", Center, "x")));
            // A space instead of T, and no seconds, fail the format check.
            Assert.Contains("Error: Start time format is invalid. Use: yyyy-MM-ddTHH:mm:ssZ (e.g., 2024-01-15T10:30:00Z)", Messages(FromIoT("2024-01-15 10:02", "2024-01-15T10:06:00Z", Center)));
            // February 31 fits the pattern but is no real date.
            Assert.Contains("Error: End time is not a valid date", Messages(FromIoT("2024-01-15T10:02:00Z", "2024-02-31T10:06:00Z", Center)));
            Assert.Contains("Error: Start time must be before end time", Messages(FromIoT("2024-01-15T10:06:00Z", "2024-01-15T10:02:00Z", Center)));
            // A window of about two years still runs but gives a warning.
            Assert.Contains("Warning: Time range is very large (>1 year). This may result in many data points or API limits.", Messages(FromIoT("2022-01-15T10:06:00Z", "2024-01-15T10:02:00Z", Center)));
        }

        [Fact]
        public void GuidConverterDecodesIfcGlobalIds()
        {
            // IFC global ids are 22 characters from a 64-symbol alphabet ending in $, and the
            // first character holds only the top two bits. That makes "3$$…" the all-ones GUID.
            var c = Run("GUIDconverter", ("IFC-GUIDs", L("0000000000000000000000", "0100000000000000000000", "0000000000000000000001", "3$$$$$$$$$$$$$$$$$$$$$")));
            Assert.Equal(new object[] { "00000000-0000-0000-0000-000000000000", "01000000-0000-0000-0000-000000000000", "00000000-0000-0000-0000-000000000001", "ffffffff-ffff-ffff-ffff-ffffffffffff" },
                Host.Values(c, "Standard GUIDs"));

            // A first character of 4 would need more than two bits, so the second id cannot be
            // decoded.
            var bad = Run("GUIDconverter", ("IFC-GUIDs", L("0000000000000000000000", "4$$$$$$$$$$$$$$$$$$$$$")));
            // Errors number the ids from 1, and one bad id empties the whole output.
            Assert.StartsWith("Error: Error for GUID 1: ", Messages(bad).Single());
            Assert.Empty(Host.Values(bad, "Standard GUIDs"));
        }
    }
}
