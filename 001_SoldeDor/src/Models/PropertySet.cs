/*
 * Grasshopper component that builds a property set from parallel lists of names, type markers and
 * text values and attaches it to object definitions or materials in an IFC file on disk.
 * SolveMatchFEMInstance checks that the three lists are the same length, that each marker is one
 * of ten supported value types and that each value parses as its type, all before the file is
 * opened. It then resolves each identifier, rejects a mix of objects and materials, and calls
 * CreatePropertySet inside one transaction. CreatePropertySet parses the values again, so both
 * steps must accept the same strings. The file is saved over itself, and a new wrapper and a
 * report are output.
 */
using Grasshopper.Kernel;
using IfcBIMmodel;
using MatchFEM.Licensing;
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Ifc;
using Xbim.Ifc4x3.Kernel;
using Xbim.Ifc4x3.MaterialResource;
using Xbim.Ifc4x3.MeasureResource;
using Xbim.Ifc4x3.PropertyResource;

namespace Models
{
    public class PropertySet : MatchFEMBaseComponent
    {
        public PropertySet()
          : base("PropertySet", "IfcPropertySet", "Create an IfcPropertySet or IfcMaterialPropertiesSets and assign it to existing entities", "MatchFEM", "01 MatchModels")
        {
        }


        /// <summary>
        /// Inputs are read by index 0 to 6; inputs 3 to 5 are parallel lists in which item i of
        /// each describes one property.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
            pManager.AddTextParameter("Name", "N", "Name of the property set", GH_ParamAccess.item);
            pManager.AddTextParameter("Description", "D", "Description of the property set", GH_ParamAccess.item);
            pManager.AddTextParameter("SinglePropertiesNames", "SPN", "Names of the Single Properties of the set", GH_ParamAccess.list);
            pManager.AddTextParameter("SinglePropertiesTypes", "SPT", "Types of the Single Properties of the set (IfcText, IfcReal, IfcInteger, IfcPositiveLengthMeasure, IfcPositiveRatioMeasure, IfcAreaMeasure, IfcVolumeMeasure, IfcMassMeasure, IfcPressureMeasure, IfcMomentOfInertiaMeasure)", GH_ParamAccess.list);
            pManager.AddTextParameter("SinglePropertiesValues", "SPV", "Values of the Single Properties of the set", GH_ParamAccess.list);
            pManager.AddTextParameter("GUIDsorNames", "GN", "Global IDs or Names of entities to assign the PropertySet", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
            pManager.AddTextParameter("Result", "R", "Result of the assigment of PropertySets", GH_ParamAccess.item);
        }

        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            // Declaring variables for inputs
            IfcBIM MIfcBIM = null;
            string pName = null;
            string pDescription = null;
            List<string> psNames = new List<string>();
            List<string> psTypes = new List<string>();
            List<string> psValues = new List<string>();
            List<string> entitiesNames = new List<string>();

            // Getting inputs from parameters
            if (!DA.GetData(0, ref MIfcBIM)) return;
            if (!DA.GetData(1, ref pName)) return;
            if (!DA.GetData(2, ref pDescription)) return;
            if (!DA.GetDataList(3, psNames)) return;
            if (!DA.GetDataList(4, psTypes)) return;
            if (!DA.GetDataList(5, psValues)) return;
            if (!DA.GetDataList(6, entitiesNames)) return;

            // Matching of SingleProperties inputs count
            if (psNames.Count != psTypes.Count || psNames.Count != psValues.Count)
            {
                // Later loops index all three lists with the same i, so, for example, 3 names with
                // 2 types stop the solve here.
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "All SingleProperties list inputs must have the same number of items");
                return;
            }

            // Evaluation of input type of psTypes
            List<string> MeasureMarkers = new List<string>()
                { "IfcText", "IfcReal", "IfcInteger", "IfcPositiveLengthMeasure", "IfcPositiveRatioMeasure", "IfcAreaMeasure", "IfcVolumeMeasure", "IfcMassMeasure", "IfcPressureMeasure", "IfcMomentOfInertiaMeasure"};

            // Markers are compared exactly and are case-sensitive, so 'ifcreal' or 'IfcLabel'
            // fails; every marker is checked before any value is parsed.
            for (int i = 0; i < psTypes.Count; i++)
                if(!MeasureMarkers.Contains(psTypes[i]))
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Property Type'" + psTypes[i] + "' is not a standard type, please read input description");
                    return;
                }
            
            // Parsing check for each input type (IfcText, IfcReal, IfcInteger, IfcPositiveLengthMeasure, IfcPositiveRatioMeasure, IfcAreaMeasure, IfcVolumeMeasure, IfcMassMeasure, IfcPressureMeasure, IfcMomentOfInertiaMeasure)

            for (int i = 0; i < psTypes.Count; i++)
            {
                string MType = psTypes[i];
                string MValue = psValues[i];
                bool parsedOk = false;
                string parseError = "";

                // These checks match the parse calls in CreatePropertySet, so every value that
                // passes here can be converted there.
                switch (MType)
                {
                    case "IfcText":
                        parsedOk = true;
                        break;
                    case "IfcInteger":
                        // IfcInteger uses int.TryParse with the current culture and integer style,
                        // so '12' passes and '12.0' or '1e3' fails.
                        if (int.TryParse(MValue, out int _)) parsedOk = true;

                        else parseError = "must be a valid integer";

                        break;
                    case "IfcReal":
                    case "IfcAreaMeasure":
                    case "IfcMassMeasure":
                    case "IfcVolumeMeasure":
                    case "IfcPressureMeasure":
                    case "IfcMomentOfInertiaMeasure":
                        // Numeric types parse with NumberStyles.Any under the invariant culture,
                        // which accepts '1,000' as 1000, '2.5e3' and a leading sign; negative
                        // values pass for these types.
                        if (double.TryParse(MValue, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double _)) parsedOk = true;

                        else parseError = "must be a valid numeric value";

                        break;
                    case "IfcPositiveLengthMeasure":// same logic as IfcPositiveRatioMeasure
                    case "IfcPositiveRatioMeasure":
                        // Positive measures must parse and be strictly greater than zero: '0' and
                        // '-2' get the positive-number message, and 'abc' gets the numeric one.
                        if (double.TryParse(MValue, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double dValue))
                        {
                            if (dValue > 0) parsedOk = true;
                            else parseError = "must be a positive number (greater than 0)";
                        }
                        else parseError = "must be a valid numeric value";
                        break;
                }

                // The first value that fails stops the solve with its property name, value, type
                // and reason, before the file is opened.
                if (!parsedOk)
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Property '" + psNames[i] + "' with value '" + MValue + "' cannot be parsed as type '" + MType + "': " + parseError);
                    return;
                }
            }
                

            // Opening IFC Model
            string IfcPath = MIfcBIM.Path;
            XbimEditorCredentials  IfcCredentials = MIfcBIM.credentials;

            // Declaring variables for outputs
            List<string> EntNames = new List<string>();
            List<object> Entities = new List<object>();

            // The file stays open for editing through the save, and disposal closes it.
            using (var model = IfcStore.Open(IfcPath, IfcCredentials))
            {

                // Matching of GlobalIDs and Names

                List<IfcObjectDefinition> ifcObjects = model.Instances.OfType<IfcObjectDefinition>().ToList();
                List<IfcMaterial> ifcMaterials = model.Instances.OfType<IfcMaterial>().ToList();

                // Object definitions, which include element types as well as elements, are matched
                // by GlobalId or Name with case ignored, and the first match wins; materials are
                // searched by name only when no object definition matches.
                foreach (string entity in entitiesNames)
                {
                    IfcObjectDefinition FindIfc = ifcObjects.FirstOrDefault(e =>
                        string.Equals(e.GlobalId, entity, StringComparison.OrdinalIgnoreCase) ||
                        string.Equals(e.Name, entity, StringComparison.OrdinalIgnoreCase)
                    );

                    if (FindIfc == null)
                    {
                        IfcMaterial mIfcMaterial = ifcMaterials.FirstOrDefault(e =>
                            string.Equals(e.Name, entity, StringComparison.OrdinalIgnoreCase)
                    );
                    
                        if (mIfcMaterial == null && (FindIfc == null))
                        {
                            this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Entity " + entity + " do not exist in the IFC file, please check its GlobalIDs or Name input");
                            // An unmatched identifier ends the solve before the transaction,
                            // leaving the file unchanged.
                            return;
                        }
                        else
                        {
                            Entities.Add(mIfcMaterial);
                            EntNames.Add(mIfcMaterial.Name);
                        }
                        
                    }
                    else
                    {
                        Entities.Add(FindIfc);
                        EntNames.Add(FindIfc.Name);
                    }
                }

                // Checking that all entities are either IfcObjectDefinition or IfcMaterial

                List<IfcObjectDefinition> Objects= Entities.OfType<IfcObjectDefinition>().ToList(); //Retrieve IfcObjectDefinitions
                List<IfcMaterialDefinition> Materials = Entities.OfType<IfcMaterialDefinition>().ToList(); // Retrieve IfcMaterialDefinitions

                // CreatePropertySet attaches objects and materials in different ways, so a list
                // that resolves to both, such as one GlobalId and one material name, is rejected
                // here.
                if (Objects.Count > 0 && Materials.Count >0)
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Please use GlobalIDs or Names, do not mix them in the entities input");
                    return;
                }

                // Staring transaction to modify the model
                IfcOwnershipUtils.ReuseExistingOwnerHistory(model);

                // Everything CreatePropertySet creates reaches the model only when this
                // transaction commits.
                using (var txn = model.BeginTransaction("Creating content"))
                {
                    CreatePropertySet(model, pName, pDescription, psNames, psTypes, psValues, Entities);

                    txn.Commit();
                }

                // The committed model overwrites the file it was read from, so the new wrapper
                // points at the updated file.
                model.SaveAs(IfcPath, Xbim.IO.StorageType.Ifc, null);
                var returnedIfcBIM = new IfcBIM(IfcPath, IfcCredentials);

                DA.SetData(0, returnedIfcBIM);

            }

            // Setting outputs

            string Result = "Property Set " + pName + " assigned to entities:\n" + string.Join("\n", EntNames);        
            // The report lists the names of the matched entities, one per line.
            DA.SetData(1, Result);
        }

        /// <summary>
        /// Expects parallel lists that have already been validated and an open transaction on the
        /// model. It creates one single-value property per name, then either one property set
        /// related to all object definitions through a single relationship, or one
        /// IfcMaterialProperties for each material. Every set it creates shares the same property
        /// instances.
        /// </summary>
        private static void CreatePropertySet(IfcStore model, string name, string description, List<string> singleNames, List<string> singleTypes, List<string> singleValues, List<object> Entities)
        {

            var properties = new List<IfcPropertySingleValue>();

            for (int i = 0; i < singleNames.Count; i++)
            {
                // Each property is created in the model before it is attached to any set.
                var prop = model.Instances.New<IfcPropertySingleValue>();
                prop.Name = singleNames[i];

                string type = singleTypes[i];
                string value = singleValues[i];

                // The marker selects the value type; 'IfcText' has no case of its own and falls to
                // default, which stores the raw string.
                switch (type)
                {
                    case "IfcInteger":
                        // If parsing failed here, NominalValue would stay unset; the validation in
                        // SolveMatchFEMInstance uses the same parse call, so inputs that reach
                        // this point parse.
                        if (int.TryParse(value, out int intVal)) prop.NominalValue = new IfcInteger(intVal);
                        break;

                    case "IfcReal":
                        if (double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double doubleValue)) prop.NominalValue = new IfcReal(doubleValue);
                        break;

                    case "IfcPositiveLengthMeasure":
                        // The positive measures take the parsed double as is because validation
                        // already required it to be above zero; for example, '0.5' becomes a ratio
                        // of 0.5.
                        if (double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double posLength)) prop.NominalValue = new IfcPositiveLengthMeasure(posLength);
                        break;

                    case "IfcPositiveRatioMeasure":
                        if (double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double posRatio)) prop.NominalValue = new IfcPositiveRatioMeasure(posRatio);
                        break;

                    case "IfcAreaMeasure":
                        if (double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double area)) prop.NominalValue = new IfcAreaMeasure(area);
                        break;

                    case "IfcVolumeMeasure":
                        if (double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double volume)) prop.NominalValue = new IfcVolumeMeasure(volume);
                        break;

                    case "IfcMassMeasure":
                        if (double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double mass)) prop.NominalValue = new IfcMassMeasure(mass);
                        break;

                    case "IfcPressureMeasure":
                        if (double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double pressure)) prop.NominalValue = new IfcPressureMeasure(pressure);
                        break;

                    case "IfcMomentOfInertiaMeasure":
                        if (double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double moment)) prop.NominalValue = new IfcMomentOfInertiaMeasure(moment);
                        break;

                    default:
                        prop.NominalValue = new IfcText(value);
                        break;
                }

                properties.Add(prop);
            }


            // IfcObjects -> IfcPropertySet
            List<IfcObjectDefinition> ifcObjects = Entities.OfType<IfcObjectDefinition>().ToList();
            List<IfcMaterialDefinition> ifcMaterials = Entities.OfType<IfcMaterialDefinition>().ToList();

            // All object definitions share one set: three walls and one wall type give one
            // IfcPropertySet and one relationship whose RelatedObjects holds all four.
            if(ifcObjects.Count > 0)
            {
                var pset = model.Instances.New<IfcPropertySet>();
                pset.Name = name;
                pset.Description = description;

                var rel = model.Instances.New<IfcRelDefinesByProperties>();
                rel.RelatingPropertyDefinition = pset;
                rel.RelatedObjects.AddRange(ifcObjects);
                // These are the same property instances that material properties created by this
                // method would also reference.
                pset.HasProperties.AddRange(properties);
            }


            // IfcMaterials -> IfcMaterialProperties
            if (ifcMaterials.Count > 0)
            {
                // Each material gets its own IfcMaterialProperties with the same name and
                // description, linked back through its Material attribute and listing the shared
                // properties.
                foreach (var mat in ifcMaterials)
                {
                    var matProps = model.Instances.New<IfcMaterialProperties>();
                    matProps.Name = name;
                    matProps.Description = description;
                    matProps.Properties.AddRange(properties);
                    matProps.Material = mat;
                }
            }

        }


        // Icon and Component GUID
        protected override System.Drawing.Bitmap Icon => Properties.Resources.propertySet;

        /// <summary>
        /// Grasshopper uses this GUID to identify the component in saved definitions, so it must
        /// not change.
        /// </summary>
        public override Guid ComponentGuid => new Guid("DB811D8F-089D-4350-AAF0-7E05F0F10BF6");
    }
}
