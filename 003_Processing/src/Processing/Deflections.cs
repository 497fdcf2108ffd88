/*
 * Turns displacement readings from a span load test into a deflection check. The center and
 * support series are reduced to their minimum and last values: the minima give the net span
 * deflection, compared with the model's predicted value, and the last values give the residual
 * deflection and recovery rate. The same figures, plus span, load hypothesis, date and
 * responsible, go out twice, once as a plain-text report and once as indented JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using MatchFEM.Licensing;
using System.Drawing;
using Newtonsoft.Json;

namespace Processing
{
    public class Deflections : MatchFEMBaseComponent
    {
        public Deflections()
          : base("Deflections", "Deflections",
            "Get the maximum deflection with data from LVDTs sensors",
            "MatchFEM", "06 MatchProcessing")
        { }

        /// <summary>
        /// Input indices here must match the GetData indices in SolveMatchFEMInstance; only the two
        /// support series (3 and 4) are optional.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Bridge Span", "BS", "Number of the span for the test", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Load Hypothesis", "LH", "Number of the load hypothesis of the test", GH_ParamAccess.item);

            pManager.AddNumberParameter("Center of Span Displacements", "CSD", "Displacements at center of span", GH_ParamAccess.list);
            pManager.AddNumberParameter("Support A Displacements", "SAD", "Displacements at support A", GH_ParamAccess.list);
            pManager.AddNumberParameter("Support B Displacements", "SBD", "Displacements at support B", GH_ParamAccess.list);

            pManager.AddNumberParameter("Predicted Deflection", "PD", "Predicted deflection by the structural analysis model", GH_ParamAccess.item);

            pManager.AddTextParameter("Responsible", "R", "Responsible of the task", GH_ParamAccess.item);

            pManager[3].Optional = true;
            pManager[4].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Deflection Results", "DR", "Results of the deflection for load test checking", GH_ParamAccess.item);
            pManager.AddTextParameter("JSON Deflection Results", "JDR", "Results of the deflection for load test checking as JSON format", GH_ParamAccess.item);
        }

        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            int Span = 0;
            int LoadHypothesis = 0;
            List<double> sm = new List<double>();
            List<double> sa = new List<double>();
            List<double> sb = new List<double>();
            double predictedDelta = 0;
            string responsible = null;

            if (!DA.GetData(0, ref Span)) return;
            if (!DA.GetData(1, ref LoadHypothesis)) return;


            if (!DA.GetDataList(2, sm)) return;
            // A missing support series becomes a single 0, so Min and Last below still have an
            // element and that support adds nothing to the averaged support movement.
            if (!DA.GetDataList(3, sa)) sa.Add(0);
            if (!DA.GetDataList(4, sb)) sb.Add(0);

            if (!DA.GetData(5, ref predictedDelta)) return;
            if (!DA.GetData(6, ref responsible)) return;

            // The date comes from the local clock as day-month-two-digit-year and is shared by the
            // text and JSON outputs.
            DateTime currentDate = DateTime.Now;
            string formattedDate = currentDate.ToString("dd-MM-yy");
            // The minimum of each series is taken as its extreme reading under load, while Last is
            // taken as the reading after unloading.
            double Sm = sm.Min();
            double Sa = sa.Min();
            double Sb = sb.Min();
            double lastSm = sm.Last();
            double lastSa = sa.Last();
            double lastSb = sb.Last();

            // Net deflection is the center reading minus the mean of the two supports, removing
            // support settlement; e.g. Sm = -12.4, Sa = -0.6, Sb = -1.0 gives -12.4 - (-0.8) =
            // -11.6.
            double delta = Math.Round(Sm - (Sa + Sb) / 2, 3);
            // Measured over predicted as a percentage; e.g. -11.6 against a predicted -14.5 gives
            // 80.
            double efficiency = Math.Round(delta / predictedDelta * 100, 3);

            double deltaP = Math.Round(lastSm - (lastSa + lastSb) / 2, 3);
            double residual = deltaP;
            // Share of the peak deflection recovered after unloading; e.g. delta = -11.6 and
            // residual = -0.9 give (-10.7 / -11.6) * 100 = 92.241.
            double recovery = Math.Round((delta - residual) / delta * 100, 3);

            string deflectionResults = "Deflection Results:" + "\r\n"
                + "\r\n"
                + "Task: Static Analysis - Deflections" + "\r\n"
                + "Date: " + formattedDate + "\r\n"
                + "Responsible: " + responsible + "\r\n"
                + "Span: " + Span + "\r\n"
                + "Hypotheis: " + LoadHypothesis + "\r\n"
                + "Span deflection (mm):  " + delta + "\r\n"
                + "Measured/Predicted deflection: " + efficiency + "%" + "\r\n"
                + "Residual deflection (mm): " + residual + "\r\n"
                + "Recovery rate: " + recovery + "%";

            // Property names of this anonymous object become the JSON keys, so renaming the locals
            // Span, LoadHypothesis, delta, efficiency, residual or recovery changes the output
            // keys; SpanDeflection is a one-element array.
            var jsonData = new
            {
                TaskName = "Static Analysis - Deflections",
                Date = formattedDate,
                Responsible = responsible,
                Span,
                LoadHypothesis,
                SpanDeflection = new[]
                {
                    new
                    {
                        delta,
                        efficiency,
                        residual,
                        recovery
                    }
                }
            };

            string deflectionResultsJSON = Newtonsoft.Json.JsonConvert.SerializeObject(jsonData, Newtonsoft.Json.Formatting.Indented);

            DA.SetData(0, deflectionResults);
            DA.SetData(1, deflectionResultsJSON);
        }

        protected override Bitmap Icon => Properties.Resources.deflections;


        public override Guid ComponentGuid => new Guid("D6035940-8287-4498-A8EF-713536A3F261");
    }
}
