/*
 * Adds one structural material to an IFC analysis model from Grasshopper. It reads a model handle,
 * a name, a description, a category and parallel lists of property names and values, then checks
 * them in a fixed order: the item checks, the data fetches, the category, the property names and
 * the list counts. Any failure posts a warning and stops the solve. Combination checks only add
 * remarks. The file at the handle's path is opened, the material and its property set are written
 * in one transaction, and the file is saved back to the same path, so downstream components
 * receive a new handle to the updated file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using IfcBIMmodel;
using Xbim.Ifc;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MaterialResource;
using Xbim.Ifc4.PresentationAppearanceResource;
using MatchFEM.Licensing;
using Xbim.Ifc4.PropertyResource;

namespace Structure
{
    /// <summary>
    /// Material component for creating structural materials
    /// </summary>
    public class Material : MatchFEMBaseComponent
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public Material() : base("Material", "IfcMaterial",
            "Create materials for an IFC structural model and define its properties",
            "MatchFEM", "07 MatchStructure")
        {
        }

        /// <summary>
        /// Registers input parameters.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // SolveMatchFEMInstance reads inputs by position 0 to 5, so the registration order
            // here must stay in step with those indices.
            pManager.AddGenericParameter("IfcSA", "IfcSA", "Ifc Structural Analysis model", GH_ParamAccess.item);
            pManager.AddTextParameter("Name", "N", "Name of the material", GH_ParamAccess.item);
            pManager.AddTextParameter("Description", "D", "Description of the material", GH_ParamAccess.item);
            pManager.AddTextParameter("Category", "C", 
                "Category of the material (concrete, steel, aluminium, block, brick, stone, wood, glass, gypsum, plastic, earth, asphalt)", 
                GH_ParamAccess.item);
            // Names pair with the values input by list index, so item i of each list describes the
            // same property.
            pManager.AddTextParameter("Properties Names", "PN", 
                "Properties names of the material (CompressiveStrength, YoungModulus, MassDensity, ShearModulus, PoissonRatio, TensileStrength, " +
                "ThermalExpansionCoefficient, YieldStress, UltimateStress, UltimateStrain, MaxAggregateSize)", 
                GH_ParamAccess.list);
            // Values are stored exactly as entered, with no conversion, so pressures must already
            // be in MPa to match the MPa unit attached in CreateMaterial.
            pManager.AddNumberParameter("Properties Values", "PV", 
                "Properties values using SI units (Length(m), MassDensity(kg/m3), Pressure(MPa), Temperature(C))", 
                GH_ParamAccess.list);
        }

        /// <summary>
        /// Registers output parameters.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Output 0 is set only after the model has been saved successfully.
            pManager.AddGenericParameter("IfcSA", "IfcSA", "Ifc Structural Analysis model", GH_ParamAccess.item);
            pManager.AddTextParameter("Material", "M", "IfcMaterial name", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            // Inputs 0 to 3 must each pass this check before anything is read, and a failure ends
            // the solve with no outputs set.
            if (!GHInputUtils.CheckSingleItemInput(this, 0, "IfcSA")) return;
            if (!GHInputUtils.CheckSingleItemInput(this, 1, "Name")) return;
            if (!GHInputUtils.CheckSingleItemInput(this, 2, "Description")) return;
            if (!GHInputUtils.CheckSingleItemInput(this, 3, "Category")) return;

            IfcSA ifcsa = null;
            // These defaults are replaced on a successful GetData, and a failed GetData returns at
            // once, so they never reach the model or the outputs.
            string Materialname = "MaterialName";
            string MaterialDescription = "MaterialDescription";
            string MaterialCategory = "MaterialCategory";
            List<string> Properties = new List<string>();
            List<double> PropertiesValues = new List<double>();

            if (!DA.GetData(0, ref ifcsa)) return;
            if (!DA.GetData(1, ref Materialname)) return;
            if (!DA.GetData(2, ref MaterialDescription)) return;
            if (!DA.GetData(3, ref MaterialCategory)) return;
            if (!DA.GetDataList(4, Properties)) return;
            if (!DA.GetDataList(5, PropertiesValues)) return;

            // Validate material category
            List<string> standardCategories = new List<string> { 
                "concrete", "steel", "aluminium", "block", "brick", "stone", 
                "wood", "glass", "gypsum", "plastic", "earth", "asphalt" 
            };
            
            // The match ignores case, so "Steel" passes, but the stored category keeps the
            // caller's casing because CreateMaterial receives the unlowered string.
            if (!standardCategories.Contains(MaterialCategory.ToLower()))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                    $"The category of the material is not a standard type, please read input description");
                return;
            }

            // Validate material properties
            List<string> standardProperties = new List<string>
            {
                "CompressiveStrength", "YoungModulus", "MassDensity", "ShearModulus", "PoissonRatio",
                "TensileStrength", "ThermalExpansionCoefficient", "YieldStress", "UltimateStress", 
                "UltimateStrain", "MaxAggregateSize"
            };

            // Names must match exactly, including case, so "youngmodulus" is rejected. The first
            // unknown name stops the solve, and duplicate names are allowed, each becoming its own
            // property.
            for (int i = 0; i < Properties.Count; i++)
            {
                if (!standardProperties.Contains(Properties[i]))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                        $"Property '{Properties[i]}' is not a standard type, please read input description");
                    return;
                }
            }

            // Check if properties and values have the same count
            if (Properties.Count != PropertiesValues.Count)
            {
                // This runs after the name check, so an unknown name is reported even when the two
                // list lengths also differ.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, 
                    "Properties names and values must have the same number of items");
                return;
            }

            // Validate property combinations with category
            ValidateMaterialPropertyCombinations(MaterialCategory.ToLower(), Properties);

            // The same path and credentials are used to open the file, to save it and to build the
            // output handle.
            var path = ifcsa.Path;
            var creds = ifcsa.Credentials;
            using (IfcStore model = IfcStore.Open(path, creds))
            {
                // This runs on the freshly opened model before the transaction begins.
                IfcOwnershipUtils.ReuseExistingOwnerHistoryStructural(model);

                using (var txn = model.BeginTransaction("Creating content"))
                {
                    // Create the material
                    CreateMaterial(model, Materialname, MaterialDescription, MaterialCategory, Properties, PropertiesValues);

                    // The commit comes before SaveAs so that the new entities are part of the
                    // saved file.
                    txn.Commit();
                }
                // The source file is overwritten in IFC format at its original path.
                model.SaveAs(path, Xbim.IO.StorageType.Ifc);

                // A new handle is built after saving, so downstream components read the updated
                // file rather than the stale input object.
                var SA = new IfcSA(path, creds);
                DA.SetData(0, SA);
            }

            // This is reached only when opening, writing and saving all succeed, because every
            // earlier failure returns first.
            DA.SetData(1, Materialname);
        }

        /// <summary>
        /// Validates material property combinations with category to provide appropriate remarks
        /// </summary>
        private void ValidateMaterialPropertyCombinations(string category, List<string> properties)
        {
            // Category-specific property validation
            foreach (string property in properties)
            {
                // These checks only add remarks and never stop the solve. They run once per listed
                // property, so a duplicated name repeats its remark.
                if (property == "YieldStress" && category == "concrete")
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, 
                        "YieldStress is typically not used for concrete materials. Consider using CompressiveStrength instead.");
                }
                
                if (property == "CompressiveStrength" && category == "steel")
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, 
                        "For steel materials, UltimateStress is more commonly used than CompressiveStrength.");
                }

                // For example, the category "steel" together with MaxAggregateSize gives the
                // remark "…not steel."
                if (property == "MaxAggregateSize" && category != "concrete")
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, 
                        $"MaxAggregateSize is only applicable to concrete materials, not {category}.");
                }
            }
        }

        /// <summary>
        /// Builds the material and a Pset_MaterialMechanical property set inside the caller's open
        /// transaction. The returned material is not used by SolveMatchFEMInstance.
        /// </summary>
        private static IfcMaterial CreateMaterial(IfcStore model, string name, string description, string category, List<string> Properties, List<double> PropertiesValues)
        {
            // Create the IfcMaterial
            IfcMaterial material = model.Instances.New<IfcMaterial>();
            // The name, description and category are copied unchanged from the inputs.
            material.Name = new IfcLabel(name);
            material.Description = new IfcText(description);
            material.Category = new IfcLabel(category);

            // Add material properties using Pset_MaterialMechanical
            var materialProperties = model.Instances.New<IfcMaterialProperties>();
            materialProperties.Name = new IfcIdentifier("Pset_MaterialMechanical");
            materialProperties.Description = new IfcText("Pset_MaterialMechanical");
            // Setting Material is what links this property set to the new material, since no other
            // relationship object is created.
            materialProperties.Material = material; // Link the properties to this material

            var instances = model.Instances;
            // Each unit is the first matching instance already in the model. If none exists, the
            // lookup gives null and properties of that kind carry no unit.
            var pressureUnit = instances.FirstOrDefault<IfcSIUnit>(u =>
                u.Name == IfcSIUnitName.PASCAL && u.Prefix == IfcSIPrefix.MEGA);
            var densityUnit = instances.FirstOrDefault<IfcDerivedUnit>(u =>
                u.UnitType == IfcDerivedUnitEnum.MASSDENSITYUNIT);
            var lengthUnit = instances.FirstOrDefault<IfcSIUnit>(u =>
                u.Name == IfcSIUnitName.METRE && u.UnitType == IfcUnitEnum.LENGTHUNIT);
            var thermalExpansionUnit = instances.FirstOrDefault<IfcDerivedUnit>(u =>
                u.UnitType == IfcDerivedUnitEnum.THERMALEXPANSIONCOEFFICIENTUNIT);

            // Index i reads both lists, which relies on the count check in SolveMatchFEMInstance
            // having passed.
            for (int i = 0; i < Properties.Count; i++)
            {
                string propertyName = Properties[i];
                double propertyValue = PropertiesValues[i];

                // Each property starts with only its name, and its value and unit are set by the
                // switch below.
                var propertySingleValue = instances.New<IfcPropertySingleValue>(p =>
                {
                    p.Name = propertyName;
                });                

                switch (propertyName)
                {
                    // The six stress and modulus names all share the pressure measure and the MPa
                    // unit.
                    case "CompressiveStrength":
                    case "YoungModulus":
                    case "ShearModulus":
                    case "TensileStrength":
                    case "YieldStress":
                    case "UltimateStress":
                        propertySingleValue.NominalValue = new IfcPressureMeasure(propertyValue);
                        propertySingleValue.Unit = pressureUnit;
                        break;
                    // Mass density takes the first derived mass-density unit in the model,
                    // whatever its base units are.
                    case "MassDensity":
                        propertySingleValue.NominalValue = new IfcMassDensityMeasure(propertyValue);
                        propertySingleValue.Unit = densityUnit;
                        break;
                    // Poisson's ratio is dimensionless, so no unit is attached.
                    case "PoissonRatio":
                        propertySingleValue.NominalValue = new IfcRatioMeasure(propertyValue);
                        break;
                    // Ultimate strain uses a positive ratio measure and also carries no unit.
                    case "UltimateStrain":
                        propertySingleValue.NominalValue = new IfcPositiveRatioMeasure(propertyValue);
                        break;
                    case "ThermalExpansionCoefficient":
                        propertySingleValue.NominalValue = new IfcThermalExpansionCoefficientMeasure(propertyValue);
                        propertySingleValue.Unit = thermalExpansionUnit;
                        break;
                    // The aggregate size is a positive length in metres, which matches the
                    // Length(m) note on the values input.
                    case "MaxAggregateSize":
                        propertySingleValue.NominalValue = new IfcPositiveLengthMeasure(propertyValue);
                        propertySingleValue.Unit = lengthUnit;
                        break;
                    default:
                        propertySingleValue.NominalValue = new IfcReal(propertyValue);
                        break;
                }
                // Each property is added to the set's Properties collection in input order.
                materialProperties.Properties.Add(propertySingleValue); // Add the property to the material properties
            }
           

            // The material is returned to the caller after every listed property has been added to
            // the set.
            return material;
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.material;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("B9B7428D-0219-4A42-B661-7719BEF13564");
    }
}
