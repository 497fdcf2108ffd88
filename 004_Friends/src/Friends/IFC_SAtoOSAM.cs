/*
 * Converts an IFC structural analysis model, opened from the path held by the IfcSA input, into an
 * O-SAM JSON file written to the chosen folder, and reports the file path and a count summary. One
 * long solve method reads the IFC store in a fixed order: materials, profiles as sections, point
 * connections as nodes, curve and surface members as beam and shell elements, node boundary
 * conditions, load cases, then point, curve and planar actions. Later stages depend on earlier
 * lists: frame loads look up elements and nodes by id, element section names are swapped for
 * section ids, and loads take their case name from pairs gathered in the load-case pass. Integer
 * ids come from parsing entity Name strings, so those names must hold integers.
 */
using Friends.Properties;
using Xbim.Common;
using Xbim.Ifc;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.ExternalReferenceResource;
using Xbim.Ifc4.GeometricModelResource;
using Grasshopper.Kernel;
using IfcBIMmodel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.StructuralLoadResource;
using Xbim.Ifc4.MaterialResource;
using Xbim.IO;
using Xbim.Ifc4.StructuralAnalysisDomain;
using Xbim.Ifc4.TopologyResource;
using IfcBIMmodel.o_sam;
using Xbim.Ifc4.ProfileResource;
using Xbim.Ifc4.ProductExtension;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.UtilityResource;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.PropertyResource;
using System.Security.Cryptography;
using MatchFEM.Licensing;

namespace Friends
{
    /// <summary>
    /// Grasshopper component that does the conversion inside SolveMatchFEMInstance; it keeps no
    /// fields, so each solve starts from fresh lists and reopens the IFC file.
    /// </summary>
    public class IFC_SAtoOSAM : MatchFEMBaseComponent
    {
        /// <summary>
        /// The name, nickname, description and two grouping strings go to the base constructor; the
        /// conversion itself does not read them.
        /// </summary>
        public IFC_SAtoOSAM() : base("IFC-SA to O-SAM", "IFC-SA to O-SAM", "Convert an IFC Structural Analysis model to an O-SAM simulation", "MatchFEM", "08 MatchFriends") {}

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Item 0 is taken as an IfcSA object; only its Path and Credentials are used, and the
            // IFC file is reopened from that path on each solve.
            pManager.AddGenericParameter("IfcSA", "IfcSA", "Ifc Structural Analysis Model", GH_ParamAccess.item);
            // Item 1 is a folder, not a file name: the solve requires the directory to exist and
            // builds the file name from the analysis model's name.
            pManager.AddTextParameter("FilePath", "Fp", "File Path to save the O-SAM model", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Output 0 receives the full path of the written .osam file.
            pManager.AddTextParameter("O-SAMFilePath", "OFP", "O-SAM File Path", GH_ParamAccess.item);
            // Output 1 receives a multi-line text with counts of what was exported.
            pManager.AddTextParameter("Conversion Results", "CR", "Conversion results from IFC-SA to O-SAM", GH_ParamAccess.item);
        }

        /// <summary>
        /// Any early return leaves both outputs unset. Exceptions from parsing names or casting
        /// entities are not caught in this method, so malformed input ends the solve with that
        /// exception.
        /// </summary>
        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            // Both checks run before any data is read; a failing check ends the solve.
            if (!GHInputUtils.CheckSingleItemInput(this, 0, "IfcSA")) { return; }
            if (!GHInputUtils.CheckSingleItemInput(this, 1, "FilePath")) { return; }

            IfcSA model = null;
            // The initial text is only a placeholder; GetData overwrites it or the method returns.
            string filePath = "FilePath";
            if (!DA.GetData(0, ref model)) { return; }
            if (!DA.GetData(1, ref filePath)) { return; }
            // A trailing backslash makes Path.GetDirectoryName, used when the output file name is
            // built, return this folder itself: C:\out becomes C:\out\ and GetDirectoryName then
            // yields C:\out instead of C:\.
            if (!filePath.EndsWith("\\"))
            {
                filePath += "\\";
            }
            // Checked after the backslash is appended; the file is later written into this folder,
            // which is never created here.
            if(!Directory.Exists(filePath))
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The path does not exist"); return;
            }
            // The IfcSA object only supplies the path and credentials; all entities are read from
            // the IfcStore opened below.
            string path = model.Path;
            Xbim.Ifc.XbimEditorCredentials credentials = model.Credentials;

            // read file

            using (IfcStore ifcModel = IfcStore.Open(path, credentials))
            {

                //IDENTIFY THE MODEL

                IfcStructuralAnalysisModel ifcAnalysisModel = ifcModel.Instances.FirstOrDefault<IfcStructuralAnalysisModel>();
                // Only the first IfcStructuralAnalysisModel is used, for the model name and the
                // output id; all other entities are read from the whole store, whichever analysis
                // model they belong to.
                if (ifcAnalysisModel == null)
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "There is not an IfcStructuralAnalysisModel entity, please check your file");
                    return;
                }

                //MATERIALS

                var materials = ifcModel.Instances.OfType<IfcMaterial>();

                // One Material is produced per IfcMaterial in the store, in store order, whether
                // or not any member uses it.
                var material_data = new List<Material>(); //creates new list to store the material of the project

                foreach (IfcMaterial material in materials)


                {
                    string materialType = null;

                    // Category sets the material type label: five listed categories map to
                    // ISOTROPIC, five others to ANISOTROPIC, wood to ORTHOTROPIC, and any other
                    // category or none leaves materialType null. The comparisons are exact and
                    // case-sensitive, so Steel does not match steel.
                    if (material.Category == "concrete" || material.Category == "steel" || material.Category == "aluminium" || material.Category == "glass" || material.Category == "plastic")
                    {
                        materialType = "ISOTROPIC";
                    }

                    else if (material.Category == "block" || material.Category == "brick" || material.Category == "stone" || material.Category == "gypsum" || material.Category == "earth")
                    {
                        materialType = "ANISOTROPIC";
                    }

                    else if (material.Category == "wood")
                    {
                        materialType = "ORTHOTROPIC";
                    }

                    // create a list to save the properties of each material

                    var mProperties = new List<Tuple<string, double>>();

                    // Takes the first property set whose Material is this material; further
                    // property sets for the same material are not read.
                    var materialProperties = ifcModel.Instances.FirstOrDefault<IfcMaterialProperties>(d => d.Material == material);

                    // The explicit cast keeps null as null, which the loop below turns into an
                    // empty sequence; a non-null property set of another kind would make the cast
                    // throw.
                    IfcExtendedProperties eProperty = (IfcExtendedProperties)materialProperties;

                    // Typing the loop variable as IfcPropertySingleValue casts every property, so
                    // each must be a single value whose nominal value prints as text that
                    // double.Parse accepts.
                    foreach (IfcPropertySingleValue property in eProperty?.Properties ?? Enumerable.Empty<IfcProperty>())
                    {

                        // Each property becomes a (name, number) pair, for example a YoungModulus
                        // property holding 210000 gives the pair (YoungModulus, 210000).
                        mProperties.Add(new Tuple<string, double>((string)property.Name, double.Parse((property.NominalValue.Value).ToString())));

                    }

                    //iterate the material properties to set the materials values

                    double densMaterial = 0.0;
                    double youngModulus = 0.0;
                    double poisonRatio = 0.0;

                    foreach (var property in mProperties)
                    {
                        // Properties not found keep 0.0; if a name occurs twice, the later pair
                        // wins because every pair is checked in list order.
                        if (property.Item1 == "MassDensity") densMaterial = property.Item2;
                        if (property.Item1 == "YoungModulus") youngModulus = property.Item2;
                        if (property.Item1 == "PoissonRatio") poisonRatio = property.Item2;
                    }

                    //create a new elastic class

                    var propertieselastic = new Elastic(
                        "ISOTROPIC",
                        new ElasticParam(youngModulus, poisonRatio)

                    );

                    //create new material class

                    string category = material.Category.HasValue ? (string)material.Category.Value : null;

                    // The elastic block built above always carries the ISOTROPIC label with only
                    // Young's modulus and Poisson's ratio, independent of the materialType chosen
                    // from the category.
                    Material matData = new Material((string)material.Name, category, materialType, densMaterial, propertieselastic, null);

                    // Materials are added whether or not their values were found, so a material
                    // with no properties is exported with zero density and stiffness.
                    material_data.Add(matData);
                }

                //SECTIONS

                var sections_data = new List<Section>();

                // Maps a profile name to the axis of the first curve member found using it; filled
                // during the element pass and applied to the beam sections after it, so sections
                // get their orientation only once all frames are read.
                Dictionary<string, List<double>> allSectionOrientations =
                    new Dictionary<string, List<double>>();


                // Every IfcProfileDef in the store becomes one beam section, including profiles no
                // member references.
                foreach (var profile in ifcModel.Instances.OfType<IfcProfileDef>())
                {

                    // Every profile, whatever its shape, gets this profile type; shell sections
                    // are added later with their own type.
                    string profileType = "BEAM SECTION";

                    string sectionType;
                    string name;
                    CrossSection sectionBeam;

                    // IfcRectangleHollowProfileDef derives from IfcRectangleProfileDef, so it is
                    // excluded here to let the BOX branch below handle it; without the exclusion
                    // hollow rectangles would become solid RECT sections.
                    if (profile is IfcRectangleProfileDef rectProfile && !(profile is IfcRectangleHollowProfileDef))
                    {

                        // Access properties specific to IfcRectangleProfileDef

                        sectionType = "RECT";
                        name = rectProfile.ProfileName.HasValue ? (string)rectProfile.ProfileName.Value : null;

                        // XDim and YDim are passed in that order, so a 0.3 by 0.5 profile gives
                        // RectSection(0.3, 0.5).
                        sectionBeam = new RectSection((double)rectProfile.XDim, (double)rectProfile.YDim);

                    }

                    else if (profile is IfcIShapeProfileDef iShapeProfile)
                    {
                        sectionType = "I";
                        name = iShapeProfile.ProfileName.HasValue ? (string)iShapeProfile.ProfileName.Value : null;


                        sectionBeam = new ISection((double)iShapeProfile.OverallDepth, (double)iShapeProfile.OverallWidth, (double)iShapeProfile.OverallWidth, (double)iShapeProfile.FlangeThickness, (double)iShapeProfile.FlangeThickness, (double)iShapeProfile.WebThickness);


                    }

                    else if (profile is IfcAsymmetricIShapeProfileDef asIShapeProfile)
                    {
                        sectionType = "I";
                        name = asIShapeProfile.ProfileName.HasValue ? (string)asIShapeProfile.ProfileName.Value : null;


                        // Widths go bottom then top, thicknesses bottom then top; a missing top
                        // flange thickness falls back to the bottom one.
                        sectionBeam = new ISection(
                                                                    (double)asIShapeProfile.OverallDepth,
                                                                    (double)asIShapeProfile.BottomFlangeWidth,
                                                                    (double)asIShapeProfile.TopFlangeWidth,
                                                                    (double)asIShapeProfile.BottomFlangeThickness,
                                                                    (double)(asIShapeProfile.TopFlangeThickness ?? asIShapeProfile.BottomFlangeThickness),
                                                                    (double)asIShapeProfile.WebThickness);

                    }

                    else if (profile is IfcCircleProfileDef circleProfile && !(profile is IfcCircleHollowProfileDef))
                    {
                        // IfcCircleHollowProfileDef derives from IfcCircleProfileDef and is
                        // excluded in the test above, so only solid circles reach here; the
                        // radius, not the diameter, is passed.
                        sectionType = "CIRC";
                        name = circleProfile.ProfileName.HasValue ? (string)circleProfile.ProfileName.Value : null;

                        sectionBeam = new CircSection((double)circleProfile.Radius);

                    }

                    else if (profile is IfcLShapeProfileDef lProfile)
                    {
                        sectionType = "L";
                        name = lProfile.ProfileName.HasValue ? (string)lProfile.ProfileName.Value : null;

                        // When Width is absent the second leg is taken as equal to Depth, giving
                        // an equal-leg angle; the single Thickness fills both thickness slots.
                        sectionBeam = new LSection((double)(lProfile.Width ?? lProfile.Depth), (double)lProfile.Depth, (double)lProfile.Thickness, (double)lProfile.Thickness);


                    }

                    else if (profile is IfcRectangleHollowProfileDef rhProfile)
                    {
                        sectionType = "BOX";
                        name = rhProfile.ProfileName.HasValue ? (string)rhProfile.ProfileName.Value : null;

                        // The one WallThickness value fills all four wall slots.
                        sectionBeam = new BoxSection((double)rhProfile.XDim, (double)rhProfile.YDim, (double)rhProfile.WallThickness, (double)rhProfile.WallThickness, (double)rhProfile.WallThickness, (double)rhProfile.WallThickness);


                    }

                    else if (profile is IfcCircleHollowProfileDef hProfile)
                    {
                        sectionType = "PIPE";
                        name = hProfile.ProfileName.HasValue ? (string)hProfile.ProfileName.Value : null;

                        // Radius and wall thickness are passed as stored in the IFC profile.
                        sectionBeam = new PipeSection((double)hProfile.Radius, (double)hProfile.WallThickness);


                    }

                    //profile beam
                    else if (profile.GetType() == typeof(IfcArbitraryClosedProfileDef))

                    {
                        // The exact type test, instead of is, keeps
                        // IfcArbitraryProfileDefWithVoids, a subtype of
                        // IfcArbitraryClosedProfileDef, out of this branch so that its voids are
                        // read by the next one.
                        IfcArbitraryClosedProfileDef arbProfile = (IfcArbitraryClosedProfileDef)profile;
                        sectionType = "ARBITRARY";
                        name = arbProfile.ProfileName.HasValue ? (string)arbProfile.ProfileName.Value : null;

                        var points_outerCurve = new List<List<double>>();

                        // Only an IfcIndexedPolyCurve outline is read, and only its coordinate
                        // list; its segment list is not interpreted, and any other curve type
                        // leaves the outline empty.
                        if (arbProfile.OuterCurve is IfcIndexedPolyCurve polyCurve)
                        {
                            // Each 2D point becomes a two-number list [x, y].
                            foreach (var point in (polyCurve.Points as IfcCartesianPointList2D).CoordList)
                            {
                                points_outerCurve.Add(new List<double>
                                            {
                                                (double)point[0],
                                                (double)point[1]
                                            });
                            }
                        }

                        // A plain closed profile has no voids, so the inner list stays empty.
                        var points_innerCurve = new List<List<List<double>>>();



                        sectionBeam = new ArbitrarySection(points_outerCurve, points_innerCurve);

                    }

                    else if (profile.GetType() == typeof(IfcArbitraryProfileDefWithVoids))
                    {
                        IfcArbitraryProfileDefWithVoids arbProfileVoid = (IfcArbitraryProfileDefWithVoids)profile;

                        sectionType = "ARBITRARY";
                        name = arbProfileVoid.ProfileName.HasValue ? (string)arbProfileVoid.ProfileName.Value : null;

                        var points_outerCurve = new List<List<double>>();

                        var points_innerCurve = new List<List<List<double>>>();

                        if (arbProfileVoid.OuterCurve is IfcIndexedPolyCurve polyCurveOuter)
                        {
                            foreach (var point in (polyCurveOuter.Points as IfcCartesianPointList2D).CoordList)
                            {
                                points_outerCurve.Add(new List<double>
                                            {
                                                (double)point[0],
                                                (double)point[1]
                                            });
                            }
                        }

                        // Each inner curve adds one point list, in the order of InnerCurves; a
                        // curve that is not an indexed poly curve still adds an empty list, so the
                        // count of inner lists equals the count of voids.
                        foreach (var curve in arbProfileVoid.InnerCurves)
                        {

                            var points_innerCur = new List<List<double>>();

                            if (curve is IfcIndexedPolyCurve polyCurveInner)
                            {
                                foreach (var point in (polyCurveInner.Points as IfcCartesianPointList2D).CoordList)
                                {
                                    points_innerCur.Add(new List<double>
                                            {
                                                (double)point[0],
                                                (double)point[1]
                                            });
                                }
                            }

                            points_innerCurve.Add(points_innerCur);

                        }
                        sectionBeam = new ArbitrarySection(points_outerCurve, points_innerCurve);

                    }

                    else
                    {
                        // Other profile kinds are still exported, as GENERAL sections named
                        // UNDEFINED with no shape body.
                        sectionType = "GENERAL";
                        name = "UNDEFINED";
                        sectionBeam = null;
                    }


                    //create definition
                    var orientationSectionBeam = new List<double>
                    {
                        0.0, // X
                        0.0, // Y
                        -1.0  // Z
                    };

                    // Every beam section starts with the default orientation (0, 0, -1); it is
                    // replaced after the element pass when a frame using a profile of the same
                    // name has an Axis.
                    var sectionBeamClass = new BeamSectionBody(sectionType, orientationSectionBeam, sectionBeam);


                    //create o-sam section class

                    // Generate the GUID
                    Guid sectionID = Guid.NewGuid();

                    // Section ids come from Guid.NewGuid, so they differ on every export; elements
                    // refer to sections by name until the name-to-id swap that follows the
                    // creation of shell sections.
                    Section sectionClass = new Section(sectionID.ToString(), name, profileType, null, sectionBeamClass);

                    sections_data.Add(sectionClass);
                }


                //NODES

                var nodes = new List<Node>();

                // Every point connection becomes a node; its coordinate comes from the first item
                // of the first representation, which must be an IfcVertexPoint on an
                // IfcCartesianPoint or the casts throw.
                foreach (var structural_node in ifcModel.Instances.OfType<IfcStructuralPointConnection>())
                {
                    var point = (IfcCartesianPoint)((IfcVertexPoint)structural_node.Representation.Representations[0].Items[0]).VertexGeometry;
                    var nodeid_str = (string)structural_node.Name;
                    // The node id is the Name parsed as an integer, so a name such as 12 is
                    // required; the same parsing is repeated wherever members, conditions and
                    // loads refer to nodes, which keeps those ids consistent.
                    int nodeid = int.Parse(nodeid_str);

                    var nodeClass = new Node(point.X, point.Y, point.Z, nodeid);

                    nodes.Add(nodeClass);
                }

                //ELEMENTS

                var elements_data = new List<Element>();

                // Every curve member becomes a BEAM element whose id is its Name parsed as an
                // integer.
                foreach (var frame in ifcModel.Instances.OfType<IfcStructuralCurveMember>())
                {
                    var elementID_str = (string)frame.Name;
                    int elementID = int.Parse(elementID_str);


                    // First throws if the member has no material association; the association must
                    // be an IfcMaterialProfileSetUsage, and only its first material profile
                    // supplies the section name and material name.
                    var materialAss = ifcModel.Instances.Where<IfcRelAssociatesMaterial>(r => r.RelatedObjects.Contains(frame)).First().RelatingMaterial;

                    var materialAssProfileSet = (IfcMaterialProfileSetUsage)materialAss;

                    var priProfileRef = materialAssProfileSet.ForProfileSet.MaterialProfiles.FirstOrDefault();

                    // The section reference is the profile name, matched later against section
                    // names; an unnamed profile leaves it null.
                    var profileName = priProfileRef.Profile?.ProfileName;
                    string sectionRef = profileName.HasValue ? (string)profileName.Value : null;
                    var materialRef = (string)priProfileRef.Material.Name;

                    // Only the first member found for a profile name sets its orientation: two
                    // frames with profile P1 and axes (0,1,0) then (1,0,0) give section P1 the
                    // orientation (0,1,0).
                    if (frame.Axis != null && sectionRef != null)
                    {
                        if (!allSectionOrientations.ContainsKey(sectionRef))
                        {
                            allSectionOrientations[sectionRef] = new List<double>
                            { frame.Axis.X, frame.Axis.Y, frame.Axis.Z };
                        }
                    }


                    //nodes of members
                    var structuralNodes_rel =
                        from r in ifcModel.Instances.OfType<IfcRelConnectsStructuralMember>()
                        where r.RelatingStructuralMember == frame
                        select r;

                    // Node ids are collected in the order the connection relations are enumerated;
                    // the frame load pass takes the first as start node and the second as end
                    // node, so this order sets the member direction used for load positions.
                    var nodeids = new List<int>();

                    foreach (IfcRelConnectsStructuralMember rel in structuralNodes_rel)
                    {
                        IfcStructuralPointConnection point = (IfcStructuralPointConnection)rel.RelatedStructuralConnection;
                        nodeids.Add(int.Parse((string)point.Name));
                    }

                    const string type = "BEAM";

                    // All six degrees of freedom, numbered 1 to 6, are listed for beams and shells
                    // alike.
                    var dofs = new List<int> { 1, 2, 3, 4, 5, 6 };

                    // The node count is fixed at 2, independent of how many connections were found
                    // above.
                    const int nnodes = 2;


                    // Beams pass 0 and no nested node list, while shells pass 1 and one. The
                    // section field holds a profile name at this point and is rewritten to a
                    // section id below.
                    var ext = new Element(elementID, type, dofs, nnodes, 0, "REDUCED", nodeids, null, sectionRef, materialRef);

                    elements_data.Add(ext);
                }

                // Runs after all frames are read so that allSectionOrientations is complete; the
                // type test skips any section body that is not a beam body, and sections without a
                // name or without a matching frame keep the default orientation.
                foreach (var section in sections_data)
                {
                    if (!(section.section is BeamSectionBody bodySection)) continue;

                    if (section.name != null && allSectionOrientations.TryGetValue(section.name, out var orientation))
                    {
                        bodySection.orientation = orientation;
                    }
                }

                //SHELLS

                int maxElementId = elements_data.Count > 0 ? elements_data.Max(e => e.id) : 0;

                // Shell element ids are offset by the highest beam id, or 0 when there are no
                // beams: beams 1 to 12 and a surface named 3 give shell element 15. The shell load
                // pass adds the same offset to find the element.
                var allShellsThikness = new List<double>(); //export thickness for save section

                // Each surface member adds its thickness rounded to 3 decimals, so 0.2004 becomes
                // 0.2; Thickness must be set or reading Value throws.
                foreach (var shell in ifcModel.Instances.OfType<IfcStructuralSurfaceMember>())
                {

                    //select the thikness of the shell
                    allShellsThikness.Add(Math.Round((double)shell.Thickness.Value, 3));

                    // Name must parse as an integer; adding maxElementId keeps shell ids apart
                    // from beam ids when both are numbered from 1.
                    var elementID = maxElementId + int.Parse((string)shell.Name);

                    const string type = "SHELL";

                    var dofs = new List<int> { 1, 2, 3, 4, 5, 6 };

                    // The first material association of the surface must point directly at an
                    // IfcMaterial, unlike beams which go through a profile set usage.
                    var materialAsgnd = (IfcMaterial)ifcModel.Instances.Where<IfcRelAssociatesMaterial>(r => r.RelatedObjects.Contains(shell)).First().RelatingMaterial;
                    // The section is referenced by a name such as Shell_0.2, built with the same
                    // rounding and formatting as the shell section names below so the later name
                    // match pairs them.
                    var sectionRef = "Shell_" + Math.Round((double)shell.Thickness.Value, 3).ToString();
                    var materialRef = (string)materialAsgnd.Name;

                    var structuralNodes_rel =
                        from r in ifcModel.Instances.OfType<IfcRelConnectsStructuralMember>()
                        where r.RelatingStructuralMember == shell
                        select r;

                    var nodeids = new List<int>();
                    var nodidList = new List<List<int>>();

                    // All connected point connections become the element's nodes, in relation
                    // order; their count sets nnodes, so surfaces with three, four or more nodes
                    // all pass through.
                    foreach (IfcRelConnectsStructuralMember rel in structuralNodes_rel)
                    {
                        IfcStructuralPointConnection point = (IfcStructuralPointConnection)rel.RelatedStructuralConnection;
                        nodeids.Add(int.Parse((string)point.Name));
                    }

                    // nodidList wraps the same node list as its single inner list.
                    nodidList.Add(nodeids);

                    var nnodes = nodeids.Count;

                    // The 1 and nodidList mark this as a shell, as opposed to the 0 and null
                    // passed for beams.
                    var ext = new Element(elementID, type, dofs, nnodes, 1, "REDUCED", nodeids, nodidList, sectionRef, materialRef);

                    elements_data.Add(ext);
                }

                //get the unique thikness 

                var uniqueThikness = allShellsThikness.Distinct().ToList();


                //Generate new shell section smd assign it to the elements
                var shellSections = new List<ShellSectionBody>();

                // One shell section is created per distinct rounded thickness, so several surfaces
                // of equal thickness share one section.
                foreach (var uniqThik in uniqueThikness)
                {
                    ShellSectionBody sectionShellClass = new ShellSectionBody(uniqThik);
                    shellSections.Add(sectionShellClass);
                }

                //create the shell sections for o_sam
                foreach (var shellSection in shellSections)
                {
                    // Shell section ids are random like beam section ids; the Shell_ name built
                    // from the thickness is what ties them to elements.
                    var sectionID = Guid.NewGuid();
                    Section sectionClass = new Section(sectionID.ToString(), "Shell_" + Math.Round(shellSection.thickness, 3).ToString(), "SHELL SECTION", null, shellSection);
                    sections_data.Add(sectionClass);
                }

                //iterate over sections and assign data to the modified elements class

                foreach (var element in elements_data)
                {
                    // Each element's section name is replaced by the id of the section with that
                    // name; when several sections share a name the last one in the list wins, and
                    // when none matches the name is left in place. Beam sections come first in the
                    // list, then shell sections.
                    foreach (var section in sections_data)
                    {
                        if (section.name == element.section)
                        {
                            element.section = section.id;
                        }
                    }
                }

                //BOUNDARY CONDITIONS

                var bcs_data = new List<BoundaryCondition>();
                // Node sets are shared by boundary conditions and nodal loads, and all of them end
                // up in the single instance.
                var nodeSets = new List<Nsets>();

                // Only connections with an applied condition produce a boundary condition, one per
                // node, each with a random id.
                foreach (var structural_node in ifcModel.Instances.OfType<IfcStructuralPointConnection>().Where(n => n.AppliedCondition != null))
                {
                    // Generar el GUID
                    Guid nodeCondId = Guid.NewGuid();
                    string nodeCondId_str = nodeCondId.ToString();


                    var nodeid_str = (string)structural_node.Name;
                    var nodeid = int.Parse(nodeid_str);


                    // The condition must be an IfcBoundaryNodeCondition; any other condition kind
                    // makes this cast throw.
                    var nodeBound = (IfcBoundaryNodeCondition)structural_node.AppliedCondition;

                    //translational stiffness
                    bool restrainedX = false; double stiffX = 0.0;
                    bool restrainedY = false; double stiffY = 0.0;
                    bool restrainedZ = false; double stiffZ = 0.0;

                    // Rotational stiffness
                    bool restrainedRX = false; double stiffRX = 0.0;
                    bool restrainedRY = false; double stiffRY = 0.0;
                    bool restrainedRZ = false; double stiffRZ = 0.0;



                    // Each of the six stiffness values is an IFC select: a true IfcBoolean means
                    // fixed (restrained, stiffness 0), false means free, a numeric stiffness means
                    // restrained with that spring value, and anything else, including an unset
                    // value, means free. For example TranslationalStiffnessX = 5000 gives
                    // restrainedX true and stiffX 5000.
                    switch (nodeBound.TranslationalStiffnessX)
                    {
                        case IfcBoolean ifcBoolean1:
                            if ((bool)ifcBoolean1)
                            {
                                restrainedX = true;
                                stiffX = 0.0;
                            }
                            else if (!(bool)ifcBoolean1)
                            {
                                restrainedX = false;
                                stiffX = 0.0;
                            }
                            break;
                        default:
                            switch (nodeBound.TranslationalStiffnessX)
                            {
                                case IfcLinearStiffnessMeasure linearMeasure:
                                    restrainedX = true;
                                    stiffX = (double)linearMeasure;
                                    break;
                                default:
                                    restrainedX = false;
                                    stiffX = 0.0;
                                    break;
                            }
                            break;
                    }

                    // Same rule for translation along Y.
                    switch (nodeBound.TranslationalStiffnessY)
                    {
                        case IfcBoolean ifcBoolean2:
                            if ((bool)ifcBoolean2) { restrainedY = true; stiffY = 0.0; }
                            else if (!(bool)ifcBoolean2) { restrainedY = false; stiffY = 0.0; }
                            break;

                        default:
                            switch (nodeBound.TranslationalStiffnessY)
                            {
                                case IfcLinearStiffnessMeasure linearMeasure:
                                    restrainedY = true;
                                    stiffY = (double)linearMeasure;
                                    break;
                                default:
                                    restrainedY = false;
                                    stiffY = 0.0;
                                    break;
                            }
                            break;
                    }



                    // Same rule for translation along Z.
                    switch (nodeBound.TranslationalStiffnessZ)
                    {
                        case IfcBoolean ifcBoolean3:
                            if ((bool)ifcBoolean3) { restrainedZ = true; stiffZ = 0.0; }
                            else if (!(bool)ifcBoolean3) { restrainedZ = false; stiffZ = 0.0; }
                            break;
                        default:
                            switch (nodeBound.TranslationalStiffnessZ)
                            {
                                case IfcLinearStiffnessMeasure linearMeasure:
                                    restrainedZ = true;
                                    stiffZ = (double)linearMeasure;
                                    break;
                                default:
                                    restrainedZ = false;
                                    stiffZ = 0.0;
                                    break;
                            }
                            break;
                    }

                    // Rotations follow the same rule, with IfcRotationalStiffnessMeasure as the
                    // numeric case.
                    switch (nodeBound.RotationalStiffnessX)
                    {
                        case IfcBoolean ifcBoolean4:
                            if ((bool)ifcBoolean4) { restrainedRX = true; stiffRX = 0.0; }
                            else if (!(bool)ifcBoolean4) { restrainedRX = false; stiffRX = 0.0; }
                            break;
                        default:
                            switch (nodeBound.RotationalStiffnessX)
                            {
                                case IfcRotationalStiffnessMeasure rotMeasure:
                                    restrainedRX = true;
                                    stiffRX = (double)rotMeasure;
                                    break;
                                default:
                                    restrainedRX = false;
                                    stiffRX = 0.0;
                                    break;

                            }
                            break;
                    }


                    // Same rule for rotation about Y.
                    switch (nodeBound.RotationalStiffnessY)
                    {
                        case IfcBoolean ifcBoolean5:
                            if ((bool)ifcBoolean5) { restrainedRY = true; stiffRY = 0.0; }
                            else if (!(bool)ifcBoolean5) { restrainedRY = false; stiffRY = 0.0; }
                            break;

                        default:
                            switch (nodeBound.RotationalStiffnessY)
                            {
                                case IfcRotationalStiffnessMeasure rotMeasure:
                                    restrainedRY = true;
                                    stiffRY = (double)rotMeasure;
                                    break;
                                default:
                                    restrainedRY = false;
                                    stiffRY = 0.0;
                                    break;

                            }
                            break;
                    }


                    // Same rule for rotation about Z.
                    switch (nodeBound.RotationalStiffnessZ)
                    {
                        case IfcBoolean ifcBoolean6:
                            if ((bool)ifcBoolean6) { restrainedRZ = true; stiffRZ = 0.0; }
                            else if (!(bool)ifcBoolean6) { restrainedRZ = false; stiffRZ = 0.0; }
                            break;

                        default:
                            switch (nodeBound.RotationalStiffnessZ)
                            {
                                case IfcRotationalStiffnessMeasure rotMeasure:
                                    restrainedRZ = true;
                                    stiffRZ = (double)rotMeasure;
                                    break;
                                default:
                                    restrainedRZ = false;
                                    stiffRZ = 0.0;
                                    break;
                            }
                            break;
                    }


                    //Create the sets to save the released values

                    var stiffness_conditions_list_x = new List<object> { restrainedX, stiffX };
                    // Each list holds [restrained, stiffness] for one direction, for example
                    // [true, 0.0] for a fixed direction or [true, 5000.0] for a spring.
                    var stiffness_conditions_list_y = new List<object> { restrainedY, stiffY };
                    var stiffness_conditions_list_z = new List<object> { restrainedZ, stiffZ };

                    var rotstiffness_conditions_list_x = new List<object> { restrainedRX, stiffRX };
                    var rotstiffness_conditions_list_y = new List<object> { restrainedRY, stiffRY };
                    var rotstiffness_conditions_list_z = new List<object> { restrainedRZ, stiffRZ };

                    //local nodesets to save to save in the analysisModel

                    List<int> node_constraint_list = new List<int> { nodeid };


                    // Each condition gets its own node set named BCnode- plus the node Name and
                    // holding only that node; the condition refers to the set by that name.
                    var condition_nodeset = new Nsets("BCnode-" + (string)structural_node.Name, node_constraint_list);
                    nodeSets.Add(condition_nodeset);

                    //define the new constraints class
                    var nodeBoundCondition = new BoundaryCondition(nodeCondId_str, "DISPLACEMENT", condition_nodeset.name,
                                                                    null,
                                                                    stiffness_conditions_list_x,
                                                                    stiffness_conditions_list_y,
                                                                    stiffness_conditions_list_z,
                                                                    rotstiffness_conditions_list_x,
                                                                    rotstiffness_conditions_list_y,
                                                                    rotstiffness_conditions_list_z
                                                                    );

                    // Conditions are kept in connection order and get their instance list assigned
                    // after the instance exists.
                    bcs_data.Add(nodeBoundCondition);

                }

                //ACTIONS 

                //Load Cases 

                var loadCases = new List<LoadCase>();

                var actionLoads_caseName = new List<Tuple<string, IfcGloballyUniqueId>>(); // this variable stores the name (Item 1) of the load case and the refer of the load action (Item 2) to add that name to the new list of loads on o-sam.

                //generamos las lists para iterar y guardar la información

                //nodeload
                var newNodalLoads = new List<Load>();
                // Each load kind keeps two lists: the load bodies, which the summary counts, and
                // the Load wrappers, which are exported.
                var nodalLoads = new List<NodalLoadBody>();

                //frame nodal
                var newFrameLoads = new List<Load>();
                var frameLoads = new List<DistributedLoadBody>();
                // Element sets for frame loads and for shell loads are kept apart and concatenated
                // into the instance later, frames first.
                var frameElementSets = new List<Elsets>();

                //shell nodal
                var newShellLoads = new List<Load>();
                var shellLoads = new List<SurfaceLoadBody>();
                var shellElementSets = new List<Elsets>(); // Collection of element sets to store load cases


                //itera to the elements iwith the type load case.

                foreach (var loadCase in ifcModel.Instances.OfType<IfcStructuralLoadCase>())
                {

                    // Only groups marked LOAD_CASE become load cases; other load groups serve only
                    // as the middle level of the action search below.
                    if (loadCase.PredefinedType == IfcLoadGroupTypeEnum.LOAD_CASE)
                    {

                        // The case name is stored with each action found below and later copied
                        // onto loads; the case id comes from HashGuid over the GlobalId rather
                        // than from a random Guid.
                        var nameLoadCase = (string)loadCase.Name;

                        // Generar el GUID
                        Guid loadCaseID = IfcBIMmodel.GlobalId.HashGuid((string)loadCase.GlobalId);

                        // Convertir el Guid a una cadena con formato específico ("D")
                        string loadCaseGUID_o_sam = loadCaseID.ToString();

                        // Action sources with no branch below, including an unset source, get
                        // NOTDEFINED.
                        string loadtype = null;

                        //switch to identify the load type

                        if (loadCase.ActionSource == IfcActionSourceTypeEnum.DEAD_LOAD_G)
                        {
                            loadtype = "DEAD";
                        }
                        else if (loadCase.ActionSource == IfcActionSourceTypeEnum.LIVE_LOAD_Q)
                        {
                            loadtype = "LIVE";
                        }

                        else if (loadCase.ActionSource == IfcActionSourceTypeEnum.EARTHQUAKE_E)
                        {
                            loadtype = "EARTHQUAKE";
                        }

                        else if (loadCase.ActionSource == IfcActionSourceTypeEnum.WIND_W)
                        {
                            loadtype = "WIND";
                        }
                        else if (loadCase.ActionSource == IfcActionSourceTypeEnum.TEMPERATURE_T)
                        {
                            loadtype = "TEMPERATURE";
                        }
                        else if (loadCase.ActionSource == IfcActionSourceTypeEnum.PRESTRESSING_P)
                        {
                            loadtype = "PRESTRESSING";
                        }
                        else if (loadCase.ActionSource == IfcActionSourceTypeEnum.RAIN)
                        {
                            loadtype = "RAIN";
                        }
                        else if (loadCase.ActionSource == IfcActionSourceTypeEnum.SNOW_S)
                        {
                            loadtype = "SNOW";
                        }
                        else
                        {
                            loadtype = "NOTDEFINED";
                        }



                        //selfweight

                        var selfWeights_coefficients_load = loadCase.SelfWeightCoefficients.Count < 3 ? new List<double> { 0, 0, 0 } : new List<double> { (double)loadCase.SelfWeightCoefficients[0],
                                                (double)loadCase.SelfWeightCoefficients[1],
                                                (double)loadCase.SelfWeightCoefficients[2]
                                            };


                        //save the load case in the model for O-SAM
                        var loadCaseClass = new LoadCase(loadCaseGUID_o_sam, nameLoadCase, loadtype, selfWeights_coefficients_load);

                        // Self-weight coefficients are the first three entries of
                        // SelfWeightCoefficients; fewer than three entries give [0, 0, 0].
                        loadCases.Add(loadCaseClass);

                        //asign group


                        foreach (var group in ifcModel.Instances.OfType<IfcRelAssignsToGroup>().Where(l => l.RelatingGroup == loadCase))
                        {
                            // The search goes two levels deep: groups assigned to the case, then
                            // load groups within them, then structural actions within those. Only
                            // actions reached this way are recorded; an object assigned directly
                            // to the case that is not a load group is skipped.
                            foreach (var actionLoad in group.RelatedObjects)
                            {
                                var loadGroup = actionLoad as IfcStructuralLoadGroup;
                                if (loadGroup != null)
                                {
                                    foreach (var group2 in ifcModel.Instances.OfType<IfcRelAssignsToGroup>().Where(l => l.RelatingGroup == loadGroup))
                                    {
                                        foreach (var actionLoad2 in group2.RelatedObjects)
                                        {
                                            // Each recorded pair is (case name, action GlobalId);
                                            // an action reached from two cases is recorded twice,
                                            // and the load passes below take the first matching
                                            // pair.
                                            if (actionLoad2 is IfcStructuralAction)
                                                actionLoads_caseName.Add(new Tuple<string, IfcGloballyUniqueId>(nameLoadCase, actionLoad2.GlobalId));
                                        }


                                    }

                                }



                            }
                        }

                    }
                }


                //NODAL LOADS

                foreach (var nodalLoad in ifcModel.Instances.OfType<IfcStructuralPointAction>())
                {
                    // Only single-force loads are read; another load kind leaves this null.
                    var structuralPointLoad = nodalLoad.AppliedLoad as IfcStructuralLoadSingleForce;

                    // The node comes from the first relation connecting this action to a point
                    // connection, and its Name gives the node id.
                    var nodeRef = ifcModel.Instances.FirstOrDefault<IfcRelConnectsStructuralActivity>(l => l.RelatedStructuralActivity == nodalLoad).RelatingElement as IfcStructuralPointConnection;

                    int nodalLoadID = int.Parse((string)nodeRef.Name);
                    // Nodal load sets are reused by name, so several actions on one node share one
                    // LoadNode- set, kept apart from the BCnode- set of the same node.
                    var nsetName = "LoadNode-" + (string)nodeRef.Name;

                    // Search if it already exists in the list
                    Nsets nodalLoadSet = nodeSets.FirstOrDefault(s => s.name == nsetName && s.nodeIDs.Contains(nodalLoadID));

                    // A set is added only on the first load at this node.
                    if (nodalLoadSet == null)
                    {
                        // Create the load set only if it doesn't exist
                        var load_constraint_list = new List<int> { nodalLoadID };
                        nodalLoadSet = new Nsets(nsetName, load_constraint_list);

                        nodeSets.Add(nodalLoadSet);
                    }


                    //load case and load GUIDs O-SAM

                    // Generar el GUID
                    Guid NodeLoadID = IfcBIMmodel.GlobalId.HashGuid((string)nodalLoad.GlobalId);

                    // Convertir el Guid a una cadena con formato específico ("D")
                    string loadCaseGUID_o_sam = NodeLoadID.ToString();

                    // Every nonzero component below produces its own body and Load, and all of
                    // them carry the same id taken from HashGuid over the action's GlobalId.
                    const string type = "POINT_LOAD";

                    // The case name comes from the pairs gathered in the load-case pass; Find
                    // returns null when the action was not recorded there, and reading Item1 then
                    // throws.
                    var load_caseName = actionLoads_caseName.Find(item => item.Item2.Equals((string)nodalLoad.GlobalId)).Item1;

                    //Force X
                    if (structuralPointLoad.ForceX.HasValue)
                    {
                        // A component counts only if it stays nonzero after rounding: 0.004 rounds
                        // to 0 and is dropped, while 0.006 rounds to 0.01 and is kept with its
                        // unrounded value. Force X goes to DOF 1.
                        if (Math.Round((double)structuralPointLoad.ForceX.Value, 2) != 0)//2 decimals to create the load
                        {
                            var nodalLoadData = new NodalLoadBody(nodalLoadSet.name, 1, (double)structuralPointLoad.ForceX.Value);
                            nodalLoads.Add(nodalLoadData);

                            //LOAD
                            var newnodalLoad = new Load(loadCaseGUID_o_sam, type, load_caseName, null, nodalLoadData);

                            newNodalLoads.Add(newnodalLoad);
                        }
                    }

                    //fy
                    if (structuralPointLoad.ForceY.HasValue)
                    {
                        // Force Y goes to DOF 2 under the same rounding test.
                        if (Math.Round((double)structuralPointLoad.ForceY.Value, 2) != 0)//2 decimals to create the load
                        {
                            var nodalLoadData = new NodalLoadBody(nodalLoadSet.name, 2, (double)structuralPointLoad.ForceY.Value);

                            nodalLoads.Add(nodalLoadData);

                            //LOAD
                            var newnodalLoad = new Load(loadCaseGUID_o_sam, type, load_caseName, null, nodalLoadData);

                            newNodalLoads.Add(newnodalLoad);

                        }
                    }

                    //fz
                    if (structuralPointLoad.ForceZ.HasValue)
                    {
                        // Force Z goes to DOF 3 under the same rounding test.
                        if (Math.Round((double)structuralPointLoad.ForceZ.Value, 2) != 0)//2 decimals to create the load
                        {
                            var nodalLoadData = new NodalLoadBody(nodalLoadSet.name, 3, (double)structuralPointLoad.ForceZ.Value);

                            nodalLoads.Add(nodalLoadData);

                            //LOAD
                            var newnodalLoad = new Load(loadCaseGUID_o_sam, type, load_caseName, null, nodalLoadData);

                            newNodalLoads.Add(newnodalLoad);
                        }
                    }

                    //mx
                    if (structuralPointLoad.MomentX.HasValue)
                    {
                        // Moments use DOFs 4, 5 and 6 for X, Y and Z, with the same rounding test.
                        if (Math.Round((double)structuralPointLoad.MomentX.Value, 2) != 0)//2 decimals to create the load
                        {
                            var nodalLoadData = new NodalLoadBody(nodalLoadSet.name, 4, (double)structuralPointLoad.MomentX.Value);

                            nodalLoads.Add(nodalLoadData);

                            //LOAD
                            var newnodalLoad = new Load(loadCaseGUID_o_sam, type, load_caseName, null, nodalLoadData);

                            newNodalLoads.Add(newnodalLoad);
                        }
                    }

                    //my
                    if (structuralPointLoad.MomentY.HasValue)
                    {
                        if (Math.Round((double)structuralPointLoad.MomentY.Value, 2) != 0)//2 decimals to create the load
                        {
                            var nodalLoadData = new NodalLoadBody(nodalLoadSet.name, 5, (double)structuralPointLoad.MomentY.Value);

                            nodalLoads.Add(nodalLoadData);

                            //LOAD
                            var newnodalLoad = new Load(loadCaseGUID_o_sam, type, load_caseName, null, nodalLoadData);

                            newNodalLoads.Add(newnodalLoad);
                        }
                    }

                    //mz
                    if (structuralPointLoad.MomentZ.HasValue)
                    {
                        if (Math.Round((double)structuralPointLoad.MomentZ.Value, 2) != 0)//2 decimals to create the load
                        {
                            var nodalLoadData = new NodalLoadBody(nodalLoadSet.name, 6, (double)structuralPointLoad.MomentZ.Value);

                            nodalLoads.Add(nodalLoadData);

                            //LOAD
                            var newnodalLoad = new Load(loadCaseGUID_o_sam, type, load_caseName, null, nodalLoadData);

                            newNodalLoads.Add(newnodalLoad);
                        }
                    }


                }


                //FRAME LOADS

                foreach (var frameLoad in ifcModel.Instances.OfType<IfcStructuralCurveAction>())
                {

                    //load: a linear force on the whole member (uniform) or a configuration of two of them at their locations

                    var structuralLoadConfiguration = frameLoad.AppliedLoad as IfcStructuralLoadConfiguration;
                    // A curve action holds either one linear force applied uniformly or a
                    // configuration whose first two values and locations give start and end; any
                    // other load kind is skipped.
                    var uniformLinearForce = frameLoad.AppliedLoad as IfcStructuralLoadLinearForce;

                    if (structuralLoadConfiguration == null && uniformLinearForce == null) continue;


                    // For a uniform load the same force object serves as start and end, so
                    // forceStart equals forceEnd below.
                    var linearForceStart = uniformLinearForce ?? structuralLoadConfiguration.Values[0] as IfcStructuralLoadLinearForce;
                    var linearForceEnd = uniformLinearForce ?? structuralLoadConfiguration.Values[1] as IfcStructuralLoadLinearForce;

                    // Configuration locations are distances along the member, read from the first
                    // coordinate of each location; a uniform load starts at 0 and its end is set
                    // to the member length once that is known.
                    double startOnMember = uniformLinearForce != null ? 0.0 : (double)((structuralLoadConfiguration.Locations[0])[0]);
                    double endOnMember = uniformLinearForce != null ? 0.0 : (double)((structuralLoadConfiguration.Locations[1])[0]);


                    //asignation of the load to the element

                    var frameRelation = ifcModel.Instances.FirstOrDefault<IfcRelConnectsStructuralActivity>(r => r.RelatedStructuralActivity == frameLoad);

                    // Actions not linked to any element by a relation are skipped.
                    if (frameRelation == null) continue;

                    var frameRef = frameRelation.RelatingElement as IfcStructuralCurveMember;

                    if (frameRef == null) continue;

                    // The frame id parses the member Name exactly as the element pass did, so the
                    // lookup below finds that element; First throws if none has the id.
                    var frameID = int.Parse((string)frameRef.Name);

                    //need to instantiate by medium steps because it's need to compare in the bucle
                    var element = elements_data.First(e => e.id == frameID);
                    // Start and end are the element's first two node ids, in relation order, so
                    // the element must have at least two.
                    var startNodeId = element.nodes[0];
                    var endNodeId = element.nodes[1];

                    var StartNode = nodes.First(n => n.id == startNodeId);
                    var EndNode = nodes.First(n => n.id == endNodeId);

                    //calculate the leng of the frame
                    var dx = EndNode.X - StartNode.X;
                    var dy = EndNode.Y - StartNode.Y;
                    var dz = EndNode.Z - StartNode.Z;
                    // Straight-line distance between the two nodes: nodes at (0,0,0) and (3,4,0)
                    // give 5.
                    var frameLength = Math.Sqrt(dx * dx + dy * dy + dz * dz);


                    // Members shorter than 1e-6 are skipped so the division below never uses a
                    // near-zero length.
                    if (frameLength < 1e-6) continue;

                    if (uniformLinearForce != null) endOnMember = frameLength;


                    //fraction of the length

                    var relative_start = Math.Round(startOnMember / frameLength, 2);
                    // Positions become fractions of the length rounded to 2 decimals: 1.5 and 4.5
                    // on a length of 6 give 0.25 and 0.75, and a uniform load gives 0 and 1.
                    var relative_end = Math.Round(endOnMember / frameLength, 2);


                    // Fractions are clamped to [0, 1], so a location of 6.3 on a 6.0 member, 1.05,
                    // becomes 1.0.
                    relative_start = Math.Max(0.0, Math.Min(1.0, relative_start));
                    relative_end = Math.Max(0.0, Math.Min(1.0, relative_end));

                    //Create a eset and save it in the distributedLoadBody for the distributed load

                    var esetName = "LoadFrame-" + frameID.ToString();


                    // Frame load sets are reused by name, so several loads on one frame share one
                    // LoadFrame- set.
                    Elsets frameSetLoad = frameElementSets.FirstOrDefault(s => s.name == esetName && s.elementIDs.Contains(frameID));

                    if (frameSetLoad == null)
                    {

                        frameSetLoad = new Elsets(esetName, new List<int> { frameID });

                        frameElementSets.Add(frameSetLoad);
                    }
                    //ELEMENT LOAD

                    string direction = "";
                    double forceStart = 0.0;
                    double forceEnd = 0.0;

                    // The six checks run in order and each one that passes overwrites the
                    // previous, so when several components are nonzero only the last in the order
                    // FX, FY, FZ, MX, MY, MZ is exported; with none nonzero the load is still
                    // written with an empty direction and zero forces. A component counts when the
                    // start value is set and either end is nonzero.
                    if (linearForceStart.LinearForceX.HasValue && ((double)linearForceStart.LinearForceX.Value != 0 || (double)linearForceEnd.LinearForceX.Value != 0))
                    {

                        direction = "FX";
                        forceStart = (double)linearForceStart.LinearForceX.Value;
                        forceEnd = (double)linearForceEnd.LinearForceX.Value;
                    }

                    if (linearForceStart.LinearForceY.HasValue && ((double)linearForceStart.LinearForceY.Value != 0 || (double)linearForceEnd.LinearForceY.Value != 0))
                    {
                        direction = "FY";
                        forceStart = (double)linearForceStart.LinearForceY.Value;
                        forceEnd = (double)linearForceEnd.LinearForceY.Value;
                    }

                    if (linearForceStart.LinearForceZ.HasValue && ((double)linearForceStart.LinearForceZ.Value != 0 || (double)linearForceEnd.LinearForceZ.Value != 0))
                    {
                        direction = "FZ";
                        forceStart = (double)linearForceStart.LinearForceZ.Value;
                        forceEnd = (double)linearForceEnd.LinearForceZ.Value;
                    }

                    if (linearForceStart.LinearMomentX.HasValue && ((double)linearForceStart.LinearMomentX.Value != 0 || (double)linearForceEnd.LinearMomentX.Value != 0))
                    {
                        direction = "MX";
                        forceStart = (double)linearForceStart.LinearMomentX.Value;
                        forceEnd = (double)linearForceEnd.LinearMomentX.Value;
                    }

                    if (linearForceStart.LinearMomentY.HasValue && ((double)linearForceStart.LinearMomentY.Value != 0 || (double)linearForceEnd.LinearMomentY.Value != 0))
                    {
                        direction = "MY";
                        forceStart = (double)linearForceStart.LinearMomentY.Value;
                        forceEnd = (double)linearForceEnd.LinearMomentY.Value;
                    }

                    if (linearForceStart.LinearMomentZ.HasValue && ((double)linearForceStart.LinearMomentZ.Value != 0 || (double)linearForceEnd.LinearMomentZ.Value != 0))
                    {
                        direction = "MZ";
                        forceStart = (double)linearForceStart.LinearMomentZ.Value;
                        forceEnd = (double)linearForceEnd.LinearMomentZ.Value;
                    }

                    // The body records set name, direction, start and end intensity, and the
                    // relative start and end positions.
                    var frameLoadData = new DistributedLoadBody(frameSetLoad.name,
                                                                direction,
                                                                forceStart,
                                                                forceEnd,
                                                                relative_start,
                                                                relative_end);

                    frameLoads.Add(frameLoadData);

                    // Generar el GUID
                    Guid load_GUIDLoadCase = IfcBIMmodel.GlobalId.HashGuid((string)frameLoad.GlobalId);

                    // Convertir el Guid a una cadena con formato específico ("D")
                    string loadCaseGUID_o_sam = load_GUIDLoadCase.ToString();

                    // The case name is found by comparing the stored GlobalId with the action's;
                    // as with nodal loads, an action not recorded in the load-case pass makes
                    // Item1 throw.
                    var caseNameFrameLoad = actionLoads_caseName.Find(item => item.Item2 == frameLoad.GlobalId).Item1;

                    const string type = "DISTRIBUTED_LOAD";


                    var newframeLoad = new Load(loadCaseGUID_o_sam, type, caseNameFrameLoad, null, frameLoadData);

                    // The Load id comes from HashGuid over the action's GlobalId.
                    newFrameLoads.Add(newframeLoad);
                }


                //SHELL LOADS
                foreach (var shellLoad in ifcModel.Instances.OfType<IfcStructuralPlanarAction>())
                {

                    // Only planar force loads are read; other kinds are skipped.
                    var structuralLoadPlanarForce = shellLoad.AppliedLoad as IfcStructuralLoadPlanarForce;

                    if (structuralLoadPlanarForce == null) continue;

                    //asignation of the load to the element

                    var shellRelation = ifcModel.Instances.FirstOrDefault<IfcRelConnectsStructuralActivity>(r => r.RelatedStructuralActivity == shellLoad);

                    if (shellRelation == null) continue;

                    var shellRef = shellRelation.RelatingElement as IfcStructuralSurfaceMember;

                    if (shellRef == null) continue;

                    // The element id uses the same maxElementId offset as the shell pass, so it
                    // matches the shell element created there.
                    var shellID = maxElementId + int.Parse((string)shellRef.Name);


                    //Create a eset and save it in the distributedLoadBody for the surface load

                    var ssetName = "LoadShell-" + shellID.ToString();


                    // Shell load sets are reused by name per element. The set is registered before
                    // the force check below, so a load skipped there still leaves its set in the
                    // instance.
                    Elsets ShellSetLoad = shellElementSets.FirstOrDefault(s => s.name == ssetName && s.elementIDs.Contains(shellID));

                    if (ShellSetLoad == null)
                    {

                        ShellSetLoad = new Elsets(ssetName, new List<int> { shellID });

                        shellElementSets.Add(ShellSetLoad);
                    }

                    //set arguments to store
                    double startLoad = 0.0;
                    double directionX = 0.0;
                    double directionY = 0.0;
                    double directionZ = 0.0;


                    // Only one component is exported: the first of X, Y, Z that stays nonzero
                    // after rounding to 3 decimals, with a unit direction along that axis; forces
                    // (0, 0, -5) give magnitude -5 and direction (0, 0, 1). If all round to zero
                    // the load is skipped.
                    if (structuralLoadPlanarForce.PlanarForceX.HasValue && Math.Round((double)structuralLoadPlanarForce.PlanarForceX.Value, 3) != 0)
                    {
                        startLoad = (double)structuralLoadPlanarForce.PlanarForceX.Value;
                        directionX = 1;
                    }
                    else if (structuralLoadPlanarForce.PlanarForceY.HasValue && Math.Round((double)structuralLoadPlanarForce.PlanarForceY.Value, 3) != 0)
                    {
                        startLoad = (double)structuralLoadPlanarForce.PlanarForceY.Value;
                        directionY = 1;
                    }
                    else if (structuralLoadPlanarForce.PlanarForceZ.HasValue && Math.Round((double)structuralLoadPlanarForce.PlanarForceZ.Value, 3) != 0)
                    {
                        startLoad = (double)structuralLoadPlanarForce.PlanarForceZ.Value;
                        directionZ = 1;
                    }
                    else { continue; }

                    //shell load

                    var shellLoadData = new SurfaceLoadBody(ShellSetLoad.name,
                                                            startLoad,
                                                            directionX,
                                                            directionY,
                                                            directionZ
                                                            );

                    // Bodies are counted in the summary; the Load wrapper below is what gets
                    // exported.
                    shellLoads.Add(shellLoadData);

                    // Generar el GUID
                    Guid loadCase_GUIDLoadCase = IfcBIMmodel.GlobalId.HashGuid((string)shellLoad.GlobalId);

                    // Convertir el Guid a una cadena con formato específico ("D")
                    string loadCaseGUID_o_sam = loadCase_GUIDLoadCase.ToString();

                    // Same case-name lookup as the nodal loads, with the same requirement that the
                    // action was recorded.
                    var load_casename = actionLoads_caseName.Find(item => item.Item2.Equals((string)shellLoad.GlobalId)).Item1;

                    // As with the other loads, the id comes from HashGuid over the action's
                    // GlobalId.
                    var newShellLoad = new Load(loadCaseGUID_o_sam, "SURFACE_LOAD", load_casename, null, shellLoadData);
                    newShellLoads.Add(newShellLoad);
                }

                //ANALYSIS MODELE

                string modelName = ifcAnalysisModel.Name.HasValue ? (string)ifcAnalysisModel.Name.Value : null;

                // The mesh holds all nodes and all beam and shell elements, whose section fields
                // now hold section ids wherever a name matched.
                var completeMesh = new Mesh(nodes.Count, elements_data.Count, nodes, elements_data);

                var x = new Vector3D(1.0, 0.0, 0.0);
                var y = new Vector3D(0.0, 1.0, 0.0);
                var z = new Vector3D(0.0, 0.0, 1.0);

                // The structural object uses the global X, Y and Z axes as its coordinate system.
                var pl = new CoordinateSystem(x, y, z);

                var newStruObject = new List<StructuralObject>();

                var structuralObjectID = Guid.NewGuid();
                string structuralObjectID_o_sam = structuralObjectID.ToString();

                // A null model name yields the name _Object; the same holds for _Instance,
                // _Assembly and the file name.
                newStruObject.Add(new StructuralObject(structuralObjectID_o_sam, modelName + "_Object", completeMesh, pl));

                var instanceID = Guid.NewGuid();
                string instanceID_osam = instanceID.ToString();

                // Frame load sets come first, then shell load sets.
                var elementSets = frameElementSets.Concat(shellElementSets).ToList();

                // The single instance points at the one structural object and holds every node set
                // and element set created above; the last two arguments are null.
                var instance = new Instance(instanceID_osam, modelName + "_Instance", newStruObject[0].id, nodeSets, elementSets, null, null);

                var instances = new List<Instance> { instance };

                var instaces_ids = new List<string> { instance.id };

                // Every boundary condition and load is attached to the one instance, and they all
                // share the same list object.
                foreach (var bc in bcs_data)
                {
                    bc.instances = instaces_ids;
                }

                foreach (var load in newNodalLoads)
                    {
                        load.instances = instaces_ids;
                    }

                // Asignar los instances a las cargas de elementos
                foreach (var fl in newFrameLoads)
                    {
                        fl.instances = instaces_ids;
                    }

                // Asignar los instances a las cargas de tipo shell
                foreach (var sl in newShellLoads)
                    {
                        sl.instances = instaces_ids;
                    }

                // Loads are exported nodal first, then frame, then shell.
                var allLoads = newNodalLoads.Concat(newFrameLoads).Concat(newShellLoads).ToList();

                // The assembly holds the single instance.
                var assembly = new Assembly(modelName + "_Assembly", instances);

                // Generate the GUID
                var GUID = IfcBIMmodel.GlobalId.HashGuid((string)ifcAnalysisModel.GlobalId);

                //create GUID
                var analysisModelID = GUID.ToString();

                // The unit labels are fixed; no value is converted, so the IFC numbers are written
                // as they are under these labels.
                var newUnits = new Units("KILONEWTON", "METRE", "CELSIUS", "SECOND", "KILOGRAM");
                // Materials, sections, conditions, load cases and loads all go into the model in
                // one call, in the order they were built.
                var analysisModel = new O_SAM(analysisModelID, modelName, newUnits, newStruObject, assembly, material_data, sections_data, bcs_data, loadCases, allLoads);

                // Convert the model to JSON
                var json = JsonConvert.SerializeObject(analysisModel, Formatting.Indented);

                // The file goes into the chosen folder and is named after the model;
                // Path.GetFileName drops any folder parts contained in the model name, and
                // File.WriteAllText replaces an existing file of that name.
                string jsonFileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(filePath), System.IO.Path.GetFileName(analysisModel.name + ".osam"));
                File.WriteAllText(jsonFileName, json);

                // The summary counts load bodies, so one point load with force in X and Z counts
                // as two nodal loads.
                var summary = $"Structural Analysis Model Data:\r\n" +

                    $"\r\nModel Name: {analysisModel.name}" +
                    $"\r\nFile Name: {analysisModel.name}.osam" +
                    $"\r\nNumber of Nodes: {nodes.Count}" +
                    $"\r\nNumber of Elements: {elements_data.Count}" +
                    $"\r\nNumber of Sections: {sections_data.Count}" +
                    $"\r\nNumber of Materials: {material_data.Count}" +
                    $"\r\nNumber of Boundary Conditions:  {bcs_data.Count}" +
                    $"\r\nNumber of Load Cases: {loadCases.Count}" +
                    $"\r\nNumber of Nodal Loads: {nodalLoads.Count}" +
                    $"\r\nNumber of Frame Loads: {frameLoads.Count}" +
                    $"\r\nNumber of Shell Loads: {shellLoads.Count}";

                // The outputs are set only after the file has been written.
                DA.SetData(0, jsonFileName);
                DA.SetData(1, summary);

            }
        }

        /// <summary>
        /// The icon is read from the project resources.
        /// </summary>
        protected override Bitmap Icon => Resources.ifc2osam;
        /// <summary>
        /// A fixed component id lets Grasshopper recognise this component in saved definitions, so
        /// it must stay unchanged.
        /// </summary>
        public override Guid ComponentGuid => new Guid("CFA6497F-5944-4E14-96EC-B79779F21D19");
    }
}
