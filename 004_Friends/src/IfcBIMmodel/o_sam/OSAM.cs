using System.Collections.Generic;


namespace IfcBIMmodel.o_sam
{
    //O-SAM simulation (.osam JSON): the fields are written and read under their own names.
    //Polymorphic members (Section.section, BeamSectionBody.crossSection, Load.body) carry no type names:
    //they are chosen back by Section.type, BeamSectionBody.sectionType and Load.type (INP.CreateSerializerSettings).

    //O_SAM: id (GUID of the analysis model), name, units, structural objects (parts), assembly, materials, sections,
    //boundary conditions, load cases and loads.
    public class O_SAM
    {
        /// <summary>
        /// GUID of the analysis model, kept as a string.
        /// </summary>
        public string id;
        public string name;
        public Units units;
        public List<StructuralObject> objects;
        public Assembly assembly;
        public List<Material> materials;
        public List<Section> sections;
        public List<BoundaryCondition> bc;
        public List<LoadCase> loadCases;
        public List<Load> loads;

        /// <summary>
        /// Each type has only this constructor with parameters, so reading the JSON back has to
        /// match member names to parameter names. Keep every parameter named exactly as its field.
        /// The lists are stored by reference, not copied, so later changes to a caller's list show
        /// up here.
        /// </summary>
        public O_SAM(string id, string name, Units units, List<StructuralObject> objects, Assembly assembly, List<Material> materials,
            List<Section> sections, List<BoundaryCondition> bc, List<LoadCase> loadCases, List<Load> loads)
        {
            this.id = id;
            this.name = name;
            this.units = units;
            this.objects = objects;
            this.assembly = assembly;
            this.materials = materials;
            this.sections = sections;
            this.bc = bc;
            this.loadCases = loadCases;
            this.loads = loads;
        }
    }

    //Units: "KILONEWTON", "METRE", "CELSIUS", "SECOND", "KILOGRAM"...
    public class Units
    {
        public string force;
        public string length;
        public string temperature;
        public string time;
        public string mass;

        public Units(string force, string length, string temperature, string time, string mass)
        {
            this.force = force;
            this.length = length;
            this.temperature = temperature;
            this.time = time;
            this.mass = mass;
        }
    }

    //MESH

    //StructuralObject (a part): id, name, its mesh and its coordinate system
    public class StructuralObject
    {
        public string id;
        public string name;
        public Mesh mesh;
        public CoordinateSystem coordinateSystem;

        public StructuralObject(string id, string name, Mesh mesh, CoordinateSystem coordinateSystem)
        {
            this.id = id;
            this.name = name;
            this.mesh = mesh;
            this.coordinateSystem = coordinateSystem;
        }
    }

    public class Mesh
    {
        /// <summary>
        /// Stored as given: nothing here ties nnodes and nelements to nodes.Count and
        /// elements.Count.
        /// </summary>
        public int nnodes;
        public int nelements;
        public List<Node> nodes;
        public List<Element> elements;

        public Mesh(int nnodes, int nelements, List<Node> nodes, List<Element> elements)
        {
            this.nnodes = nnodes;
            this.nelements = nelements;
            this.nodes = nodes;
            this.elements = elements;
        }
    }

    public class Node
    {
        public double X;
        public double Y;
        public double Z;
        /// <summary>
        /// The key that Element.nodes, Element.faces and Nsets.nodeIDs refer to.
        /// </summary>
        public int id;

        public Node(double X, double Y, double Z, int id)
        {
            this.X = X;
            this.Y = Y;
            this.Z = Z;
            this.id = id;
        }
    }

    //Element: id, type ("BEAM"/"SHELL"), dofs (1..6), number of nodes, number of faces (0 beam, 1 shell), integration ("REDUCED"),
    //node ids, faces as lists of node ids (null for beams), section (its id) and material (its name)
    public class Element
    {
        public int id;
        public string type;
        /// <summary>
        /// Dof numbers run 1 to 6, for example [1, 2, 3, 4, 5, 6] for all six.
        /// </summary>
        public List<int> dofs;
        public int nnodes;
        public int nfaces;
        public string integration;
        public List<int> nodes;
        /// <summary>
        /// One inner list of node ids per face, so a shell with nfaces 1 holds a single list.
        /// </summary>
        public List<List<int>> faces;
        /// <summary>
        /// Elements look up their section by Section.id but their material by Material.name, so
        /// renaming either breaks the reference.
        /// </summary>
        public string section;
        public string material;

        public Element(int id, string type, List<int> dofs, int nnodes, int nfaces, string integration, List<int> nodes,
            List<List<int>> faces, string section, string material)
        {
            this.id = id;
            this.type = type;
            this.dofs = dofs;
            this.nnodes = nnodes;
            this.nfaces = nfaces;
            this.integration = integration;
            this.nodes = nodes;
            this.faces = faces;
            this.section = section;
            this.material = material;
        }
    }

    public class Vector3D
    {
        public double x;
        public double y;
        public double z;

        public Vector3D(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public class CoordinateSystem
    {
        /// <summary>
        /// The part's three local axes, each a Vector3D in global coordinates.
        /// </summary>
        public Vector3D x;
        public Vector3D y;
        public Vector3D z;

        public CoordinateSystem(Vector3D x, Vector3D y, Vector3D z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    //ASSEMBLY

    public class Assembly
    {
        public string name;
        public List<Instance> instances;

        public Assembly(string name, List<Instance> instances)
        {
            this.name = name;
            this.instances = instances;
        }
    }

    //Instance of a structural object (object = its id) with its node and element sets;
    //translation [x,y,z] and rotation [point a, point b, angle] as Abaqus reads them, null when none
    public class Instance
    {
        public string id;
        public string name;
        /// <summary>
        /// Written with @ because object is a C# keyword. The field itself is named object, so that
        /// is the name written. It holds the id of a StructuralObject.
        /// </summary>
        public string @object;
        public List<Nsets> nsets;
        public List<Elsets> elsets;
        /// <summary>
        /// Three numbers, [x, y, z].
        /// </summary>
        public List<double> translation;
        /// <summary>
        /// Seven numbers in all: point a (3), point b (3), then the angle (1).
        /// </summary>
        public List<double> rotation;

        public Instance(string id, string name, string @object, List<Nsets> nsets, List<Elsets> elsets, List<double> translation, List<double> rotation)
        {
            this.id = id;
            this.name = name;
            this.@object = @object;
            this.nsets = nsets;
            this.elsets = elsets;
            this.translation = translation;
            this.rotation = rotation;
        }
    }

    public class Nsets
    {
        public string name;
        public List<int> nodeIDs;

        public Nsets(string name, List<int> nodeIDs)
        {
            this.name = name;
            this.nodeIDs = nodeIDs;
        }
    }

    public class Elsets
    {
        public string name;
        public List<int> elementIDs;

        public Elsets(string name, List<int> elementIDs)
        {
            this.name = name;
            this.elementIDs = elementIDs;
        }
    }

    //MATERIALS

    //Material: name, category ("concrete", "steel"...), type ("ISOTROPIC", "ANISOTROPIC", "ORTHOTROPIC" or null), density, elastic, plastic (null)
    public class Material
    {
        public string name;
        public string category;
        public string type;
        public double density;
        public Elastic elastic;
        /// <summary>
        /// Typed as object, so nothing in this model fixes its shape.
        /// </summary>
        public object plastic;

        public Material(string name, string category, string type, double density, Elastic elastic, object plastic)
        {
            this.name = name;
            this.category = category;
            this.type = type;
            this.density = density;
            this.elastic = elastic;
            this.plastic = plastic;
        }
    }

    public class Elastic
    {
        public string type;
        public ElasticParam parameters;

        public Elastic(string type, ElasticParam parameters)
        {
            this.type = type;
            this.parameters = parameters;
        }
    }

    public class ElasticParam
    {
        public double youngModulus;
        public double poissonRatio;

        public ElasticParam(double youngModulus, double poissonRatio)
        {
            this.youngModulus = youngModulus;
            this.poissonRatio = poissonRatio;
        }
    }

    //SECTIONS

    //Section: id, name (the profile name, "Shell_<t>" for shells), type ("BEAM SECTION"/"SHELL SECTION"), material (null), section body
    public class Section
    {
        public string id;
        public string name;
        public string type;
        public string material;
        /// <summary>
        /// The body's class must agree with type, because type alone picks the class when reading:
        /// "BEAM SECTION" with BeamSectionBody, "SHELL SECTION" with ShellSectionBody. Changing one
        /// without the other breaks reading back.
        /// </summary>
        public SectionBody section;

        public Section(string id, string name, string type, string material, SectionBody section)
        {
            this.id = id;
            this.name = name;
            this.type = type;
            this.material = material;
            this.section = section;
        }
    }

    /// <summary>
    /// Carries no fields of its own, so the JSON holds only the subclass fields and nothing names
    /// the subclass.
    /// </summary>
    public abstract class SectionBody
    {
    }

    //BeamSectionBody: sectionType ("RECT", "I", "CIRC", "L", "BOX", "PIPE", "ARBITRARY", "GENERAL"),
    //orientation (local z axis of its members, IfcStructuralCurveMember.Axis: the profile's y axis; default [0,0,-1]) and cross section (null for GENERAL)
    public class BeamSectionBody : SectionBody
    {
        public string sectionType;
        /// <summary>
        /// Three numbers, [x, y, z]. The default is [0, 0, -1].
        /// </summary>
        public List<double> orientation;
        /// <summary>
        /// Its class has to match sectionType, which chooses it when reading. Leave it null when
        /// sectionType is "GENERAL".
        /// </summary>
        public CrossSection crossSection;

        public BeamSectionBody(string sectionType, List<double> orientation, CrossSection crossSection)
        {
            this.sectionType = sectionType;
            this.orientation = orientation;
            this.crossSection = crossSection;
        }
    }

    public class ShellSectionBody : SectionBody
    {
        public double thickness;

        public ShellSectionBody(double thickness)
        {
            this.thickness = thickness;
        }
    }

    //Cross sections, dimensions as the IFC profiles give them
    public abstract class CrossSection
    {
    }

    public class RectSection : CrossSection
    {
        public double xDim;
        public double yDim;

        public RectSection(double xDim, double yDim)
        {
            this.xDim = xDim;
            this.yDim = yDim;
        }
    }

    public class ISection : CrossSection
    {
        public double depth;
        public double bottomFlangeWidth;
        public double topFlangeWidth;
        public double bottomFlangeThickness;
        public double topFlangeThickness;
        public double webThickness;

        public ISection(double depth, double bottomFlangeWidth, double topFlangeWidth, double bottomFlangeThickness, double topFlangeThickness, double webThickness)
        {
            this.depth = depth;
            this.bottomFlangeWidth = bottomFlangeWidth;
            this.topFlangeWidth = topFlangeWidth;
            this.bottomFlangeThickness = bottomFlangeThickness;
            this.topFlangeThickness = topFlangeThickness;
            this.webThickness = webThickness;
        }
    }

    public class CircSection : CrossSection
    {
        public double radius;

        public CircSection(double radius)
        {
            this.radius = radius;
        }
    }

    //LSection: width, depth, thickness of the horizontal leg (t1) and of the vertical leg (t2)
    public class LSection : CrossSection
    {
        public double width;
        public double depth;
        public double t1;
        public double t2;

        public LSection(double width, double depth, double t1, double t2)
        {
            this.width = width;
            this.depth = depth;
            this.t1 = t1;
            this.t2 = t2;
        }
    }

    //BoxSection: xDim, yDim and the wall thicknesses t1..t4 (right, top, left, bottom)
    public class BoxSection : CrossSection
    {
        public double xDim;
        public double yDim;
        public double t1;
        public double t2;
        public double t3;
        public double t4;

        public BoxSection(double xDim, double yDim, double t1, double t2, double t3, double t4)
        {
            this.xDim = xDim;
            this.yDim = yDim;
            this.t1 = t1;
            this.t2 = t2;
            this.t3 = t3;
            this.t4 = t4;
        }
    }

    public class PipeSection : CrossSection
    {
        public double radius;
        public double wallThickness;

        public PipeSection(double radius, double wallThickness)
        {
            this.radius = radius;
            this.wallThickness = wallThickness;
        }
    }

    //ArbitrarySection: outer boundary [x,y] points and the inner boundaries (voids)
    public class ArbitrarySection : CrossSection
    {
        public List<List<double>> outerBoundary;
        /// <summary>
        /// One list per void, each holding [x, y] points like outerBoundary, hence the extra level
        /// of nesting.
        /// </summary>
        public List<List<List<double>>> innerBoundaries;

        public ArbitrarySection(List<List<double>> outerBoundary, List<List<List<double>>> innerBoundaries)
        {
            this.outerBoundary = outerBoundary;
            this.innerBoundaries = innerBoundaries;
        }
    }

    //BOUNDARY CONDITIONS

    //BoundaryCondition: id, type ("DISPLACEMENT"), node set name, instance ids, and for each dof [restrained (bool), stiffness (double)]:
    //[true, 0] fixed, [true, k] spring of stiffness k, [false, 0] free
    public class BoundaryCondition
    {
        public string id;
        public string type;
        /// <summary>
        /// Name of an Nsets entry in the listed instances.
        /// </summary>
        public string nset;
        /// <summary>
        /// Ids of Instance objects. The nset name is looked up in those instances' node sets.
        /// </summary>
        public List<string> instances;
        /// <summary>
        /// Each dof list mixes a bool and a double, hence object. Item 0 is the restrained flag and
        /// item 1 the stiffness, so [true, 2500] is a spring of stiffness 2500 on x.
        /// </summary>
        public List<object> x;
        public List<object> y;
        public List<object> z;
        public List<object> rx;
        public List<object> ry;
        public List<object> rz;

        public BoundaryCondition(string id, string type, string nset, List<string> instances,
            List<object> x, List<object> y, List<object> z, List<object> rx, List<object> ry, List<object> rz)
        {
            this.id = id;
            this.type = type;
            this.nset = nset;
            this.instances = instances;
            this.x = x;
            this.y = y;
            this.z = z;
            this.rx = rx;
            this.ry = ry;
            this.rz = rz;
        }
    }

    //LOADS

    //LoadCase: id, name, type ("DEAD", "LIVE", "WIND"...), self weight coefficients [x,y,z]
    public class LoadCase
    {
        public string id;
        public string name;
        public string type;
        public List<double> selfWeight;

        public LoadCase(string id, string name, string type, List<double> selfWeight)
        {
            this.id = id;
            this.name = name;
            this.type = type;
            this.selfWeight = selfWeight;
        }
    }

    //Load: id, type ("POINT_LOAD", "DISTRIBUTED_LOAD", "SURFACE_LOAD"), name of its load case, instance ids, load body
    public class Load
    {
        public string id;
        public string type;
        /// <summary>
        /// Refers to LoadCase.name, not LoadCase.id.
        /// </summary>
        public string caseName;
        /// <summary>
        /// Ids of Instance objects, not of StructuralObject objects.
        /// </summary>
        public List<string> instances;
        /// <summary>
        /// Its class has to match type, which chooses it when reading.
        /// </summary>
        public LoadBody body;

        public Load(string id, string type, string caseName, List<string> instances, LoadBody body)
        {
            this.id = id;
            this.type = type;
            this.caseName = caseName;
            this.instances = instances;
            this.body = body;
        }
    }

    public abstract class LoadBody
    {
    }

    //NodalLoadBody: node set, dof (1..6 = Fx, Fy, Fz, Mx, My, Mz), value
    public class NodalLoadBody : LoadBody
    {
        public string nset;
        /// <summary>
        /// 1-based: 3 is Fz and 6 is Mz.
        /// </summary>
        public int dof;
        public double value;

        public NodalLoadBody(string nset, int dof, double value)
        {
            this.nset = nset;
            this.dof = dof;
            this.value = value;
        }
    }

    //DistributedLoadBody: element set, direction ("FX", "FY", "FZ", "MX", "MY", "MZ", global), values at start and end,
    //start and end as fractions (0..1) of the element length
    public class DistributedLoadBody : LoadBody
    {
        public string elset;
        public string direction;
        public double startValue;
        public double endValue;
        /// <summary>
        /// start and end are fractions of the element length. On a 4 m element, start 0.25 and end
        /// 0.75 cover 1 m to 3 m from the element's first node. startValue applies at start and
        /// endValue at end.
        /// </summary>
        public double start;
        public double end;

        public DistributedLoadBody(string elset, string direction, double startValue, double endValue, double start, double end)
        {
            this.elset = elset;
            this.direction = direction;
            this.startValue = startValue;
            this.endValue = endValue;
            this.start = start;
            this.end = end;
        }
    }

    //SurfaceLoadBody: element set, value (force per area) and its global direction [x,y,z]
    public class SurfaceLoadBody : LoadBody
    {
        public string elset;
        /// <summary>
        /// Force per area. The direction comes from x, y and z.
        /// </summary>
        public double value;
        public double x;
        public double y;
        public double z;

        public SurfaceLoadBody(string elset, double value, double x, double y, double z)
        {
            this.elset = elset;
            this.value = value;
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }
}
