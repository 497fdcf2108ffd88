/*
 * Builds an empty IFC structural analysis model as a Grasshopper component and writes it to disk.
 * SolveMatchFEMInstance reads four text inputs, checks the folder and the editor string, then
 * opens an xbim store and, inside one transaction, calls InitializeProject for the project, units
 * and contexts. It then adds an IfcStructuralAnalysisModel declared under that project. After the
 * commit it sets the file header, saves the store as an IFC file and outputs an IfcSA object built
 * from the saved path and the same credentials.
 */
using Grasshopper;
using Grasshopper.Kernel;
using IfcBIMmodel;
using MatchFEM.Licensing;
using System;
using System.Collections.Generic;
using System.IO;

using Xbim.Ifc;
using Xbim.Ifc4.GeometricConstraintResource;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.RepresentationResource;
using Xbim.Ifc4.StructuralAnalysisDomain;

using Rhino.Geometry;
using Xbim.Common;
using Xbim.IO;


namespace Structure
{
    /// <summary>
    /// Grasshopper component whose only output is a handle to the saved IFC file, not the live
    /// in-memory store, which is disposed once solving ends.
    /// </summary>
    public class StructuralAnalysis : MatchFEMBaseComponent
    {

        /// <summary>
        /// Initializes a new instance of the StructuralAnalysis class
        /// </summary>
        public StructuralAnalysis()
          : base("Structural Analysis Model", "IfcSA",
              "Create an IFC Structural Analysis Model",
              "MatchFEM", "07 MatchStructure")
        {
        }
        public override void CreateAttributes()
        {
            // Swaps the default component attributes for Models.RoadComponentAttributes, which
            // controls how the component is drawn and handled on the canvas.
            m_attributes = new Models.RoadComponentAttributes(this);
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // All four inputs are single text items, and their order fixes the indexes 0 to 3 that
            // SolveMatchFEMInstance reads.
            pManager.AddTextParameter("ProjectName", "PN", "Name of the Project", GH_ParamAccess.item);
            pManager.AddTextParameter("FileName", "F", "Name of the File", GH_ParamAccess.item);
            pManager.AddTextParameter("FilePath", "P", "Path to save the IFC model", GH_ParamAccess.item);
            pManager.AddTextParameter("Editor", "E", "Editors info (name,last name,organization)", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // A generic parameter is used so an IfcSA instance can be passed downstream as it is.
            pManager.AddGenericParameter("IfcSA", "IfcSA", "Ifc Structural Analysis model", GH_ParamAccess.item);
        }

        // Standard Grasshopper instance:
        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            // Input parameters
            string projectName = null;
            string fileName = null;
            string filePath = null;
            string editorInfo = null;

            // If any input is missing, GetData returns false and the method ends without a
            // message, leaving the output empty.
            if (!DA.GetData(0, ref projectName)) return;
            if (!DA.GetData(1, ref fileName)) return;
            if (!DA.GetData(2, ref filePath)) return;
            if (!DA.GetData(3, ref editorInfo)) return;

            // Check if the specified file path exists
            if (!Directory.Exists(filePath))
            {
                // Existence is checked before any store is created, so a bad folder costs no
                // database work and nothing is written.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The specified file path does not exist.");
                return;
            }

            // Parse the editor information
            string[] editorParts = editorInfo.Split(',');
            // The editor string must split into exactly three comma-separated parts, so "a,b" or
            // "a,b,c,d" is rejected, and so is any name that itself contains a comma.
            if (editorParts.Length != 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Editor info must be in format: name,last name,organization");
                return;
            }
            // Each part is trimmed, so "given , family , org" gives "given", "family" and "org".
            string editorName = editorParts[0].Trim();
            string editorLastName = editorParts[1].Trim();
            string editorOrganization = editorParts[2].Trim();

            // These credentials go to IfcStore.Create and later to the IfcSA constructor, so the
            // saved file and the output object carry the same editor and application identity.
            var credentials = new Xbim.Ifc.XbimEditorCredentials
            {
                ApplicationDevelopersName = "Sam Example",
                ApplicationFullName = "MatchFEM",
                ApplicationIdentifier = "MatchFEM",
                ApplicationVersion = "1.0",
                EditorsGivenName = editorName,
                EditorsFamilyName = editorLastName,
                EditorsOrganisationName = editorOrganization
            };

            // Path.Combine joins the folder and the file name. The extension is then handled by
            // IfcOwnershipUtils.WithIfcExtension before the path is used for the header and
            // SaveAs.
            var fullFilePath = Path.Combine(filePath, fileName);
            fullFilePath = IfcOwnershipUtils.WithIfcExtension(fullFilePath);

            // The store is created with the Ifc4x1 schema version on an Esent database backing.
            // The using block disposes it after the file is saved and the output is set.
            using (var storeSA = IfcStore.Create(credentials, Xbim.Common.Step21.XbimSchemaVersion.Ifc4x1, Xbim.IO.XbimStoreType.EsentDatabase))
            {
                // xbim only lets entities be created inside an open transaction, so every New call
                // in this block and in InitializeProject depends on this transaction.
                using (var txn = storeSA.BeginTransaction("Creating Structural Analysis"))
                {
                    // InitializeProject must run first, because the IfcRelDeclares below needs the
                    // project it returns as its RelatingContext.
                    var projectSA = InitializeProject(storeSA, projectName);

                    IEntityCollection entityCollection = storeSA.Instances;
                    IfcStructuralAnalysisModel analysisModel = entityCollection.New<IfcStructuralAnalysisModel>();
                    // The "_SA" suffix is added to the project name, so project "Bridge" gives the
                    // model name "Bridge_SA". The same name is reused for the declaring
                    // relationship.
                    analysisModel.Name = projectName + "_SA";

                    // Shared placement of the analysis model
                    var placement = entityCollection.New<IfcAxis2Placement3D>();
                    // The shared placement is an IfcAxis2Placement3D located at the origin with no
                    // Axis or RefDirection set, placed through an IfcLocalPlacement that has no
                    // parent placement.
                    var ifcCartesianPoint = entityCollection.New<IfcCartesianPoint>();
                    ifcCartesianPoint.SetXYZ(0, 0, 0);
                    placement.Location = ifcCartesianPoint;
                    var localPlacement = entityCollection.New<IfcLocalPlacement>();
                    localPlacement.RelativePlacement = placement;
                    analysisModel.SharedPlacement = localPlacement;
                    analysisModel.PredefinedType = IfcAnalysisModelTypeEnum.LOADING_3D;

                    // IfcRelDeclares ties the analysis model to the project. Without it the model
                    // would exist in the file but would not be declared under any project.
                    entityCollection.New<IfcRelDeclares>(r =>
                    {
                        r.Name = projectName + "_SA";
                        r.RelatingContext = projectSA;
                        r.RelatedDefinitions.Add(analysisModel);
                    });

                    // This relationship has the analysis model as its group, and no objects are
                    // added to it in this method.
                    entityCollection.New<IfcRelAssignsToGroup>().RelatingGroup = analysisModel;

                    // This runs before Commit, so anything it writes to the store is committed in
                    // the same transaction.
                    IfcOwnershipUtils.ApplyMatchFemApplication(storeSA);
                    txn.Commit();
                }
                // The header is applied after the transaction is committed and before SaveAs, so
                // the written file already contains it. It receives the final path that SaveAs
                // uses.
                IfcOwnershipUtils.ApplyHeaderStructural(storeSA, fullFilePath);
                storeSA.SaveAs(fullFilePath, StorageType.Ifc);
                // The IfcSA is built from the path of the saved file, not from storeSA, which is
                // disposed when the using block ends.
                var ifcSA = new IfcSA(fullFilePath, credentials);
                DA.SetData(0, ifcSA);
            }
        }


        #region IfcStructuralAnalysisModel
        /// <summary>
        /// Creates the project with its unit assignment and representation contexts, and returns
        /// it. The caller must already hold an open transaction on the model.
        /// </summary>
        internal static IfcProject InitializeProject(IModel model, string projectName)
        {
            IEntityCollection entityCollection = model.Instances;
            var project = entityCollection.New<IfcProject>(p =>
            {
                p.Name = projectName;
            });

            // Global units
            var metre = entityCollection.New<IfcSIUnit>(u => { u.UnitType = IfcUnitEnum.LENGTHUNIT; u.Name = IfcSIUnitName.METRE; });
            var squareMetre = entityCollection.New<IfcSIUnit>(u => { u.UnitType = IfcUnitEnum.AREAUNIT; u.Name = IfcSIUnitName.SQUARE_METRE; });
            var cubicMetre = entityCollection.New<IfcSIUnit>(u => { u.UnitType = IfcUnitEnum.VOLUMEUNIT; u.Name = IfcSIUnitName.CUBIC_METRE; });
            var radian = entityCollection.New<IfcSIUnit>(u => { u.UnitType = IfcUnitEnum.PLANEANGLEUNIT; u.Name = IfcSIUnitName.RADIAN; });
            var kilogram = entityCollection.New<IfcSIUnit>(u => { u.UnitType = IfcUnitEnum.MASSUNIT; u.Prefix = IfcSIPrefix.KILO; u.Name = IfcSIUnitName.GRAM; });
            var celsius = entityCollection.New<IfcSIUnit>(u => { u.UnitType = IfcUnitEnum.THERMODYNAMICTEMPERATUREUNIT; u.Name = IfcSIUnitName.DEGREE_CELSIUS; });
            var kiloNewton = entityCollection.New<IfcSIUnit>(u => { u.UnitType = IfcUnitEnum.FORCEUNIT; u.Prefix = IfcSIPrefix.KILO; u.Name = IfcSIUnitName.NEWTON; });
            var megapascal = entityCollection.New<IfcSIUnit>(u => { u.UnitType = IfcUnitEnum.PRESSUREUNIT; u.Prefix = IfcSIPrefix.MEGA; u.Name = IfcSIUnitName.PASCAL; });

            // Unit assignment
            var unitAssignment = entityCollection.New<IfcUnitAssignment>();
            // Units are attached as a single IfcUnitAssignment set on the project, so every
            // quantity in the file is read in these units.
            unitAssignment.Units.AddRange(new IfcUnit[] {
             metre, squareMetre, cubicMetre, radian, kilogram, kiloNewton, megapascal, celsius });
            project.UnitsInContext = unitAssignment;

            // Global derived units
            unitAssignment.Units.Add(entityCollection.New<IfcDerivedUnit>(du =>
            {
                du.UnitType = IfcDerivedUnitEnum.LINEARFORCEUNIT;
                du.Elements.Add(entityCollection.New<IfcDerivedUnitElement>(e => { e.Unit = kiloNewton; e.Exponent = 1; }));
                du.Elements.Add(entityCollection.New<IfcDerivedUnitElement>(e => { e.Unit = metre; e.Exponent = -1; }));
            }));

            // Linear moment lists kN^1, m^1 and m^-1 as three separate elements, whose exponents
            // on metre sum to zero.
            unitAssignment.Units.Add(entityCollection.New<IfcDerivedUnit>(du =>
            {
                du.UnitType = IfcDerivedUnitEnum.LINEARMOMENTUNIT;
                du.Elements.Add(entityCollection.New<IfcDerivedUnitElement>(e => { e.Unit = kiloNewton; e.Exponent = 1; }));
                du.Elements.Add(entityCollection.New<IfcDerivedUnitElement>(e => { e.Unit = metre; e.Exponent = 1; }));
                du.Elements.Add(entityCollection.New<IfcDerivedUnitElement>(e => { e.Unit = metre; e.Exponent = -1; }));
            }));

            // Linear stiffness uses the same kN^1 · m^-1 elements as linear force and differs only
            // in its UnitType.
            unitAssignment.Units.Add(entityCollection.New<IfcDerivedUnit>(du =>
            {
                du.UnitType = IfcDerivedUnitEnum.LINEARSTIFFNESSUNIT;
                du.Elements.Add(entityCollection.New<IfcDerivedUnitElement>(e => { e.Unit = kiloNewton; e.Exponent = 1; }));
                du.Elements.Add(entityCollection.New<IfcDerivedUnitElement>(e => { e.Unit = metre; e.Exponent = -1; }));
            }));

            unitAssignment.Units.Add(entityCollection.New<IfcDerivedUnit>(du =>
            {
                // Rotational stiffness is kN · m / rad, so radian appears here with exponent -1.
                du.UnitType = IfcDerivedUnitEnum.ROTATIONALSTIFFNESSUNIT;
                du.Elements.Add(entityCollection.New<IfcDerivedUnitElement>(e => { e.Unit = kiloNewton; e.Exponent = 1; }));
                du.Elements.Add(entityCollection.New<IfcDerivedUnitElement>(e => { e.Unit = metre; e.Exponent = 1; }));
                du.Elements.Add(entityCollection.New<IfcDerivedUnitElement>(e => { e.Unit = radian; e.Exponent = -1; }));
            }));

            unitAssignment.Units.Add(entityCollection.New<IfcDerivedUnit>(du =>
            {
                // Planar force is kN · m^-2, that is kN/m², the unit of distributed surface loads
                // in this model.
                du.UnitType = IfcDerivedUnitEnum.PLANARFORCEUNIT;
                du.Elements.Add(entityCollection.New<IfcDerivedUnitElement>(e => { e.Unit = kiloNewton; e.Exponent = 1; }));
                du.Elements.Add(entityCollection.New<IfcDerivedUnitElement>(e => { e.Unit = metre; e.Exponent = -2; }));
            }));

            unitAssignment.Units.Add(entityCollection.New<IfcDerivedUnit>(du =>
            {
                // Mass density is kg · m^-3, built from the prefixed kilogram unit, not from GRAM
                // alone.
                du.UnitType = IfcDerivedUnitEnum.MASSDENSITYUNIT;
                du.Elements.Add(entityCollection.New<IfcDerivedUnitElement>(e => { e.Unit = kilogram; e.Exponent = 1; }));
                du.Elements.Add(entityCollection.New<IfcDerivedUnitElement>(e => { e.Unit = metre; e.Exponent = -3; }));
            }));

            unitAssignment.Units.Add(entityCollection.New<IfcDerivedUnit>(du =>
            {
                du.UnitType = IfcDerivedUnitEnum.SECTIONMODULUSUNIT;
                // Section modulus is m^3 and moment of inertia is m^4. Each has a single element.
                du.Elements.Add(entityCollection.New<IfcDerivedUnitElement>(e => { e.Unit = metre; e.Exponent = 3; }));
            }));

            unitAssignment.Units.Add(entityCollection.New<IfcDerivedUnit>(du =>
            {
                du.UnitType = IfcDerivedUnitEnum.MOMENTOFINERTIAUNIT;
                du.Elements.Add(entityCollection.New<IfcDerivedUnitElement>(e => { e.Unit = metre; e.Exponent = 4; }));
            }));

            unitAssignment.Units.Add(entityCollection.New<IfcDerivedUnit>(du =>
            {
                du.UnitType = IfcDerivedUnitEnum.THERMALEXPANSIONCOEFFICIENTUNIT;
                // The thermal expansion coefficient is per degree Celsius, with exponent -1 on the
                // Celsius unit.
                du.Elements.Add(entityCollection.New<IfcDerivedUnitElement>(e => { e.Unit = celsius; e.Exponent = -1; }));
            }));

            // Global representation contexts
            var modelContext = entityCollection.New<IfcGeometricRepresentationContext>(c =>
            {
                // The 3D "Model" context uses precision 1e-5 in project length units (metres
                // here). Its world system sits at the origin, with Z as the axis and X as the
                // reference direction.
                c.ContextType = "Model";
                c.CoordinateSpaceDimension = 3;
                c.Precision = 1e-5;
                c.WorldCoordinateSystem = entityCollection.New<IfcAxis2Placement3D>(a =>
                {
                    a.Location = entityCollection.New<IfcCartesianPoint>(p => p.SetXYZ(0, 0, 0));
                    a.Axis = entityCollection.New<IfcDirection>(p => p.SetXYZ(0, 0, 1));
                    a.RefDirection = entityCollection.New<IfcDirection>(p => p.SetXYZ(1, 0, 0));
                });
            });
            project.RepresentationContexts.Add(modelContext);

            // The "Body" subcontext is linked only through ParentContext and is not added to
            // RepresentationContexts. It is reached through the 3D model context.
            entityCollection.New<IfcGeometricRepresentationSubContext>(sc =>
            {
                sc.ContextIdentifier = "Body";
                sc.ContextType = "Model";
                sc.ParentContext = modelContext;
                sc.TargetView = IfcGeometricProjectionEnum.MODEL_VIEW;
            });

            project.RepresentationContexts.Add(entityCollection.New<IfcGeometricRepresentationContext>(c =>
            {
                // A second, 2D "Plan" context with an origin at (0, 0) and an X reference
                // direction is added beside the 3D one.
                c.ContextType = "Plan";
                c.CoordinateSpaceDimension = 2;
                c.Precision = 1e-5;
                c.WorldCoordinateSystem = entityCollection.New<IfcAxis2Placement2D>(a =>
                {
                    a.Location = entityCollection.New<IfcCartesianPoint>(p => p.SetXY(0, 0));
                    a.RefDirection = entityCollection.New<IfcDirection>(p => p.SetXY(1, 0));
                });
            }));

            return project;
        }

        #endregion
        /// <summary>
        /// The component icon comes from the project resources.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.SAmodel;

        public override Guid ComponentGuid
        {
            // Grasshopper uses this fixed GUID to recognise the component in saved definitions.
            // Changing it would stop existing files from finding this component.
            get { return new Guid("52619DFA-238B-433C-87CD-36913E5FE75E"); }
        }




    }
}
