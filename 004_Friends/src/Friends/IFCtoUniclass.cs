/*
 * Opens the IFC model behind an IfcBIM input, tags selected structural elements with Uniclass
 * classification references, and writes the model back over the same file. SolveMatchFEMInstance
 * opens the store with the input's credentials and creates one IfcClassification inside a
 * transaction. It then selects pad footings, pier-cap beams, other beams, columns, walls, standard
 * slabs and base slabs in turn, splitting beams and columns by material category. Each selected
 * element is linked to a reference shared by its group through its own
 * IfcRelAssociatesClassification. After the commit, a running count and the list of references
 * used become a text report, the model is saved, and a new IfcBIM for the same path is output,
 * with the store disposed in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using Grasshopper.Kernel;
using MatchFEM.Licensing;
using IfcBIMmodel;

using Xbim.Common;
using Xbim.Ifc;
using Xbim.IO;
using Xbim.Ifc4x3.ExternalReferenceResource;
using Xbim.Ifc4x3.Kernel;
using Xbim.Ifc4x3.MaterialResource;
using Xbim.Ifc4x3.MeasureResource;
using Xbim.Ifc4x3.ProductExtension;
using Xbim.Ifc4x3.SharedBldgElements;
using Xbim.Ifc4x3.StructuralElementsDomain;

namespace Friends
{
    /// <summary>
    /// Grasshopper component whose whole job is done in SolveMatchFEMInstance, overridden from its
    /// base class; it takes one model and returns the updated model plus a report.
    /// </summary>
    public class IFCtoUniclass : MatchFEMBaseComponent
    {
        public IFCtoUniclass()
          : base("IFC to Uniclass", "IFCtoUniclass", "Maps an IFC-BIM model to the Uniclass classification system",
                "MatchFEM", "08 MatchFriends")
        {

        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Only the input's Path and credentials are used below, so the model is always
            // reloaded from disk rather than taken from the object in memory.
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Output 0 carries a new IfcBIM that points at the same path as the input, now holding
            // the classified model.
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
            // Output 1 is the plain-text report built after the transaction commits.
            pManager.AddTextParameter("Uniclass Data", "UCD", "Uniclass classification data result", GH_ParamAccess.item);
        }

        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {

            //======================================================= INPUT =============================================================

            // input data
            IfcBIMmodel.IfcBIM ifcIn = null;
            // When nothing is connected or the data cannot be read as an IfcBIM, the method
            // returns before opening any file and leaves both outputs unset.
            if (!DA.GetData(0, ref ifcIn))
            {
                return;
            }


            //======================================================= PROGRAM =============================================================

            // open an IfcStore model
            string pathIn = ifcIn.Path;
            // The same credentials are handed to the output IfcBIM so later components keep
            // editing as the same editor.
            XbimEditorCredentials editorCredentials = ifcIn.credentials;
            // Opened before the try, so the finally block below only covers failures that happen
            // after the store exists.
            IfcStore model = IfcStore.Open(pathIn, editorCredentials);

            try
            {
                // Counts association relationships, one per classified element, not distinct
                // codes; for example three pad footings and two concrete columns give 5.
                int classificationCount = 0;
                // Gets one "identification name" line per reference actually created, in the order
                // the groups are processed.
                List<string> classificationStrings = new List<string>();

                // FIX ORGANIZATION OWNERSHIP
                IfcOwnershipUtils.ReuseExistingOwnerHistory(model);

                // initiate a transaction to write properties
                using (var txn = model.BeginTransaction("Creating content"))
                {

                    // TAXONOMY CLASS

                    IfcClassification classification = model.Instances.New<IfcClassification>(c =>
                    {
                        // One classification root is created on every run, even if no element ends
                        // up classified, and every reference below points to it through
                        // ReferencedSource. Nothing looks for a root from an earlier run, so
                        // running the component again on the saved file adds a second root and a
                        // second set of references.
                        c.Name = "Uniclass";
                        c.Source = "https://uniclass.thenbs.com/";
                        c.Edition = "01 April 2024";
                        c.Description = "Uniclass is a unified classification system made up of a set of tables that can be used by different parts of the industry in various ways.";
                    });

                    // FOOTINGS

                    IEnumerable<IfcFooting> footings = model.Instances.OfType<IfcFooting>().Where(f => f.PredefinedType == IfcFootingTypeEnum.PAD_FOOTING);

                    // A reference is only created for a group with at least one element, so the
                    // report lists just the codes in use. Count() runs the filtered query once
                    // here and the foreach runs it again.
                    if (footings.Count() > 0)
                    {

                        // This one reference is shared by every pad footing, while each footing
                        // gets its own relationship object in the loop below.
                        IfcClassificationReference foundationClass = model.Instances.New<IfcClassificationReference>();
                        foundationClass.Identification = "Pr_20_85_13_32";
                        foundationClass.Name = "Concrete foundation pads";
                        foundationClass.ReferencedSource = classification;

                        // The report line is added once per reference, not once per element.
                        classificationStrings.Add(foundationClass.Identification + " " + foundationClass.Name);

                        foreach (var ft in footings)
                        {

                            // A relationship could relate several objects, but here each holds
                            // exactly one element, so the number of relationships equals
                            // classificationCount.
                            IfcRelAssociatesClassification relClass = model.Instances.New<IfcRelAssociatesClassification>();
                            relClass.RelatedObjects.Add(ft);
                            relClass.RelatingClassification = foundationClass;

                            classificationCount++;
                        }

                    }

                    // PIERS (BEAMS)

                    IEnumerable<IfcBeam> piers = model.Instances.OfType<IfcBeam>().Where(f => f.PredefinedType == IfcBeamTypeEnum.PIERCAP);

                    // Piers are beams typed PIERCAP; the later beam query uses the opposite test,
                    // so every beam, including one with no predefined type, falls into exactly one
                    // of the two queries.
                    if (piers.Count() > 0)
                    {

                        // check whether the piers are made of concrete or structural steel to divide them into separate classification groups

                        List<IfcBeam> pierCaps = new List<IfcBeam>();
                        List<IfcBeam> steelPiers = new List<IfcBeam>();

                        foreach (var pier in piers)
                        {
                            // Only the first IfcRelAssociatesMaterial whose RelatedObjects
                            // contains this pier is used, found by scanning every such relation
                            // for each pier. If none exists, or its RelatingMaterial is a layer
                            // set, profile set or anything else that is not a plain IfcMaterial,
                            // the cast yields null.
                            IfcMaterial pierMat = model.Instances.FirstOrDefault<IfcRelAssociatesMaterial>(f => f.RelatedObjects.Contains(pier))?.RelatingMaterial as IfcMaterial;

                            if (pierMat == null)
                            {
                                // Elements without a plain IfcMaterial get no classification, add
                                // nothing to the count and are not reported.
                                continue;
                            }

                            // Category must equal "concrete" or "steel" exactly; any other value,
                            // such as "timber", leaves the pier unclassified just as a missing
                            // material does.
                            if (pierMat.Category == "concrete")
                            {
                                pierCaps.Add(pier);
                            }
                            else if (pierMat.Category == "steel")
                            {
                                steelPiers.Add(pier);
                            }
                        }

                        // Concrete and steel pier caps get separate references, so a model holding
                        // both produces two report lines.
                        if (pierCaps.Count() > 0)
                        {
                            IfcClassificationReference pierCapClass = model.Instances.New<IfcClassificationReference>();
                            pierCapClass.Identification = "Pr_20_85_08_16";
                            pierCapClass.Name = "Concrete pier caps";
                            pierCapClass.ReferencedSource = classification;

                            classificationStrings.Add(pierCapClass.Identification + " " + pierCapClass.Name);

                            foreach (var ft in pierCaps)
                            {

                                IfcRelAssociatesClassification relClass = model.Instances.New<IfcRelAssociatesClassification>();
                                relClass.RelatedObjects.Add(ft);
                                relClass.RelatingClassification = pierCapClass;

                                // Incremented per element, so five concrete pier caps add 5 to the
                                // count but only one report line.
                                classificationCount++;
                            }
                        }

                        if (steelPiers.Count() > 0)
                        {
                            IfcClassificationReference steelPierClass = model.Instances.New<IfcClassificationReference>();
                            steelPierClass.Identification = "Pr_20_85_08_82";
                            steelPierClass.Name = "Steel pier caps";
                            steelPierClass.ReferencedSource = classification;

                            classificationStrings.Add(steelPierClass.Identification + " " + steelPierClass.Name);

                            foreach (var ft in steelPiers)
                            {

                                IfcRelAssociatesClassification relClass = model.Instances.New<IfcRelAssociatesClassification>();
                                relClass.RelatedObjects.Add(ft);
                                relClass.RelatingClassification = steelPierClass;

                                classificationCount++;
                            }
                        }

                    }

                    // BEAMS

                    IEnumerable<IfcBeam> beams = model.Instances.OfType<IfcBeam>().Where(f => f.PredefinedType != IfcBeamTypeEnum.PIERCAP);

                    // Non-pier beams go through the same material split as the piers, with their
                    // own codes.
                    if (beams.Count() > 0)
                    {
                        List<IfcBeam> concreteBeams = new List<IfcBeam>();
                        List<IfcBeam> steelBeams = new List<IfcBeam>();

                        foreach (var beam in beams)
                        {
                            // Same first-relation lookup as for piers, so only the first material
                            // association found for each beam counts.
                            IfcMaterial beamMat = model.Instances.FirstOrDefault<IfcRelAssociatesMaterial>(f => f.RelatedObjects.Contains(beam))?.RelatingMaterial as IfcMaterial;

                            if (beamMat == null)
                            {
                                continue;
                            }

                            if (beamMat.Category == "concrete")
                            {
                                concreteBeams.Add(beam);
                            }
                            else if (beamMat.Category == "steel")
                            {
                                steelBeams.Add(beam);
                            }
                        }

                        // A beam whose material category is neither "concrete" nor "steel" ends up
                        // in neither list and receives no reference.
                        if (concreteBeams.Count() > 0)
                        {
                            IfcClassificationReference concreteBeamClass = model.Instances.New<IfcClassificationReference>();
                            concreteBeamClass.Identification = "Pr_20_85_08_15";
                            concreteBeamClass.Name = "Concrete beams";
                            concreteBeamClass.ReferencedSource = classification;

                            classificationStrings.Add(concreteBeamClass.Identification + " " + concreteBeamClass.Name);

                            foreach (var ft in concreteBeams)
                            {

                                IfcRelAssociatesClassification relClass = model.Instances.New<IfcRelAssociatesClassification>();
                                relClass.RelatedObjects.Add(ft);
                                relClass.RelatingClassification = concreteBeamClass;

                                classificationCount++;
                            }
                        }

                        if (steelBeams.Count() > 0)
                        {
                            IfcClassificationReference steelBeamClass = model.Instances.New<IfcClassificationReference>();
                            steelBeamClass.Identification = "Pr_20_85_08_11";
                            steelBeamClass.Name = "Carbon steel beams";
                            steelBeamClass.ReferencedSource = classification;

                            classificationStrings.Add(steelBeamClass.Identification + " " + steelBeamClass.Name);

                            foreach (var ft in steelBeams)
                            {

                                IfcRelAssociatesClassification relClass = model.Instances.New<IfcRelAssociatesClassification>();
                                relClass.RelatedObjects.Add(ft);
                                relClass.RelatingClassification = steelBeamClass;

                                classificationCount++;
                            }
                        }

                    }


                    // COLUMNS

                    IEnumerable<IfcColumn> columns = model.Instances.OfType<IfcColumn>();

                    // Columns are taken whatever their PredefinedType and are split purely by
                    // material category.
                    if (columns.Count() > 0)
                    {

                        List<IfcColumn> concreteColums = new List<IfcColumn>();
                        List<IfcColumn> steelColumns = new List<IfcColumn>();

                        foreach (var column in columns)
                        {
                            // Same lookup as for beams; columns with no plain IfcMaterial are
                            // skipped.
                            IfcMaterial columnMat = model.Instances.FirstOrDefault<IfcRelAssociatesMaterial>(f => f.RelatedObjects.Contains(column))?.RelatingMaterial as IfcMaterial;

                            if (columnMat == null)
                            {
                                continue;
                            }

                            if (columnMat.Category == "concrete")
                            {
                                concreteColums.Add(column);
                            }
                            else if (columnMat.Category == "steel")
                            {
                                steelColumns.Add(column);
                            }
                        }

                        // Concrete and steel columns get separate references, each created only
                        // when its list is non-empty.
                        if (concreteColums.Count() > 0)
                        {
                            IfcClassificationReference concreteColumnClass = model.Instances.New<IfcClassificationReference>();
                            concreteColumnClass.Identification = "Pr_20_85_16_15";
                            concreteColumnClass.Name = "Concrete columns";
                            concreteColumnClass.ReferencedSource = classification;

                            classificationStrings.Add(concreteColumnClass.Identification + " " + concreteColumnClass.Name);

                            foreach (var ft in concreteColums)
                            {

                                IfcRelAssociatesClassification relClass = model.Instances.New<IfcRelAssociatesClassification>();
                                relClass.RelatedObjects.Add(ft);
                                relClass.RelatingClassification = concreteColumnClass;

                                classificationCount++;
                            }
                        }

                        if (steelColumns.Count() > 0)
                        {
                            IfcClassificationReference steelColumnClass = model.Instances.New<IfcClassificationReference>();
                            steelColumnClass.Identification = "Pr_20_85_16_11";
                            steelColumnClass.Name = "Carbon steel columns";
                            steelColumnClass.ReferencedSource = classification;

                            classificationStrings.Add(steelColumnClass.Identification + " " + steelColumnClass.Name);

                            foreach (var ft in steelColumns)
                            {

                                IfcRelAssociatesClassification relClass = model.Instances.New<IfcRelAssociatesClassification>();
                                relClass.RelatedObjects.Add(ft);
                                relClass.RelatingClassification = steelColumnClass;

                                classificationCount++;
                            }
                        }

                    }


                    // WALLS

                    IEnumerable<IfcWall> walls = model.Instances.OfType<IfcWall>().Where(f => f.PredefinedType == IfcWallTypeEnum.SHEAR || f.PredefinedType == IfcWallTypeEnum.STANDARD || 
                    f.PredefinedType == IfcWallTypeEnum.RETAININGWALL || f.PredefinedType == null || f.PredefinedType == IfcWallTypeEnum.NOTDEFINED || f.PredefinedType == IfcWallTypeEnum.USERDEFINED);

                    // Walls are chosen by predefined type alone, including walls with no type, and
                    // all get the concrete wall reference without any material lookup. Types
                    // outside the listed set, such as PARTITIONING, are left unclassified.
                    if (walls.Count() > 0)
                    {

                        IfcClassificationReference concreteWallClass = model.Instances.New<IfcClassificationReference>();
                        concreteWallClass.Identification = "Pr_20_93_85_14";
                        concreteWallClass.Name = "Concrete solid wall and composite wall units";
                        concreteWallClass.ReferencedSource = classification;

                        classificationStrings.Add(concreteWallClass.Identification + " " + concreteWallClass.Name);

                        foreach (var ft in walls)
                        {

                            IfcRelAssociatesClassification relClass = model.Instances.New<IfcRelAssociatesClassification>();
                            relClass.RelatedObjects.Add(ft);
                            relClass.RelatingClassification = concreteWallClass;

                            classificationCount++;
                        }

                    }


                    // SLABS

                    IEnumerable<IfcSlab> slabs = model.Instances.OfType<IfcSlab>().Where(f => f.PredefinedType == IfcSlabTypeEnum.FLOOR || f.PredefinedType == IfcSlabTypeEnum.ROOF || f.PredefinedType == IfcSlabTypeEnum.APPROACH_SLAB || f.PredefinedType == null || f.PredefinedType == IfcSlabTypeEnum.NOTDEFINED || f.PredefinedType == IfcSlabTypeEnum.USERDEFINED || f.PredefinedType == IfcSlabTypeEnum.LANDING);

                    // The standard slab filter leaves out BASESLAB, which the next query handles,
                    // so no slab receives both slab references. Types not listed, such as WEARING
                    // or TRACKSLAB, get neither.
                    if (slabs.Count() > 0)
                    {

                        IfcClassificationReference concreteSlabClass = model.Instances.New<IfcClassificationReference>();
                        concreteSlabClass.Identification = "Pr_20_85_14_16";
                        concreteSlabClass.Name = "Concrete solid slabs";
                        concreteSlabClass.ReferencedSource = classification;

                        classificationStrings.Add(concreteSlabClass.Identification + " " + concreteSlabClass.Name);

                        foreach (var ft in slabs)
                        {

                            IfcRelAssociatesClassification relClass = model.Instances.New<IfcRelAssociatesClassification>();
                            relClass.RelatedObjects.Add(ft);
                            relClass.RelatingClassification = concreteSlabClass;

                            classificationCount++;
                        }

                    }


                    // Base slabs are the only slabs sent to the floating slab foundation
                    // reference.
                    IEnumerable<IfcSlab> floatingSlabs = model.Instances.OfType<IfcSlab>().Where(f => f.PredefinedType == IfcSlabTypeEnum.BASESLAB);

                    // Like the other groups, this reference exists only when at least one base
                    // slab is found.
                    if (floatingSlabs.Count() > 0)
                    {

                        IfcClassificationReference concreteFloatingSlabClass = model.Instances.New<IfcClassificationReference>();
                        concreteFloatingSlabClass.Identification = "Pr_20_85_13_30";
                        concreteFloatingSlabClass.Name = "Concrete floating slab foundations";
                        concreteFloatingSlabClass.ReferencedSource = classification;

                        classificationStrings.Add(concreteFloatingSlabClass.Identification + " " + concreteFloatingSlabClass.Name);

                        foreach (var ft in floatingSlabs)
                        {

                            IfcRelAssociatesClassification relClass = model.Instances.New<IfcRelAssociatesClassification>();
                            relClass.RelatedObjects.Add(ft);
                            relClass.RelatingClassification = concreteFloatingSlabClass;

                            classificationCount++;
                        }

                    }



                    //================ SAVE ATTRIBUTE CHANGES ================
                    txn.Commit();
                }

                // Collects the report lines collected during the transaction, each ending with a
                // line break.
                StringBuilder sb = new StringBuilder();

                foreach (string s in classificationStrings)
                {
                    sb.AppendLine(s);
                }

                // With pad footings and concrete beams only, the text gives the element total
                // after "Number of classifications: " followed by the two "code name" lines for
                // those references.
                string statusMessage = "Uniclass classification data reults:\r\n\r\nNumber of classifications: " + classificationCount + "\r\nName of classifications: \r\n" + sb.ToString();

                // save the file under the input path
                model.SaveAs(pathIn, StorageType.Ifc, null);


                // The save above runs after the commit and overwrites the input file in place;
                // this IfcBIM refers to that same path, so downstream components read the
                // classified model.
                IfcBIM ifcOut = new IfcBIM(pathIn, editorCredentials);

                //======================================= OUTPUT ==========================================


                DA.SetData(0, ifcOut);
                // Outputs are set only when every step above completes; an exception earlier skips
                // the save and leaves both outputs unset.
                DA.SetData(1, statusMessage);
            }
            finally
            {
                // Releases the store and its hold on the file, including when an exception escapes
                // the try block.
                if (model != null) model.Dispose();
            }
        }

        /// <summary>
        /// Toolbar icon loaded from the project's embedded resources.
        /// </summary>
        protected override Bitmap Icon => Friends.Properties.Resources.ifc2uni;

        public override Guid ComponentGuid
        {
          // Grasshopper identifies the component by this GUID when loading saved definitions, so
          // it must stay constant.
          get { return new Guid("0AD099F8-B085-451F-9B46-27B2EB9DBAC7"); }
        }
    }
}
