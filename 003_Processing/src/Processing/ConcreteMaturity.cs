using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Grasshopper.Kernel;
using MatchFEM.Licensing;
using Newtonsoft.Json;

namespace Processing
{
    /// <summary>
    /// Grasshopper component that fits a strength-maturity curve F'c = a + b·ln(M) from two sample
    /// temperature histories. It can also predict in-situ strength from site temperatures.
    /// </summary>
    public class ConcreteMaturity : MatchFEMBaseComponent
    {
        public ConcreteMaturity()
          : base("Concrete Maturity", "Concrete Maturity",
            "Predict the concrete compressive strength at early ages by its maturity index with temperature data from the construction site",
            "MatchFEM", "06 MatchProcessing")
        { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Sample Control data inputs
            pManager.AddNumberParameter("Samples F'c", "SF", "Samples compressive strength in MPa (for example at 1,3,7,14,28 days)", GH_ParamAccess.list);
            pManager.AddNumberParameter("Samples days", "SF", "Samples days (for example 1,3,7,14 and 28 days)", GH_ParamAccess.list);
            pManager.AddNumberParameter("Sample Control Temp1", "ST1", "Sample 1 temperature history in days", GH_ParamAccess.list);
            pManager.AddNumberParameter("Sample Control days1", "SD1", "Sample 1 maturity time 1 in days", GH_ParamAccess.list);
            pManager.AddNumberParameter("Sample Control Temp2", "ST2", "Sample 2 temperature history 2 in °C", GH_ParamAccess.list);
            pManager.AddNumberParameter("Sample Control days2", "SD2", "Sample 2 maturity time 2 in days", GH_ParamAccess.list);

            // Strength - Maturity relationship parameters
            pManager.AddNumberParameter("Specified Temperature", "Ts", "Specified temperature as the reference in C° (Normally 20°C, US:23°C)", GH_ParamAccess.item);
            pManager.AddNumberParameter("Activation Energy", "Ea", "Activation energy of the chemical reaction (Usually around 30.000 and 50.000 Joules/mol)", GH_ParamAccess.item);

            // Insitu data
            pManager.AddNumberParameter("Insitu Temp", "IT", "Insitu temperature date in °C", GH_ParamAccess.list);
            pManager.AddNumberParameter("Insitu days", "ID", "Insitu time data in days", GH_ParamAccess.list);

            // Optional parameters
            pManager[8].Optional = true;
            pManager[9].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Maturity Index", "MI", "Calculated values of the maturity index using Arrhenius equation (te)", GH_ParamAccess.list);
            pManager.AddTextParameter("Strength-Maturity", "S-M", "Strength-Maturity relationship from log(x) regression", GH_ParamAccess.item);
            pManager.AddNumberParameter("Predicted Strength", "PS", "Predicted Strength from insitu temperature data", GH_ParamAccess.item);
        }

        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            // Variables for samples data
            List<double> sampleFc = new List<double>();
            List<double> sampleDays = new List<double>();
            List<double> sample1Temp = new List<double>();
            List<double> sample1Days = new List<double>();
            List<double> sample2Temp = new List<double>();
            List<double> sample2Days = new List<double>();

            double specifiedTemperature = 0;
            double activationEnergy = 0;

            List<double> insituTemp = new List<double>();
            List<double> insituDays = new List<double>();

            // Get sample data inputs
            if (!DA.GetDataList(0, sampleFc)) return;
            if (!DA.GetDataList(1, sampleDays)) return;
            if (!DA.GetDataList(2, sample1Temp)) return;
            if (!DA.GetDataList(3, sample1Days)) return;
            if (!DA.GetDataList(4, sample2Temp)) return;
            if (!DA.GetDataList(5, sample2Days)) return;

            // Get strength-maturity parameters
            if (!DA.GetData(6, ref specifiedTemperature)) return;
            if (!DA.GetData(7, ref activationEnergy)) return;

            // Get optional insitu data
            if (!DA.GetDataList(8, insituTemp)) insituTemp = new List<double>();
            if (!DA.GetDataList(9, insituDays)) insituDays = new List<double>();

            // Validation
            if (sampleFc.Count != sampleDays.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Samples f'c muste have the same number of items than samples days");
                return;
            }
            // Exactly five sample strengths are required, matched one-to-one with the sample days.
            if (sampleFc.Count != 5)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Samples f'c muste have five values");
                return;
            }
            // Sample 2 is averaged with sample 1 index by index, so both histories must use the
            // same number of time points.
            if (sample1Temp.Count != sample2Temp.Count || sample1Temp.Count != sample1Days.Count || sample1Temp.Count != sample2Days.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "All temperatures and time data from samples 1 and 2 must have the same number of items");
                return;
            }
            if ((insituTemp.Count != insituDays.Count))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Insitu temperatures and time data must have the same number of items");
                return;
            }
            // The equivalent age needs at least one interval, which means two readings.
            if ((insituTemp.Count > 0 && insituTemp.Count < 2))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Insitu temperatures and time data number of items must be at least 2");
                return;
            }

            // Universal gas constant in J/(mol·K).
            var Rgas = 8.314;

            // The reference temperature is converted to kelvin here. CalculateEquivalentAge
            // converts the measured temperatures itself.
            var maturity1 = CalculateEquivalentAge(sample1Temp, sample1Days, specifiedTemperature + 273.15, activationEnergy, Rgas);
            var maturity2 = CalculateEquivalentAge(sample2Temp, sample2Days, specifiedTemperature + 273.15, activationEnergy, Rgas);

            var samplesMaturityIndex = maturity1.Zip(maturity2, (x, y) => (x + y) / 2).ToList();

            // Create synchronized lists of maturity and strength values
            var synchronizedMaturity = new List<double>();

            // For each sample day, find the corresponding maturity index using nearest match
            for (int sampleIdx = 0; sampleIdx < sampleDays.Count; sampleIdx++)
            {
                double targetDay = sampleDays[sampleIdx];
                // Sample 1's time points serve as the shared time axis. Ties go to the earliest
                // index because OrderBy is stable.
                int closestMaturityIndex = sample1Days
                    .Select((value, index) => new { Value = value, Index = index })
                    .OrderBy(pair => Math.Abs(pair.Value - targetDay))
                    .First().Index;

                synchronizedMaturity.Add(samplesMaturityIndex[closestMaturityIndex]);
            }

            // Perform linear regression: y = a + b * ln(x)
            var (yIntercept, slope, r, rSquared) = PerformLinearRegression(synchronizedMaturity.Select(t => Math.Log(t)).ToList(), sampleFc);

            // Calculate insitu equivalent age
            double insituFc = double.NaN;
            if (insituTemp.Count > 0)
            {
                List<double> insituMaturity = CalculateEquivalentAge(insituTemp, insituDays, specifiedTemperature + 273.15, activationEnergy, Rgas);


                // The prediction uses the final cumulative equivalent age with the already rounded
                // intercept and slope.
                insituFc = Math.Round(yIntercept + slope * Math.Log(insituMaturity[insituMaturity.Count - 1]), 2);
            }

            // The doubles are formatted with the current culture, so the decimal separator follows
            // the user's locale.
            string strengthMaturity = "Strength-Maturity relationship:" + "\r\n"
                + "F'c = " + yIntercept + "+" + slope + "*log(M)" + "\r\n"
                + "r=" + r + "\r\n"
                + "r²=" + rSquared;

            DA.SetDataList(0, samplesMaturityIndex);
            DA.SetData(1, strengthMaturity);
            DA.SetData(2, insituFc);
        }

        /// <summary>
        /// Calculates equivalent age using the Arrhenius equation
        /// </summary>
        /// <param name="temperatures">List of temperatures in °C</param>
        /// <param name="times">List of time points</param>
        /// <param name="Ts">Specified temperature for relationship</param>
        /// <param name="Ea">Activation energy (J/mol)</param>
        /// <param name="R">Universal gas constant (J/mol·K)</param>
        /// <returns>Cumulative equivalent age at each time point</returns>
        private static List<double> CalculateEquivalentAge(List<double> temperatures, List<double> times, double Ts, double Ea, double R)
        {
            List<double> equivalentAge = new List<double>();
            double cumulativeAge = 0;
            // Starting at 1 gives one increment per interval. The 0 inserted after the loop keeps
            // the output aligned with times. For example, times [0,1,2] at exactly Ts give
            // [0,1,2].
            for (int i = 1; i < times.Count; i++)
            {
                // Calculate Ea/R
                double EaOverR = Ea / R;

                // Calculate the average temperature for the time interval
                // Assuming linear variation between measurements
                double Tav = (temperatures[i] + 273.15 + (temperatures[i - 1] + 273.15)) / 2;

                // Calculate the time increment
                double timeIncrement = times[i] - times[i - 1];

                // Calculate exp[(Ea/R)(1/(Ts+273)-1/(Tav(△t)+273))]
                double ageIncrement = Math.Exp(-EaOverR * (1 / Tav - 1 / Ts)) * timeIncrement;

                // Sum the equivalent ages
                cumulativeAge += ageIncrement;
                equivalentAge.Add(cumulativeAge);
            }

            // An empty or single-item time list returns just [0].
            equivalentAge.Insert(0, 0);

            return equivalentAge;
        }

        /// <summary>
        /// Performs linear regression using least squares method
        /// </summary>
        /// <param name="lnX">List of X values</param>
        /// <param name="y">List of Y values</param>
        /// <returns>Tuple containing (yIntercept, slope, correlation coefficient r, r²)</returns>
        private static (double yIntercept, double slope, double r, double rSquared) PerformLinearRegression(List<double> lnX, List<double> y)
        {

            double sumLnX = lnX.Sum();
            double sumY = y.Sum();
            double sumXSquare = lnX.Select(val => val * val).Sum();
            double sumXY = lnX.Zip(y, (ln, yi) => ln * yi).Sum();
            int n = lnX.Count;

            // Calculate the slope (b) using the least squares method:
            // b = (n * Σxy - Σx * Σy) / (n * Σx² - (Σx)²)
            double slope = (n * sumXY - sumLnX * sumY) / (n * sumXSquare - sumLnX * sumLnX);

            // Calculate the yIntercept (a):
            // a = (Σy - b * Σx) / n
            double yIntercept = (sumY - slope * sumLnX) / n;

            // Calculate the coefficient of determination (r²)
            // First, calculate the predicted Y values using the regression line
            double[] yPredicted = lnX.Select(ln => yIntercept + slope * ln).ToArray();

            // Calculate the mean of Y (ȳ)
            double meanY = y.Average();

            // Calculate total sum of squares (SST) = Σ(yi - ȳ)²
            double totalSumSquares = y.Select(yi => (yi - meanY) * (yi - meanY)).Sum();

            // Calculate residual sum of squares (SSE) = Σ(yi - yPred)²
            double residualSumSquares = y.Zip(yPredicted, (yi, yPred) => (yi - yPred) * (yi - yPred)).Sum();

            // Calculate r²
            double rSquared = 1 - (residualSumSquares / totalSumSquares);

            // Calculate r
            double r = Math.Sqrt(rSquared) * (slope >= 0 ? 1 : -1);

            // Rounding here feeds the rounded coefficients into both the text output and the
            // in-situ prediction.
            return (Math.Round(yIntercept, 2), Math.Round(slope, 2), Math.Round(r, 3), Math.Round(rSquared, 3));
        }


        protected override Bitmap Icon => Properties.Resources.concreteMaturity;

        public override Guid ComponentGuid => new Guid("05DB363F-79A4-4938-8754-681D68857311");
    }
}
