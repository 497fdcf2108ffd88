/*
 * Runs the ConcreteMaturity, Deflections and StrainGauge components with hand-made inputs and
 * checks their outputs against values worked out in the tests, along with the error each component
 * raises on malformed lists. Maturity builds one complete input set whose strengths follow an
 * exact logarithmic law. The check tests copy that set and replace or drop single entries, so each
 * run breaks only one rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using static MatchFEM.Tests.Plugin;

namespace MatchFEM.Tests
{
    public class ProcessingTests
    {
        /// <summary>
        /// Five sample ages in days. The default F'c list is derived from them, so both lists hold
        /// five items unless a test swaps one.
        /// </summary>
        private static readonly List<double> Days = L(1.0, 3, 7, 14, 28);

        // At the specified temperature the equivalent age is the age itself, so F'c = 10 + 5 ln(days) is found exactly.
        private static (string, object)[] Maturity(List<double> fc = null, List<double> insituTemp = null) => new (string, object)[]
        {
            ("Samples F'c", fc ?? Days.Select(d => 10 + 5 * Math.Log(d)).ToList()),
            ("Samples days", Days),
            ("Sample Control Temp1", L(20.0, 20, 20, 20, 20, 20)),
            ("Sample Control days1", L(0.0, 1, 3, 7, 14, 28)),
            ("Sample Control Temp2", L(20.0, 20, 20, 20, 20, 20)),
            ("Sample Control days2", L(0.0, 1, 3, 7, 14, 28)),
            ("Specified Temperature", 20.0),
            ("Activation Energy", 40000.0),
            ("Insitu Temp", insituTemp ?? L(20.0, 20, 20)),
            ("Insitu days", L(0.0, 2, 7)),
        };

        [Fact]
        public void ConcreteMaturityFitsTheStrengthAndPredictsInSitu()
        {
            // Only the in-situ temperature changes, to 10 °C, so the fit stays exact while the
            // prediction falls below the 20 °C strength.
            var c = Run("ConcreteMaturity", Maturity(insituTemp: L(10.0, 10, 10)));
            Assert.Empty(Messages(c));
            // Control temperatures equal the specified 20 °C, so each maturity value is just its
            // control day.
            Assert.Equal(new double[] { 0, 1, 3, 7, 14, 28 }, Numbers(c, "Maturity Index").Select(m => Math.Round(m, 9)));
            // An exact fit gives r and r² of 1, and the lines of the text are joined with carriage
            // return plus line feed.
            Assert.Equal("Strength-Maturity relationship:\r\nF'c = 10+5*log(M)\r\nr=1\r\nr²=1", Text(c, "Strength-Maturity"));
            // Seven days at 10 °C count less than seven days at the specified 20 °C.
            double te = 7 * Math.Exp(-(40000 / 8.314) * (1 / 283.15 - 1 / 293.15));
            // With E/R = 40000/8.314 ≈ 4811, the factor is exp(−0.580) ≈ 0.56, so te ≈ 3.92 days
            // and the strength is about 16.83. The output must already be rounded to two decimals
            // to compare equal.
            Assert.Equal(Math.Round(10 + 5 * Math.Log(te), 2), Numbers(c, "Predicted Strength").Single());
        }

        [Fact]
        public void ConcreteMaturityChecksItsLists()
        {
            // Four strengths with four days: the five-value rule fires even though the two lists
            // agree.
            Assert.Contains("Error: Samples f'c muste have five values", Messages(Run("ConcreteMaturity", Maturity(fc: L(1.0, 2, 3, 4)).Select(i => i.Item1 == "Samples days" ? (i.Item1, (object)L(1.0, 3, 7, 14)) : i).ToArray())));
            // Four strengths against the five default days trips the count-match rule instead.
            Assert.Contains("Error: Samples f'c muste have the same number of items than samples days", Messages(Run("ConcreteMaturity", Maturity(fc: L(1.0, 2, 3, 4)))));
            // Two Temp2 readings against six days2.
            Assert.Contains("Error: All temperatures and time data from samples 1 and 2 must have the same number of items",
                Messages(Run("ConcreteMaturity", Maturity().Select(i => i.Item1 == "Sample Control Temp2" ? (i.Item1, (object)L(20.0, 20)) : i).ToArray())));
            Assert.Contains("Error: Insitu temperatures and time data must have the same number of items", Messages(Run("ConcreteMaturity", Maturity(insituTemp: L(20.0, 20)))));
            // Both in-situ lists are cut to one item, so they agree in length but fall below the
            // minimum of two.
            Assert.Contains("Error: Insitu temperatures and time data number of items must be at least 2",
                Messages(Run("ConcreteMaturity", Maturity().Select(i => i.Item1.StartsWith("Insitu") ? (i.Item1, (object)L(20.0)) : i).ToArray())));
        }

        [Fact]
        public void ConcreteMaturityWithoutInSituDataPredictsNothing()
        {
            // Dropping both in-situ inputs is no error, and the prediction is a single NaN.
            var c = Run("ConcreteMaturity", Maturity().Where(i => !i.Item1.StartsWith("Insitu")).ToArray());
            Assert.Empty(Messages(c));
            Assert.True(double.IsNaN(Numbers(c, "Predicted Strength").Single()));
        }

        [Fact]
        public void DeflectionsReportsSpanResidualAndRecovery()
        {
            // The expected values fit as follows. Delta is the centre peak −10 minus the supports'
            // −1, giving −9. Efficiency is −9/−12 = 75 %. Residual is the last centre reading −1
            // minus the supports' 0. Recovery is (−9 − (−1))/−9 = 88.889 %, rounded to three
            // decimals.
            var c = Run("Deflections",
                ("Bridge Span", 2), ("Load Hypothesis", 1),
                ("Center of Span Displacements", L(0.0, -6, -10, -1)),
                ("Support A Displacements", L(0, -0.5, -1, 0)),
                ("Support B Displacements", L(0, -0.5, -1, 0)),
                ("Predicted Deflection", -12.0), ("Responsible", "Site engineer"));
            Assert.Empty(Messages(c));
            var result = JObject.Parse(Text(c, "JSON Deflection Results"))["SpanDeflection"][0];
            Assert.Equal(-9.0, (double)result["delta"]);
            Assert.Equal(75.0, (double)result["efficiency"]);
            Assert.Equal(-1.0, (double)result["residual"]);
            Assert.Equal(88.889, (double)result["recovery"]);
            Assert.Contains("Residual deflection (mm): -1\r\nRecovery rate: 88.889%", Text(c, "Deflection Results"));
        }

        [Fact]
        public void DeflectionsTakesZeroForMissingSupports()
        {
            // With no support inputs the supports count as zero, so delta is the centre peak −8
            // itself.
            var c = Run("Deflections", ("Bridge Span", 1), ("Load Hypothesis", 3),
                ("Center of Span Displacements", L(0.0, -8, -2)), ("Predicted Deflection", -10.0), ("Responsible", "R"));
            var result = JObject.Parse(Text(c, "JSON Deflection Results"));
            Assert.Equal(-8.0, (double)result["SpanDeflection"][0]["delta"]);
            Assert.Equal(3, (int)result["LoadHypothesis"]);
            // A text span that is not a number stops the run with Grasshopper's conversion error.
            Assert.Contains("Error: Data conversion failed from String to Integer", Messages(Run("Deflections", ("Bridge Span", "second"), ("Load Hypothesis", 3),
                ("Center of Span Displacements", L(0.0, -8, -2)), ("Predicted Deflection", -10.0), ("Responsible", "R"))));
        }

        [Fact]
        public void StrainGaugeConvertsVoltageRatiosToMicrostrain()
        {
            // Each strain is ratio × 4 / 2 × 1000, e.g. 0.1 gives 200 µε. Delta is 500 − (−100) =
            // 600, and efficiency is 600/400 = 150 %.
            var c = Run("StrainGauge",
                ("Time", L(0.0, 60, 120)), ("Voltage Ratio", L(0.1, 0.25, -0.05)),
                ("Quarter-Bridge Factor", 4.0), ("Gauge Factor", 2.0), ("Predicted Strain", 400.0), ("Responsible", "R"));
            Assert.Empty(Messages(c));
            Assert.Equal(new[] { 200.0, 500.0, -100.0 }, Numbers(c, "Strain Values"));
            Assert.Equal(600.0, Numbers(c, "Delta Strain").Single());
            var json = JObject.Parse(Text(c, "JSON Strain Results"));
            Assert.Equal(150.0, (double)json["StrainResults"]["Efficiency"]);
            Assert.Equal(3, (int)json["AnalysisInfo"]["NumberOfReadings"]);
        }

        [Fact]
        public void StrainGaugeNeedsAsManyTimesAsReadings()
        {
            var c = Run("StrainGauge",
                ("Time", L(0.0, 60)), ("Voltage Ratio", L(0.1)),
                ("Quarter-Bridge Factor", 4.0), ("Gauge Factor", 2.0), ("Predicted Strain", 400.0), ("Responsible", "R"));
            // Mismatched lengths give exactly one error and no strain values.
            Assert.Equal(new[] { "Error: Time and Voltage Ratio lists must have the same length" }, Messages(c));
            Assert.Empty(Numbers(c, "Strain Values"));
        }
    }
}
