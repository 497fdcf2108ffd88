/*
 * Grasshopper component that applies a named colour style to elements or materials in an IFC file
 * on disk. SolveMatchFEMInstance reads the model wrapper, the style name, the colour and a list of
 * identifiers, then checks the colour. It opens the file with the wrapper's path and credentials
 * and resolves each identifier to an element (by GlobalId or Name) or, failing that, to a material
 * (by Name). It calls CreateColorStyle on that list inside one transaction, saves the file over
 * itself and outputs a fresh wrapper and a report.
 */
using Grasshopper.Kernel;
using IfcBIMmodel;
using Xbim.Ifc;
using Xbim.Ifc4x3.ProductExtension;
using Xbim.Ifc4x3.Kernel;
using Xbim.Ifc4x3.RepresentationResource;
using Xbim.Ifc4x3.PresentationAppearanceResource;
using Xbim.Ifc4x3.MaterialResource;
using MatchFEM.Licensing;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;

namespace Models
{
    public partial class ColorStyle : MatchFEMBaseComponent
    {
        public ColorStyle()
          : base("ColorStyle", "ColorStyle", "Color Style for existing IfcElements or IfcMaterials by their GlobalIDs or Names", "MatchFEM", "01 MatchModels")
        {
        }


        /// <summary>
        /// SolveMatchFEMInstance reads inputs by index 0 to 3, so their order must stay fixed; only
        /// the identifier input is a list.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
            pManager.AddTextParameter("Name", "N", "Name of the color style", GH_ParamAccess.item);
            pManager.AddColourParameter("ColorStyle", "CS", "Color Style to be assigned in RGBA", GH_ParamAccess.item);
            pManager.AddTextParameter("GUIDsorNames", "GN", "Global IDs or Names of entities to assign the Color Style", GH_ParamAccess.list);
        }

        /// <summary>
        /// Output 0 carries a new wrapper over the same file path; output 1 is the text report.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
            pManager.AddTextParameter("Result", "R", "Result of the assigment of Color Style", GH_ParamAccess.item);
        }

        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            //Declare inputs
            IfcBIM MIfcBIM = null;
            string cName = null;
            List<string> entitiesNames = new List<string>();
            System.Drawing.Color cColor = Color.Empty;

            //Get data from input
            if (!DA.GetData(0, ref MIfcBIM)) return;
            if (!DA.GetData(1, ref cName)) return;
            if (!DA.GetData(2, ref cColor)) return;
            if (!DA.GetDataList(3, entitiesNames)) return;

            //Evaluation of input color
            string pattern = @"^Color \[A=\d{1,3}, R=\d{1,3}, G=\d{1,3}, B=\d{1,3}\]$";
            // Named colours print as their name, for example Color [Red], so they are rebuilt from
            // their ARGB value to print as Color [A=255, R=255, G=0, B=0]; Color.Empty prints as
            // Color [Empty] and the pattern rejects it.
            string actualValue = cColor.IsNamedColor ? Color.FromArgb(cColor.ToArgb()).ToString() : cColor.ToString();

            if (!Regex.IsMatch(actualValue, pattern))
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid color input");
                return;
            }

            //Opening IFC Model
            string IfcPath = MIfcBIM.Path;
            XbimEditorCredentials IfcCredentials = MIfcBIM.credentials;

            // Declaring variables for outputs
            List<string> EntNames = new List<string>();
            List<object> Entities = new List<object>();


            // The file stays open for editing from here through the save, and disposal closes it.
            using (var model = IfcStore.Open(IfcPath, IfcCredentials))
            {

                // Matching of GlobalIDs and Names

                List<IfcElement> ifcObjects = model.Instances.OfType<IfcElement>().ToList();
                List<IfcMaterial> ifcMaterials = model.Instances.OfType<IfcMaterial>().ToList();

                // Elements are matched first, by GlobalId or Name with case ignored, and the first
                // match in instance order wins; material names are tried only when no element
                // matches.
                foreach (string entity in entitiesNames)
                {
                    IfcElement mIfcElement = ifcObjects.FirstOrDefault(e =>
                        string.Equals(e.GlobalId, entity, StringComparison.OrdinalIgnoreCase) ||
                        string.Equals(e.Name, entity, StringComparison.OrdinalIgnoreCase)
                    );

                    if (mIfcElement == null)
                    {
                        IfcMaterial mIfcMaterial = ifcMaterials.FirstOrDefault(e =>
                            string.Equals(e.Name, entity, StringComparison.OrdinalIgnoreCase)
                    );

                        if (mIfcMaterial == null && (mIfcElement== null))
                        {
                            this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Entity " + entity + " do not exist in the IFC file, please check its GlobalIDs or Name input");
                            // An unknown identifier ends the solve before any transaction begins,
                            // so the file on disk is left unchanged.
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
                        Entities.Add(mIfcElement);
                        EntNames.Add(mIfcElement.Name);
                    }
                }

                // Checking that all entities are either IfcElement or IfcMaterial

                List<IfcElement> Objects = Entities.OfType<IfcElement>().ToList(); //Retrieve IfcElements
                List<IfcMaterial> Materials = Entities.OfType<IfcMaterial>().ToList(); // Retrieve IfcMaterials

                // A list that resolves to both kinds, for example one element GlobalId plus one
                // material name, is rejected before the model is changed.
                if (Objects.Count > 0 && Materials.Count > 0)
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Please use GlobalIDs or Names, do not mix them in the entities input");
                    return;
                }
                // Staring transaction to modify the model
                IfcOwnershipUtils.ReuseExistingOwnerHistory(model);

                // CreateColorStyle receives the resolved list in input order, and its changes
                // reach the model only when the transaction commits.
                using (var txn = model.BeginTransaction("Creating content"))
                {
                    CreateColorStyle(model, cName, cColor, Entities);

                    txn.Commit();
                }

                // The committed model overwrites the file it was read from, so the new wrapper
                // points at the updated file.
                model.SaveAs(IfcPath, Xbim.IO.StorageType.Ifc, null);
                var returnedIfcBIM = new IfcBIM(IfcPath, IfcCredentials);

                DA.SetData(0, returnedIfcBIM);

            }

            // Setting outputs

            string Result = "Color Style " + cName + " assigned to entities:\n" + string.Join("\n", EntNames);
            // The report lists the names of the matched entities, one per line, not the
            // identifiers as they were typed.
            DA.SetData(1, Result);


        }


        // Icon and Component GUID
        protected override System.Drawing.Bitmap Icon => Properties.Resources.colorStyle;

        /// <summary>
        /// Grasshopper uses this GUID to identify the component in saved definitions, so it must
        /// not change.
        /// </summary>
        public override Guid ComponentGuid => new Guid("4A921CE6-7B5A-4F16-862D-94FC3302FA60");
    }
}
