using System.Linq;
using MatchFEM.Example;
using Xunit;
using static MatchFEM.Tests.Plugin;

namespace MatchFEM.Tests
{
    public class EducationTests
    {
        [Fact]
        public void LicenseInfoNamesTheCopyright()
        {
            var c = Run("License");
            Assert.Equal("License:\r\nCopyright (c) 2024 Sample Research Group\r\nExample Institute of Technology", Text(c, "LicenseInfo"));
        }

        [Fact]
        public void ReadSerialPortRefusesANonStandardBaudRate()
        {
            var c = Run("ReadSerialPort", ("Port Number", 3), ("Baud Rate", 12345), ("Read Messages", true));
            Assert.Equal(new[] { "Warning: The baud rate is not a standard value, please read input description" }, Messages(c));
            Assert.Empty(Host.Values(c, "Port Messages"));
        }

        [Fact]
        public void ReadSerialPortReportsAPortThatCannotBeOpened()
        {
            var c = Run("ReadSerialPort", ("Port Number", 250), ("Baud Rate", 9600), ("Read Messages", true));
            Assert.StartsWith("Warning: Failed to open port: ", Messages(c).Single());
            Assert.Equal("", Host.Value(c, "Port Messages"));

            Host.SetInput(c, "Read Messages", false);
            Host.Solve(c);
            Assert.Empty(Messages(c));
            Assert.Empty(Host.Values(c, "Port Messages"));
        }
    }
}
