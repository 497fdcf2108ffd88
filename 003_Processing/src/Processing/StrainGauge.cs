/*
 * Converts a series of strain-gauge voltage ratios into microstrain, one value per reading, then
 * reports maximum, minimum, range, average and the range as a percentage of the model's predicted
 * strain. Inputs are read and checked first; any absent input or failed check ends the solve
 * before outputs are set. The time list is not used in the strain formula; it only has to match
 * the readings in length and supplies the start and end times shown in the reports. Results go out
 * as separate numbers, the strain list, a text summary and indented JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Grasshopper.Kernel;
using MatchFEM.Licensing;
using Newtonsoft.Json;

namespace Processing
{
    public class StrainGauge : MatchFEMBaseComponent
    {
        public StrainGauge()
          : base("Strain Gauge", "StrainGauge",
            "Calculate strain from voltage readings using strain gauge theory µε= Quarter-Bridge-Factor⋅(mV/V)/GF⋅1000",
            "MatchFEM", "06 MatchProcessing")
        { }

        /// <summary>
        /// No input is marked optional, so every one must carry data or the solve returns early.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Time", "T", "List of time values in seconds", GH_ParamAccess.list);
            pManager.AddNumberParameter("Voltage Ratio", "VR", "List of voltage ratios from strain gauge (mV/V)", GH_ParamAccess.list);
            pManager.AddNumberParameter("Quarter-Bridge Factor", "QBF", "Quarter-bridge factor", GH_ParamAccess.item);
            pManager.AddNumberParameter("Gauge Factor", "GF", "Gauge factor of the strain gauge", GH_ParamAccess.item);
            pManager.AddNumberParameter("Predicted Strain", "PS", "Predicted strain by the structural analysis model (µε)", GH_ParamAccess.item);
            pManager.AddTextParameter("Responsible", "R", "Responsible of the task", GH_ParamAccess.item);
        }

        /// <summary>
        /// Output order matches the SetData indices 0 to 5 at the end of SolveMatchFEMInstance.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Strain Values", "SV", "List of calculated strain values µε= Quarter-Bridge-Factor⋅(mV/V)/GF⋅1000 (µε)", GH_ParamAccess.list);
            pManager.AddNumberParameter("Maximum Strain", "εmax", "Maximum strain value (µε)", GH_ParamAccess.item);
            pManager.AddNumberParameter("Minimum Strain", "εmin", "Minimum strain value (µε)", GH_ParamAccess.item);
            pManager.AddNumberParameter("Delta Strain", "Δε", "Strain range (max - min) (µε)", GH_ParamAccess.item);
            
            pManager.AddTextParameter("Strain Results", "SR", "Summary of strain analysis results", GH_ParamAccess.item);
            pManager.AddTextParameter("JSON Strain Results", "JSR", "Results as JSON format", GH_ParamAccess.item);
        }

        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            List<double> timeList = new List<double>();
            List<double> voltageRatioList = new List<double>();
            double quarterBridgeFactor = 0;
            double gaugeFactor = 0;
            double predictedStrain = 0;
            string responsible = null;

            if (!DA.GetDataList(0, timeList)) return;
            if (!DA.GetDataList(1, voltageRatioList)) return;
            if (!DA.GetData(2, ref quarterBridgeFactor)) return;
            if (!DA.GetData(3, ref gaugeFactor)) return;
            if (!DA.GetData(4, ref predictedStrain)) return;
            if (!DA.GetData(5, ref responsible)) return;

            // Times and readings are paired one to one, so the lengths must agree before the time
            // span is reported.
            if (timeList.Count != voltageRatioList.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Time and Voltage Ratio lists must have the same length");
                return;
            }

            // With equal lengths this covers both lists; an empty list would make the LINQ Max,
            // Min, Average and First calls below throw.
            if (voltageRatioList.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input lists cannot be empty");
                return;
            }

            // Predicted strain is the divisor of the measured/predicted percentage, so zero is
            // rejected here.
            if (predictedStrain == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Predicted strain cannot be zero");
                return;
            }

            // Calcular strain usando a fórmula: µε= Quarter-Bridge-Factor⋅(mV/V)/GF⋅1000

            List<double> strainValues = new List<double>();
            // Ratios arrive in mV/V (1e-3 V/V) and strain is reported in µε (1e-6), which together
            // give a factor of 1000.
            var unitFactor = 1000;

            foreach (double voltageRatio in voltageRatioList)
            {
                // e.g. a ratio of 0.5 mV/V with quarter-bridge factor 4 and gauge factor 2 gives
                // 0.5 * 4 / 2 * 1000 = 1000 µε.
                var strainWithVoltageFactor = ((voltageRatio * quarterBridgeFactor)/ gaugeFactor) * unitFactor;
                // Each value is rounded to three decimals before storing, so the maximum, minimum,
                // range and average are all computed from rounded values.
                strainValues.Add(Math.Round(strainWithVoltageFactor,3));
            }

            // Calcular estatísticas
            double maxStrain = strainValues.Max();
            // Max and min are taken over the whole series regardless of time order, so the range
            // is the overall spread of the readings.
            double minStrain = strainValues.Min();
            // The range is rounded again because subtracting two three-decimal values can leave
            // floating-point noise.
            double deltaStrain = Math.Round(maxStrain - minStrain,3);
            // Range over predicted as a percentage; e.g. a range of 850 µε against a predicted
            // 1000 µε gives 85.
            var efficiency = Math.Round(deltaStrain / predictedStrain * 100,3);

            // Informações do relatório
            DateTime currentDate = DateTime.Now;
            // The date comes from the local clock as day-month-two-digit-year and is shared by the
            // text and JSON outputs.
            string formattedDate = currentDate.ToString("dd-MM-yy");

            // Criar resultado formatado
            string strainResults = $"Strain Analysis Results:\r\n\r\n" +
                                 $"Task: Strain Gauge Analysis\r\n" +
                                 $"Date: {formattedDate}\r\n" +
                                 $"Responsible: {responsible}\r\n" +
                                 $"Number of readings: {strainValues.Count}\r\n" +
                                 $"Time span: {timeList.First():F3}s to {timeList.Last():F3}s\r\n" +
                                 $"Quarter-bridge factor: {quarterBridgeFactor}\r\n" +
                                 $"Gauge factor: {gaugeFactor}\r\n\r\n" +
                                 $"Strain Results:\r\n" +
                                 $"Maximum strain: {maxStrain:F3} µε\r\n" +
                                 $"Minimum strain: {minStrain:F3} µε\r\n" +
                                 $"Delta strain (Δε): {deltaStrain:F3} µε\r\n" +
                                 $"Predicted strain: {predictedStrain:F3} µε\r\n" +
                                 $"Measured/Predicted strain: {efficiency:F3}%\r\n" +
                                 $"Average strain: {strainValues.Average():F3} µε";

            // Criar JSON estruturado seguindo o padrão do componente Deflections
            var jsonData = new
            {
                TaskName = "Strain Gauge Analysis",
                Date = formattedDate,
                Responsible = responsible,
                AnalysisInfo = new
                {
                    NumberOfReadings = strainValues.Count,
                    TimeRange = new { StartTime = Math.Round(timeList.First(),3), EndTime = Math.Round(timeList.Last(), 3) },
                    quarterBridgeFactor,
                    gaugeFactor,
                    predictedStrain
                },
                StrainResults = new
                {
                    MaximumStrain = maxStrain,
                    MinimumStrain = minStrain,
                    DeltaStrain = deltaStrain,
                    Efficiency = efficiency,
                    AverageStrain = Math.Round(strainValues.Average(), 3),
                    Unit = "µε"
                }
            };

            // Property names of the anonymous object above become the JSON keys;
            // quarterBridgeFactor, gaugeFactor and predictedStrain take their names from the
            // locals, so renaming them changes the output.
            string strainResultsJSON = Newtonsoft.Json.JsonConvert.SerializeObject(jsonData, Newtonsoft.Json.Formatting.Indented);

            // Saídas
            DA.SetDataList(0, strainValues);              // Lista de strains calculados
            DA.SetData(1, maxStrain);                     // Strain máximo
            DA.SetData(2, minStrain);                     // Strain mínimo  
            DA.SetData(3, deltaStrain);                   // Range de strain
            DA.SetData(4, strainResults);                 // Resumo textual
            DA.SetData(5, strainResultsJSON);             // JSON estruturado
        }

        protected override Bitmap Icon => Properties.Resources.strains;

        public override Guid ComponentGuid => new Guid("A7B25E41-9F32-4A87-B6C8-E24F8D5A7C90");
    }
}
