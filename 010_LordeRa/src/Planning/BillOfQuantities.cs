/*
 * Builds a bill of quantities from an IFC model inside a Grasshopper component, writes it to a CSV
 * file and returns a text summary, the total volume and a data tree for pie charts.
 * SolveTaldeLorInstance opens the model and passes it to ExtractBoQData, which fills one BoQData
 * object. The CSV writer, the summary builders and the pie-chart list builder then only read that
 * object. Extraction must finish first, because the item list is sorted and every grouped
 * dictionary is complete only at its end.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc;
using Xbim.Ifc4x3.Kernel;
using Xbim.Ifc4x3.MaterialResource;
using Xbim.Ifc4x3.ProductExtension;
using Xbim.Ifc4x3.QuantityResource;
using Grasshopper.Kernel;
using Planning.Properties;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using TaldeLor.Licensing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static System.FormattableString;

namespace Planning
{
    /// <summary>
    /// Grasshopper component whose work runs in SolveTaldeLorInstance; the other private methods
    /// are steps that method calls in a fixed order on one BoQData.
    /// </summary>
    public class BillOfQuantities : TaldeLorBaseComponent
    {
        #region Class Definitions

        // Data structures for BoQ report generation
        private class BoQData
        {
            /// <summary>
            /// Sum of the volumes of all kept items, including items that have no spatial element,
            /// type or material, so the grouped volumes of one kind may add up to less than this.
            /// </summary>
            public double TotalVolume { get; set; }
            /// <summary>
            /// After extraction, sorted by spatial element name, then IFC class name, then element
            /// name.
            /// </summary>
            public List<BoQItem> Items { get; set; } = new List<BoQItem>();

            // Grouped volumes
            public Dictionary<string, double> VolumePerSpatialElement { get; set; } = new Dictionary<string, double>();
            /// <summary>
            /// Each volume dictionary is paired with the count dictionary of the same kind, and
            /// both always get the same keys at the same time, so readers can index the count
            /// dictionary with any key from the volume dictionary.
            /// </summary>
            public Dictionary<string, double> VolumePerIfcClass { get; set; } = new Dictionary<string, double>();
            public Dictionary<string, double> VolumePerType { get; set; } = new Dictionary<string, double>();
            public Dictionary<string, double> VolumePerMaterial { get; set; } = new Dictionary<string, double>();

            // Grouped counts
            public Dictionary<string, int> CountPerSpatialElement { get; set; } = new Dictionary<string, int>();
            /// <summary>
            /// Number of kept elements per key, e.g. three walls of 1.2, 1.0 and 0.8 m³ give
            /// IfcWall a count of 3 and a volume of 3.0.
            /// </summary>
            public Dictionary<string, int> CountPerIfcClass { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, int> CountPerType { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, int> CountPerMaterial { get; set; } = new Dictionary<string, int>();
        }

        /// <summary>
        /// One CSV row per IFC element that has a positive volume.
        /// </summary>
        private class BoQItem
        {
            public string GlobalId { get; set; }
            public string Name { get; set; }
            public string IfcClass { get; set; }
            /// <summary>
            /// PredefinedType name, the ObjectType text when that type is USERDEFINED, or null when
            /// neither applies.
            /// </summary>
            public string Type { get; set; }
            public double Volume { get; set; }
            public string SpatialElement { get; set; }
            /// <summary>
            /// Read when the item is built but not written to the CSV, the summaries or the
            /// pie-chart lists.
            /// </summary>
            public string SpatialElementId { get; set; }
            public string Material { get; set; }
        }

        #endregion

        public BillOfQuantities() : base("Bill Of Quantities", "BoQ",
      "Generate the Bill Of Quantities of an IFC model in CSV format", "TaldeLor", "04 MatchPlan") { }

        /// <summary>
        /// Input indexes 0, 1 and 2 must match the GetData calls in SolveTaldeLorInstance.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
            pManager.AddTextParameter("FilePath", "FP", "Directory path to save the Bill of Quantities CSV file", GH_ParamAccess.item);
            pManager.AddTextParameter("FileName", "FN", "Base file name for output", GH_ParamAccess.item);
            // FileName may be left unconnected, in which case the default base name set in
            // SolveTaldeLorInstance is kept.
            pManager[2].Optional = true;
        }

        /// <summary>
        /// Output indexes 0 to 3 match the SetData and SetDataTree calls at the end of
        /// SolveTaldeLorInstance.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("CSVPath", "CSV", "Path to the generated CSV file", GH_ParamAccess.item);
            pManager.AddTextParameter("Summary", "S", "Summary of the generated BoQ including element count", GH_ParamAccess.item);
            pManager.AddNumberParameter("TotalVolume", "TV", "Total volume of all IFC elements (m³)", GH_ParamAccess.item);
            // Data for Pie Chart comparison
            pManager.AddTextParameter("PieChart", "PC", "Data to generate Pie Charts for comparison", GH_ParamAccess.tree);
        }

        /// <summary>
        /// Reads the inputs, checks the folder, opens the model, extracts the data and sets all
        /// four outputs; it leaves the outputs unset when an input is missing, the folder does not
        /// exist, no element has a volume or an exception is thrown.
        /// </summary>
        protected override void SolveTaldeLorInstance(IGH_DataAccess DA)
        {
            // Input variables
            IfcBIMmodel.IfcBIM ifcBIMmodel = null;
            string FP = "";
            // Default base name, kept when the optional FileName input has no data because GetData
            // then leaves the variable unchanged.
            string FN = "BillOfQuantities";

            // Retrieve input data
            if (!DA.GetData(0, ref ifcBIMmodel)) { return; }
            // Model and folder are required; without either the component stops with no outputs.
            if (!DA.GetData(1, ref FP)) { return; }
            DA.GetData(2, ref FN);

            // Validate path
            if (!FP.EndsWith("\\"))
            {
                // Appends a backslash so a path such as C:\out becomes C:\out\; the existence
                // check below then sees the folder form.
                FP += "\\";
            }

            // Missing folders are not created, so a wrong path stops here with an error instead of
            // failing in the CSV writer.
            if (!Directory.Exists(FP))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The directory path does not exist: {FP}");
                return;
            }

            string path = ifcBIMmodel.Path;
            var credentials = ifcBIMmodel.credentials;

            try
            {
                // The store is disposed when the block ends, so every read of the model must
                // happen inside it.
                using (var model = IfcStore.Open(path, credentials))
                {
                    BoQData boqData = ExtractBoQData(model);

                    // Only elements with a positive volume become items, so an empty list means no
                    // element had a usable volume quantity.
                    if (boqData.Items.Count == 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No elements with quantities found in the IFC model");
                        return;
                    }

                    // Write to CSV
                    string csvPath = Path.Combine(FP, $"{FN}.csv");
                    GenerateCSV(boqData, csvPath);

                    // Build JSON summary
                    GenerateJSONSummary(boqData);

                    // Create text summary string
                    string textSummary = CreateTextSummary(boqData);

                    // Generate BoQ output for pie charts
                    List<List<string>> lists = GenerateBoqOutput(boqData);

                    // Convert lists to a GH tree
                    GH_Structure<GH_String> boqTree = new GH_Structure<GH_String>();
                    // Branch i holds list i, so branch 0 is spatial elements, 1 IFC classes, 2
                    // predefined types and 3 materials.
                    for (int i = 0; i < lists.Count; i++)
                    {
                        List<string> currentList = lists[i];
                        GH_Path branchPath = new GH_Path(i);

                        List<GH_String> ghStrings = new List<GH_String>();
                        foreach (string str in currentList)
                        {
                            ghStrings.Add(new GH_String(str));
                        }

                        boqTree.AppendRange(ghStrings, branchPath);
                    }

                    // Output results
                    DA.SetData(0, csvPath);
                    // The text summary uses current-culture number formatting, unlike the CSV,
                    // which uses the invariant culture.
                    DA.SetData(1, textSummary);
                    DA.SetData(2, boqData.TotalVolume);
                    DA.SetDataTree(3, boqTree);
                }
            }
            catch (Exception ex)
            {
                // Errors from opening the model, reading it or writing the CSV all end here as one
                // runtime error.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Error processing IFC file: {ex.Message}");
            }

            return;
        }

        /// <summary>
        /// Walks every IfcElement once, builds an item for each one with a positive volume and adds
        /// that item to the total and to each grouping it has a key for.
        /// </summary>
        private BoQData ExtractBoQData(IfcStore model)
        {
            var data = new BoQData();

            // Element names left null in the model are shown as Unnamed; IfcClass is the runtime
            // class name, e.g. IfcWall.
            foreach (var ifcElement in model.Instances.OfType<IfcElement>())
            {
                // Create BoQ item
                var boqItem = new BoQItem
                {
                    GlobalId = ifcElement.GlobalId,
                    Name = ifcElement.Name ?? "Unnamed",
                    IfcClass = ifcElement.GetType().Name,
                    Type = null
                };

                // Get PredefinedType
                var predefinedTypeProp = ifcElement.GetType().GetProperty("PredefinedType");
                // PredefinedType is read by reflection because only some element classes declare
                // it; classes without it keep Type null.
                if (predefinedTypeProp != null)
                {
                    var predefinedType = predefinedTypeProp.GetValue(ifcElement);
                    boqItem.Type = predefinedType?.ToString();

                    // If PredefinedType is USERDEFINED, try to get ObjectType as fallback
                    if (boqItem.Type == "USERDEFINED")
                    {
                        // A USERDEFINED element whose ObjectType is empty ends up with Type null
                        // and is left out of the type grouping.
                        boqItem.Type = ifcElement.ObjectType.HasValue ? (string)ifcElement.ObjectType.Value : null;
                    }
                }

                // Get volume
                boqItem.Volume = GetElementVolume(ifcElement);
                // Elements with no volume quantity get 0 from GetElementVolume and are skipped
                // here, so they appear in no output.
                if (boqItem.Volume <= 0) continue;

                // Only the first containment relation is used; an element in no spatial structure
                // keeps SpatialElement null and counts in the total only.
                var containment = ifcElement.ContainedInStructure.FirstOrDefault();
                if (containment != null)
                {
                    var spatialElement = containment.RelatingStructure;

                    boqItem.SpatialElement = spatialElement.Name.HasValue ? (string)spatialElement.Name.Value : null;
                    boqItem.SpatialElementId = spatialElement.GlobalId;
                }

                // A material is recorded only when the element's Material is a single IfcMaterial;
                // any other kind of material assignment leaves it null.
                var ifcMat = ifcElement.Material as IfcMaterial;
                boqItem.Material = ifcMat != null ? (string)ifcMat.Name : null;

                // From here the item counts in every output; the groupings below skip null or
                // empty keys, except the IFC class, which always has a name.
                data.Items.Add(boqItem);
                data.TotalVolume += boqItem.Volume;

                // Group by spatial element
                if (!string.IsNullOrEmpty(boqItem.SpatialElement))
                {
                    // Creating the volume and count entries together keeps both dictionaries on
                    // the same key set.
                    if (!data.VolumePerSpatialElement.ContainsKey(boqItem.SpatialElement))
                    {
                        data.VolumePerSpatialElement[boqItem.SpatialElement] = 0;
                        data.CountPerSpatialElement[boqItem.SpatialElement] = 0;
                    }
                    data.VolumePerSpatialElement[boqItem.SpatialElement] += boqItem.Volume;
                    data.CountPerSpatialElement[boqItem.SpatialElement]++;
                }

                // Group by IFC class
                if (!data.VolumePerIfcClass.ContainsKey(boqItem.IfcClass))
                {
                    // Every kept item has a class name, so the class counts always add up to
                    // Items.Count.
                    data.VolumePerIfcClass[boqItem.IfcClass] = 0;
                    data.CountPerIfcClass[boqItem.IfcClass] = 0;
                }
                data.VolumePerIfcClass[boqItem.IfcClass] += boqItem.Volume;
                data.CountPerIfcClass[boqItem.IfcClass]++;

                // Group by PredefinedType
                if (!string.IsNullOrEmpty(boqItem.Type))
                {
                    if (!data.VolumePerType.ContainsKey(boqItem.Type))
                    {
                        data.VolumePerType[boqItem.Type] = 0;
                        data.CountPerType[boqItem.Type] = 0;
                    }
                    data.VolumePerType[boqItem.Type] += boqItem.Volume;
                    data.CountPerType[boqItem.Type]++;
                }

                // Group by material
                if (!string.IsNullOrEmpty(boqItem.Material))
                {
                    if (!data.VolumePerMaterial.ContainsKey(boqItem.Material))
                    {
                        data.VolumePerMaterial[boqItem.Material] = 0;
                        data.CountPerMaterial[boqItem.Material] = 0;
                    }
                    data.VolumePerMaterial[boqItem.Material] += boqItem.Volume;
                    data.CountPerMaterial[boqItem.Material]++;
                }
            }
            // The default string comparer puts null before any text, so items without a spatial
            // element come first.
            data.Items = data.Items
            .OrderBy(i => i.SpatialElement)
            .ThenBy(i => i.IfcClass)
            .ThenBy(i => i.Name)
            .ToList();

            return data;
        }

        /// <summary>
        /// Returns the largest volume found in any quantity set of the element rather than a sum,
        /// e.g. NetVolume 2.4 and GrossVolume 2.6 give 2.6, and returns 0 when there is none.
        /// </summary>
        private double GetElementVolume(IfcElement element)
        {
            double maxVolume = 0;

            // Only property relations whose definition is an element quantity set are read; plain
            // property sets are skipped.
            foreach (var definition in element.IsDefinedBy.OfType<IfcRelDefinesByProperties>())
            {
                var quantitySet = definition.RelatingPropertyDefinition as IfcElementQuantity;
                if (quantitySet == null) continue;


                foreach (var quantity in quantitySet.Quantities)
                {
                    if (quantity is IfcQuantityVolume volumeQuantity)
                    {
                        maxVolume = Math.Max(maxVolume, volumeQuantity.VolumeValue);
                    }
                }
            }

            return maxVolume;
        }

        /// <summary>
        /// Writes the detail rows first, then the summary blocks, overwriting any file already at
        /// the path.
        /// </summary>
        private void GenerateCSV(BoQData boqData, string filePath)
        {
            using (var writer = new StreamWriter(filePath, false, Encoding.UTF8))
            {
                // Write detailed data
                writer.WriteLine("SpatialElement,GlobalID,Name,IfcClass,Type,Material,Volume_m3");
                foreach (var item in boqData.Items)
                {
                    // Text fields are wrapped in quotes and volumes use three decimals with a dot
                    // through Invariant, e.g. 1.23456 is written as 1.235.
                    writer.WriteLine(Invariant($"\"{Escape(item.SpatialElement)}\",\"{item.GlobalId}\",\"{Escape(item.Name)}\",") +
                                  Invariant($"\"{item.IfcClass}\",\"{Escape(item.Type)}\",\"{Escape(item.Material)}\",{item.Volume:F3}"));
                }
                writer.WriteLine();

                // Write summaries
                writer.WriteLine("SUMMARY");
                writer.WriteLine($"Total Elements,{boqData.Items.Count}");
                writer.WriteLine(Invariant($"Total Volume (m³),{boqData.TotalVolume:F3}"));
                writer.WriteLine();

                writer.WriteLine("VOLUME BY SPATIAL ELEMENT");
                writer.WriteLine("SpatialElement,Count,Volume_m3");
                // Groups are listed from largest to smallest volume; the count lookup relies on
                // both dictionaries sharing keys.
                foreach (var kvp in boqData.VolumePerSpatialElement.OrderByDescending(x => x.Value))
                {
                    writer.WriteLine(Invariant($"\"{Escape(kvp.Key)}\",{boqData.CountPerSpatialElement[kvp.Key]},{kvp.Value:F3}"));
                }
                writer.WriteLine();

                writer.WriteLine("VOLUME BY IFC CLASS");
                writer.WriteLine("IfcClass,Count,Volume_m3");
                foreach (var kvp in boqData.VolumePerIfcClass.OrderByDescending(x => x.Value))
                {
                    writer.WriteLine(Invariant($"\"{kvp.Key}\",{boqData.CountPerIfcClass[kvp.Key]},{kvp.Value:F3}"));
                }

                // The type and material blocks are left out entirely when no item has that key.
                if (boqData.VolumePerType.Count > 0)
                {
                    writer.WriteLine();
                    writer.WriteLine("VOLUME BY PREDEFINED TYPE");
                    writer.WriteLine("PredefinedType,Count,Volume_m3");
                    foreach (var kvp in boqData.VolumePerType.OrderByDescending(x => x.Value))
                    {
                        writer.WriteLine(Invariant($"\"{Escape(kvp.Key)}\",{boqData.CountPerType[kvp.Key]},{kvp.Value:F3}"));
                    }
                }

                if (boqData.VolumePerMaterial.Count > 0)
                {
                    writer.WriteLine();
                    writer.WriteLine("VOLUME BY MATERIAL");
                    writer.WriteLine("Material,Count,Volume_m3");
                    foreach (var kvp in boqData.VolumePerMaterial.OrderByDescending(x => x.Value))
                    {
                        writer.WriteLine(Invariant($"\"{Escape(kvp.Key)}\",{boqData.CountPerMaterial[kvp.Key]},{kvp.Value:F3}"));
                    }
                }
            }
        }

        // A CSV field in quotes writes each of its quotes twice
        private static string Escape(string value) => value?.Replace("\"", "\"\"");

        /// <summary>
        /// Builds a JSON object with totals, the four groupings as percentages of the total volume
        /// and up to 1000 element records; SolveTaldeLorInstance calls it but does not use the
        /// returned object.
        /// </summary>
        private JObject GenerateJSONSummary(BoQData boqData)
        {
            var jsonObj = new JObject();

            // Project Information
            jsonObj["projectInfo"] = new JObject
            {
                ["generatedDate"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                ["totalElements"] = boqData.Items.Count,
                ["totalVolume_m3"] = Math.Round(boqData.TotalVolume, 3)
            };

            // Volume by Spatial Element
            var spatialData = new JArray();
            // Percentages divide by TotalVolume, which is positive because the caller stops when
            // there are no items and every item has a volume above 0, e.g. 12.5 of 50 m³ gives 25.
            foreach (var kvp in boqData.VolumePerSpatialElement.OrderByDescending(x => x.Value))
            {
                spatialData.Add(new JObject
                {
                    ["name"] = kvp.Key,
                    ["elementCount"] = boqData.CountPerSpatialElement[kvp.Key],
                    ["volume_m3"] = Math.Round(kvp.Value, 3),
                    ["percentageOfTotal"] = Math.Round(kvp.Value / boqData.TotalVolume * 100, 2)
                });
            }
            jsonObj["volumePerSpatialElement"] = spatialData;

            // Volume by IFC Class
            var classData = new JArray();
            foreach (var kvp in boqData.VolumePerIfcClass.OrderByDescending(x => x.Value))
            {
                classData.Add(new JObject
                {
                    ["className"] = kvp.Key,
                    ["elementCount"] = boqData.CountPerIfcClass[kvp.Key],
                    ["volume_m3"] = Math.Round(kvp.Value, 3),
                    ["percentageOfTotal"] = Math.Round(kvp.Value / boqData.TotalVolume * 100, 2)
                });
            }
            jsonObj["volumePerIfcClass"] = classData;

            // Volume by Predefined Type
            var typeData = new JArray();
            foreach (var kvp in boqData.VolumePerType.OrderByDescending(x => x.Value))
            {
                typeData.Add(new JObject
                {
                    ["type"] = kvp.Key,
                    ["elementCount"] = boqData.CountPerType[kvp.Key],
                    ["volume_m3"] = Math.Round(kvp.Value, 3),
                    ["percentageOfTotal"] = Math.Round(kvp.Value / boqData.TotalVolume * 100, 2)
                });
            }
            jsonObj["volumePerPredefinedType"] = typeData;

            // Volume by Material
            var materialData = new JArray();
            foreach (var kvp in boqData.VolumePerMaterial.OrderByDescending(x => x.Value))
            {
                materialData.Add(new JObject
                {
                    ["material"] = kvp.Key,
                    ["elementCount"] = boqData.CountPerMaterial[kvp.Key],
                    ["volume_m3"] = Math.Round(kvp.Value, 3),
                    ["percentageOfTotal"] = Math.Round(kvp.Value / boqData.TotalVolume * 100, 2)
                });
            }
            jsonObj["volumePerMaterial"] = materialData;

            // Detailed element list (limited to prevent huge files)
            var elementsData = new JArray();
            // Items are already sorted, so the cap keeps the first 1000 in spatial, class and name
            // order.
            int maxElements = 1000;
            foreach (var item in boqData.Items.Take(maxElements))
            {
                elementsData.Add(new JObject
                {
                    ["globalId"] = item.GlobalId,
                    ["name"] = item.Name,
                    ["ifcClass"] = item.IfcClass,
                    ["type"] = item.Type,
                    ["volume_m3"] = Math.Round(item.Volume, 3),
                    ["spatialElement"] = item.SpatialElement,
                    ["material"] = item.Material
                });
            }
            jsonObj["elements"] = elementsData;

            // The note is added only when records were cut off, e.g. 1500 items give 1000 records
            // plus the note.
            if (boqData.Items.Count > maxElements)
            {
                jsonObj["note"] = $"Element list limited to first {maxElements} items. See CSV for complete list.";
            }

            return jsonObj;
        }

        /// <summary>
        /// Builds the multi-line text for the Summary output: overall counts, then up to five
        /// largest groups of each kind with count, volume and share of the total.
        /// </summary>
        private string CreateTextSummary(BoQData boqData)
        {
            var summary = new StringBuilder();

            summary.AppendLine("╔══════════════════════════════════════════╗");
            summary.AppendLine("║     BILL OF QUANTITIES SUMMARY           ║");
            summary.AppendLine("╚══════════════════════════════════════════╝");
            summary.AppendLine($"Generated: {DateTime.Now:yyyy-MM-dd HH:mm:ss}");
            summary.AppendLine();

            summary.AppendLine("OVERALL STATISTICS:");
            // N0 adds culture-specific digit grouping, e.g. 12345 may show as 12,345.
            summary.AppendLine($"  Total Elements: {boqData.Items.Count:N0}");
            summary.AppendLine($"  Total Volume: {boqData.TotalVolume:F3} m³");
            summary.AppendLine($"  Spatial Locations: {boqData.VolumePerSpatialElement.Count}");
            summary.AppendLine($"  IFC Classes: {boqData.VolumePerIfcClass.Count}");
            summary.AppendLine($"  Predefined Types: {boqData.VolumePerType.Count}");
            summary.AppendLine($"  Materials: {boqData.VolumePerMaterial.Count}");
            summary.AppendLine();

            summary.AppendLine("TOP 5 SPATIAL ELEMENTS BY VOLUME:");
            var topSpatial = boqData.VolumePerSpatialElement.OrderByDescending(x => x.Value).Take(5);
            foreach (var item in topSpatial)
            {
                // Share of the total volume; e.g. 7.5 of 30 m³ prints as 25.0%.
                var pct = (item.Value / boqData.TotalVolume) * 100;
                var count = boqData.CountPerSpatialElement[item.Key];
                summary.AppendLine($"  • {item.Key}");
                summary.AppendLine($"    Elements: {count:N0} | Volume: {item.Value:F3} m³ ({pct:F1}%)");
            }
            summary.AppendLine();

            summary.AppendLine("TOP 5 IFC CLASSES BY VOLUME:");
            var topClasses = boqData.VolumePerIfcClass.OrderByDescending(x => x.Value).Take(5);
            foreach (var item in topClasses)
            {
                var pct = (item.Value / boqData.TotalVolume) * 100;
                var count = boqData.CountPerIfcClass[item.Key];
                summary.AppendLine($"  • {item.Key}");
                summary.AppendLine($"    Elements: {count:N0} | Volume: {item.Value:F3} m³ ({pct:F1}%)");
            }
            summary.AppendLine();

            // Empty type or material groupings produce no heading at all.
            if (boqData.VolumePerType.Count > 0)
            {
                summary.AppendLine("TOP 5 PREDEFINED TYPES BY VOLUME:");
                var topTypes = boqData.VolumePerType.OrderByDescending(x => x.Value).Take(5);
                foreach (var item in topTypes)
                {
                    var pct = (item.Value / boqData.TotalVolume) * 100;
                    var count = boqData.CountPerType[item.Key];
                    summary.AppendLine($"  • {item.Key}");
                    summary.AppendLine($"    Elements: {count:N0} | Volume: {item.Value:F3} m³ ({pct:F1}%)");
                }
            }
            summary.AppendLine();

            if (boqData.VolumePerMaterial.Count > 0)
            {
                summary.AppendLine("TOP 5 MATERIALS BY VOLUME:");
                var topMaterials = boqData.VolumePerMaterial.OrderByDescending(x => x.Value).Take(5);
                foreach (var item in topMaterials)
                {
                    var pct = (item.Value / boqData.TotalVolume) * 100;
                    var count = boqData.CountPerMaterial[item.Key];
                    summary.AppendLine($"  • {item.Key}");
                    summary.AppendLine($"    Elements: {count:N0} | Volume: {item.Value:F3} m³ ({pct:F1}%)");
                }
            }

            return summary.ToString();
        }

        /// <summary>
        /// Turns each grouped volume dictionary into strings of the form value(key), e.g. 12.346 m³
        /// for Level 1 becomes 12.35(Level 1).
        /// </summary>
        private List<List<string>> GenerateBoqOutput(BoQData boqData)
        {
            var allLists = new List<List<string>>();

            // Helper function to convert dictionary to List<string>
            Func<Dictionary<string, double>, List<string>> dictToList = dict =>
                dict.Select(kvp => $"{kvp.Value:F2}({kvp.Key})").ToList();

            // Add all four lists
            allLists.Add(dictToList(boqData.VolumePerSpatialElement));
            // The order of the four lists fixes the branch numbers of the pie-chart tree, and each
            // list follows dictionary enumeration order, not volume order.
            allLists.Add(dictToList(boqData.VolumePerIfcClass));
            allLists.Add(dictToList(boqData.VolumePerType));
            allLists.Add(dictToList(boqData.VolumePerMaterial));

            return allLists;
        }

        protected override Bitmap Icon => Resources.BoQ;

        /// <summary>
        /// Grasshopper identifies this component by this GUID in saved definitions, so changing it
        /// makes existing files lose the component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("F1A8BD6F-1287-4ED8-824E-E338713FFE9B");
    }
}
