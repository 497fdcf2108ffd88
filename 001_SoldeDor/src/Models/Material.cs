/*
 * Provides a Grasshopper component that adds a material with mechanical properties to an IFC file
 * on disk. SolveMatchFEMInstance reads the incoming IfcBIM handle, a name, a description, a
 * category and two parallel lists of property names and values. It rejects bad input with error
 * messages, and ValidateMaterialPropertyCombinations then adds warnings that never stop the run.
 * Next it opens the file at the handle's path with its credentials and calls CreateMaterial inside
 * one transaction. Finally it saves over the same path and outputs a new handle to that file
 * together with the material name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Runtime.InteropServices;
using Grasshopper.Kernel;
using MatchFEM.Licensing;
using IfcBIMmodel;
using Xbim.Ifc;
using Xbim.Common;
using Xbim.IO;
using Xbim.Common.Step21;
using Xbim.Ifc4x3.MaterialResource;
using Xbim.Ifc4x3.MeasureResource;
using Xbim.Ifc4x3.Kernel;
using Xbim.Ifc4x3.PropertyResource;
using Xbim.Ifc4x3.ProductExtension;


namespace Models
{
    public class Material : MatchFEMBaseComponent
    {
        public Material() : base("Material",
                                 "IfcMaterial",
                                 "Create an IfcMaterial for an IFC model and define its properties",
                                 "MatchFEM",
                                 "01 MatchModels") { }

        /// <summary>
        /// The order of these registrations fixes the indexes 0 to 5 that SolveMatchFEMInstance
        /// reads, so adding or reordering inputs shifts every DA.GetData index.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
            pManager.AddTextParameter("Name", "N", "Name of the material", GH_ParamAccess.item);
            pManager.AddTextParameter("Description", "D", "Description of the material", GH_ParamAccess.item);
            pManager.AddTextParameter("Category", "C", "Category of the material (concrete, steel, aluminium, block, brick, stone, wood, glass, gypsum, plastic, earth, asphalt)", GH_ParamAccess.item);
            // Names and values are paired by position: the n-th value belongs to the n-th name.
            pManager.AddTextParameter("Properties Names", "PN", "Properties names of the material (CompressiveStrength, YoungModulus, MassDensity, ShearModulus, PoissonRatio, TensileStrength, ThermalExpansionCoefficient, YieldStress, UltimateStress, UltimateStrain, MaxAggregateSize)", GH_ParamAccess.list);
            // Pressure values are meant in MPa because CreateMaterial attaches the file's
            // megapascal unit to them; for example, 30 for CompressiveStrength means 30 MPa.
            pManager.AddNumberParameter("Properties Values", "PV", "Properties values using SI units (Length(m), MassDensity(kg/m3), Pressure(MPa), Temperature(C))", GH_ParamAccess.list);
        }
        /// <summary>
        /// Output 0 carries a fresh IfcBIM handle to the rewritten file and output 1 echoes the
        /// material name for downstream components.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
            pManager.AddTextParameter("Material", "M", "IfcMaterial name", GH_ParamAccess.item);
        }


        /// <summary>
        /// Runs validation first and only then opens the file, so any rejected input leaves the IFC
        /// file untouched.
        /// </summary>
        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            //Check the item inputs
            if (!GHInputUtils.CheckSingleItemInput(this, 0, "IfcBIM")) { return; }
            // Only the four single-item inputs are checked this way; the two list inputs are read
            // without this check.
            if (!GHInputUtils.CheckSingleItemInput(this, 1, "Name")) { return; }
            if (!GHInputUtils.CheckSingleItemInput(this, 2, "Description")) { return; }
            if (!GHInputUtils.CheckSingleItemInput(this, 3, "Category")) { return; }

            //Define variable to store the IfcBIM model
            IfcBIM IfcB = null;
            // These defaults are only placeholders: if a read fails the method returns, so they
            // never reach the model.
            string name = "MaterialName";
            string description = "MaterialDescription";
            string material_category = "MaterialCategory";
            List<string> Properties = new List<string>();
            List<double> PropertiesValues = new List<double>();

            if (!DA.GetData(0, ref IfcB)) { return; }
            if (!DA.GetData(1, ref name)) { return; }
            if (!DA.GetData(2, ref description)) { return; }
            if (!DA.GetData(3, ref material_category)) { return; }
            // A false result from either list read ends the run before the file is opened.
            if (!DA.GetDataList(4, Properties)) { return; }
            if (!DA.GetDataList(5, PropertiesValues)) { return; }


            //Validate category and properties names
            var validCategories = new List<string> { "concrete", "steel", "aluminium", "block", "brick", "stone", 
                                                    "wood", "glass", "gypsum", "plastic", "earth", "asphalt" };

            // The check is case-insensitive, so "Steel" passes, but CreateMaterial stores the
            // category with the casing the user typed.
            if (!validCategories.Contains(material_category.ToLower()))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, 
                    "The category of the material is not a standard type, please read input description");
                return;
            }

            var validProperties = new List<string> { 
                "CompressiveStrength", "YoungModulus", "MassDensity", "ShearModulus", "PoissonRatio",
                "TensileStrength", "ThermalExpansionCoefficient", "YieldStress", "UltimateStress",
                "UltimateStrain", "MaxAggregateSize"
            };

            // Names are matched case-sensitively, so "youngmodulus" is rejected, and the first
            // invalid name stops the run. Duplicate names are not rejected; each one becomes its
            // own property.
            for (int i = 0; i < Properties.Count; i++)
            {
                if (!validProperties.Contains(Properties[i]))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, 
                        $"Property '{Properties[i]}' is not a standard type, please read input description");
                    return;
                }
            }

            // Checking equal counts keeps PropertiesValues[i] in range inside CreateMaterial's
            // loop; for example, three names with two values stop here.
            if (Properties.Count != PropertiesValues.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, 
                    "Properties names and values must have the same number of items");
                return;
            }

            // Validate logical relationships between category and properties
            ValidateMaterialPropertyCombinations(material_category.ToLower(), Properties);


            // Warnings from the combination check do not stop the run. The path and credentials of
            // the incoming handle locate the file, which is modified in place.
            var path = IfcB.Path;
            var credentials = IfcB.credentials;
            List<string> messages_editIfc = new List<string>();

            // Open the existing IFC file
            using (var model = IfcStore.Open(path, credentials))
            {
                // Reuse existing owner history
                IfcOwnershipUtils.ReuseExistingOwnerHistory(model);

                // Every entity CreateMaterial adds is created inside this single transaction, and
                // Commit runs before SaveAs so the saved file contains them.
                using (var txn = model.BeginTransaction("Creating content"))
                {                        
                    // Create an IfcMaterial
                    var material = CreateMaterial(model, name, description, material_category, Properties, PropertiesValues);

                    txn.Commit();
                }

                // Save the changes to the existing IFC file
                model.SaveAs(path, StorageType.Ifc);

                // The new handle reuses the same path and credentials, so downstream components
                // read the file as it was just saved.
                var ifcb = new IfcBIM(path, credentials);

                DA.SetData(0, ifcb);
            }
            //Output
            DA.SetData(1, name);

        }

        /// <summary>
        /// Validates the logical combinations of material categories and properties
        /// </summary>
        private void ValidateMaterialPropertyCombinations(string category, List<string> properties)
        {
            // Only adds warnings and changes no data. Each listed property is checked on its own,
            // so a repeated name repeats its warning. The caller passes the category in lower
            // case, which lets these comparisons match the lowercase literals for any input
            // casing.
            foreach (var property in properties)
            {
                // Steel-specific validations
                if (property == "YieldStress" && category == "concrete")
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, 
                        "YieldStress is typically not used for concrete materials. Consider using CompressiveStrength instead.");
                }
                
                if (property == "CompressiveStrength" && category == "steel")
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, 
                        "For steel materials, UltimateStress is more commonly used than CompressiveStrength.");
                }

                // Concrete-specific validation
                if (property == "MaxAggregateSize" && category != "concrete")
                {
                    // This applies to any category other than concrete; for example, category
                    // "steel" yields "...not steel.".
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, 
                        $"MaxAggregateSize is only applicable to concrete materials, not {category}.");
                }
            }
        }

        #region Create the material and properties

        /// <summary>
        /// Creates an IfcMaterial instance with properties
        /// </summary>
        private static IfcMaterial CreateMaterial(IfcStore model, string name, string description, string category, List<string> Properties, List<double> PropertiesValues)
        {
            // Name, description and category are copied as given, including the user's original
            // category casing.
            var material = model.Instances.New<IfcMaterial>();
            material.Name = name;
            material.Description = description;
            material.Category = category;

            // All properties go into one IfcMaterialProperties set named Pset_MaterialMechanical,
            // which is tied to the new material through its Material attribute.
            var properties = model.Instances.New<IfcMaterialProperties>();
            properties.Name = "Pset_MaterialMechanical";
            properties.Description = "Pset_MaterialMechanical";
            properties.Material = material;

            // Units are looked up among entities already in the file and not created here. Each
            // lookup yields the first matching unit, or null when none exists, and that result is
            // assigned as Unit below.
            var instances = model.Instances;

            // Define IFC units for different property types
            IfcSIUnit pressureUnit = instances.FirstOrDefault<IfcSIUnit>(u =>
                        u.Name == IfcSIUnitName.PASCAL && u.Prefix == IfcSIPrefix.MEGA);
            
            IfcDerivedUnit densityUnit = instances.FirstOrDefault<IfcDerivedUnit>(u =>
                        u.UnitType == IfcDerivedUnitEnum.MASSDENSITYUNIT);
            
            // Only SI units named METRE whose unit type is LENGTHUNIT qualify.
            IfcSIUnit lengthUnit = instances.FirstOrDefault<IfcSIUnit>(u =>
                        u.Name == IfcSIUnitName.METRE && u.UnitType == IfcUnitEnum.LENGTHUNIT);
            
            IfcDerivedUnit CTEUnit = instances.FirstOrDefault<IfcDerivedUnit>(u =>
                        u.UnitType == IfcDerivedUnitEnum.THERMALEXPANSIONCOEFFICIENTUNIT);

            // The index i walks both lists together, which is valid because the counts were
            // checked equal earlier.
            for (int i = 0; i < Properties.Count; i++)
            {
                string propertyName = Properties[i];
                double propertyValue = PropertiesValues[i];
                // The property's Name is set in the creation initializer and holds the user's
                // property name.
                var materialProperty = instances.New<IfcPropertySingleValue>(p => p.Name = propertyName);
                
                // Set appropriate values and units based on property type
                switch (propertyName)
                {
                    // The five stress and modulus properties all become pressure measures sharing
                    // the megapascal unit.
                    case "CompressiveStrength":
                        materialProperty.NominalValue = new IfcPressureMeasure(propertyValue);
                        materialProperty.Unit = pressureUnit;
                        break;
                    
                    case "YoungModulus":
                        materialProperty.NominalValue = new IfcPressureMeasure(propertyValue);
                        materialProperty.Unit = pressureUnit;
                        break;
                    
                    // Density pairs the mass-density measure with the file's first mass-density
                    // derived unit.
                    case "MassDensity":
                        materialProperty.NominalValue = new IfcMassDensityMeasure(propertyValue);
                        materialProperty.Unit = densityUnit;
                        break;
                    
                    case "ShearModulus":
                        materialProperty.NominalValue = new IfcPressureMeasure(propertyValue);
                        materialProperty.Unit = pressureUnit;
                        break;
                    
                    // Ratio properties carry no Unit, since a ratio is dimensionless.
                    case "PoissonRatio":
                        materialProperty.NominalValue = new IfcPositiveRatioMeasure(propertyValue);
                        break;
                    
                    case "TensileStrength":
                        materialProperty.NominalValue = new IfcPressureMeasure(propertyValue);
                        materialProperty.Unit = pressureUnit;
                        break;
                                        
                    // The expansion coefficient uses the file's first
                    // thermal-expansion-coefficient derived unit.
                    case "ThermalExpansionCoefficient":
                        materialProperty.NominalValue = new IfcThermalExpansionCoefficientMeasure(propertyValue);
                        materialProperty.Unit = CTEUnit;
                        break;
                    
                    case "YieldStress":
                        materialProperty.NominalValue = new IfcPressureMeasure(propertyValue);
                        materialProperty.Unit = pressureUnit;
                        break;
                    
                    case "UltimateStress":
                        materialProperty.NominalValue = new IfcPressureMeasure(propertyValue);
                        materialProperty.Unit = pressureUnit;
                        break;
                    
                    case "UltimateStrain":
                        materialProperty.NominalValue = new IfcPositiveRatioMeasure(propertyValue);
                        break;
                    
                    // Aggregate size is a positive length in the metre unit; for example, 0.02
                    // means 20 mm.
                    case "MaxAggregateSize":
                        materialProperty.NominalValue = new IfcPositiveLengthMeasure(propertyValue);
                        materialProperty.Unit = lengthUnit;
                        break;
                    
                    // Any name not handled above is stored as a plain IfcReal with no unit.
                    default:
                        // Fallback for unknown properties
                        materialProperty.NominalValue = new IfcReal(propertyValue);
                        break;
                }

                // Each property joins the single shared Pset_MaterialMechanical set.
                properties.Properties.Add(materialProperty);
            }

            // The relationship is named after the material and has the new material as
            // RelatingMaterial.
            var relmaterial = model.Instances.New<IfcRelAssociatesMaterial>();
            relmaterial.Name = name;
            relmaterial.RelatingMaterial = material;


            return material;
        }
        #endregion

        protected override System.Drawing.Bitmap Icon
        {
            // The icon comes from the project's embedded resources.
            get { return Properties.Resources.materials; }
        }

        // Please assign a new random guid to each component you write, ideally that you don't plan on 
        // reusing in a different version (so a new component = new guid).
        public override Guid ComponentGuid
        {
            // Grasshopper identifies the component type by this GUID in saved definitions, so
            // changing it stops existing definitions from finding this component.
            get { return new Guid("17945597-11C8-4A2F-AFF8-754E3769502A"); }
        }

    }
}
