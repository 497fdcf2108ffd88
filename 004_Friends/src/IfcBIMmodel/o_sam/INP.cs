/*
 * Converts an .osam simulation into the text of an .inp keyword file, and supplies the JSON
 * settings used to read .osam files. BuildInpText walks the simulation once, in file order:
 * heading, then parts with nodes, elements, sets, sections and load surfaces, then the assembly
 * with instances and grounded springs, then materials, fixed boundary conditions, and one static
 * step per load case. Along the way it uses private helpers to pick element types, local beam
 * axes, section properties, labels and number formats. OSAMConverter, registered by
 * CreateSerializerSettings, picks the concrete class of section bodies, cross sections and load
 * bodies from their sibling type fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace IfcBIMmodel.o_sam
{
    //Abaqus input file (.inp) of an O-SAM simulation, and the JSON settings to read an .osam file
    public static class INP
    {
        //the .inp is written in kN, m and tonne: the model's Young's moduli (MPa) in kN/m², its densities (kg/m³) in t/m³
        private const double KilonewtonPerSquareMetre = 1000.0, TonnePerKilogram = 0.001;

        /// <summary>
        /// Settings to read an .osam file: the JSON has no type names, so the section body, the cross section and the load body
        /// are chosen from Section.type, BeamSectionBody.sectionType and Load.type
        /// </summary>
        public static JsonSerializerSettings CreateSerializerSettings()
        {
            var settings = new JsonSerializerSettings();
            settings.DateParseHandling = DateParseHandling.None; //names and ids stay as written
            // The converter handles Section, BeamSectionBody and Load; every other type uses
            // default deserialization.
            settings.Converters.Add(new OSAMConverter());
            return settings;
        }

        /// <summary>
        /// Abaqus keyword text of the simulation: parts (nodes, elements, sets, sections), assembly (instances, springs), materials,
        /// boundary conditions and one static step per load case of the loads (one step when there are no loads)
        /// </summary>
        public static string BuildInpText(O_SAM sim)
        {
            var inp = new StringBuilder();
            // Items turns null lists into empty ones and drops null entries, so the loops below
            // need no null checks on these collections.
            var objects = Items(sim.objects);
            var materials = Items(sim.materials);
            var sections = Items(sim.sections);
            var bcs = Items(sim.bc);
            var loads = Items(sim.loads);

            //instances: the assembly's, or one per object when it has none
            var instances = Items(sim.assembly?.instances);
            // When the assembly has no instances, each object gets one instance named after it
            // with "-1" appended, e.g. "Frame-1", or "Part-1" when the object is unnamed.
            if (instances.Count == 0)
            {
                foreach (var o in objects)
                {
                    instances.Add(new Instance(o.id, (o.name ?? "Part") + "-1", o.id, null, null, null, null));
                }
            }

            //HEADING

            inp.AppendLine("*Heading");
            inp.AppendLine(sim.name);
            inp.AppendLine("** Converted from the O-SAM simulation " + sim.id);
            // Units appear only in a comment line, and mass is always listed as TONNE whatever the
            // simulation's own mass unit is.
            if (sim.units != null)
            {
                inp.AppendLine($"** Units: force {sim.units.force}, length {sim.units.length}, mass TONNE, time {sim.units.time}, temperature {sim.units.temperature}");
            }
            inp.AppendLine("*Preprint, echo=NO, model=NO, history=NO, contact=NO");

            //PARTS

            foreach (var o in objects)
            {
                var nodes = Items(o.mesh?.nodes);
                var elements = Items(o.mesh?.elements);
                var objectInstances = instances.Where(i => i.@object == o.id).ToList();

                inp.AppendLine("**");
                inp.AppendLine("** PART " + o.name);
                // The part name is the cleaned object name, or "Part" when it is empty; the
                // instances below reference parts through the same Label call.
                inp.AppendLine("*Part, name=" + Label(o.name, "Part"));

                // The *Node keyword is written only when the part has nodes.
                if (nodes.Count > 0) inp.AppendLine("*Node");
                foreach (var n in nodes)
                {
                    inp.AppendLine($"{n.id}, {Num(n.X)}, {Num(n.Y)}, {Num(n.Z)}");
                }

                //elements grouped by Abaqus type
                foreach (var group in elements.GroupBy(e => ElementType(e)))
                {
                    // Elements that have no matching element type are listed only as comments and
                    // are left out of the part.
                    if (group.Key == null)
                    {
                        foreach (var e in group)
                        {
                            inp.AppendLine($"** Element {e.id}: type {e.type} with {ElementNodes(e).Count} nodes has no Abaqus element, not written");
                        }
                        continue;
                    }
                    inp.AppendLine("*Element, type=" + group.Key);
                    foreach (var e in group)
                    {
                        inp.AppendLine(e.id + ", " + string.Join(", ", ElementNodes(e)));
                    }
                }

                //node and element sets of the instances of this part
                foreach (var set in objectInstances.SelectMany(i => Items(i.nsets)).GroupBy(s => s.name))
                {
                    // Sets with the same name from several instances of this part are merged into
                    // one set, and AppendIds removes duplicate ids.
                    AppendIds(inp, "*Nset, nset=" + Label(set.Key, "Nset"), set.SelectMany(s => s.nodeIDs ?? new List<int>()));
                }
                foreach (var set in objectInstances.SelectMany(i => Items(i.elsets)).GroupBy(s => s.name))
                {
                    AppendIds(inp, "*Elset, elset=" + Label(set.Key, "Elset"), set.SelectMany(s => s.elementIDs ?? new List<int>()));
                }

                //sections: one element set for each section, material and beam axis
                Func<string, Section> findSection = r => sections.FirstOrDefault(s => s.id == r) ?? sections.FirstOrDefault(s => s.name == r);
                int sectionCount = 0;
                // Elements are grouped by section, material and local beam axis, so each group can
                // share one section keyword; the newline separator keeps the three parts from
                // running together. Elements without an element type are excluded because they are
                // never written.
                foreach (var group in elements.Where(e => ElementType(e) != null).GroupBy(e => e.section + "\n" + e.material + "\n" + Axis1(e, o.mesh, findSection(e.section))))
                {
                    var first = group.First();
                    var section = findSection(first.section);
                    if (section == null)
                    {
                        inp.AppendLine($"** Elements {string.Join(" ", group.Select(e => e.id))}: section {first.section} not found");
                        continue;
                    }
                    // The element's own material takes precedence over the section's material.
                    string materialName = first.material ?? section.material;
                    // Element sets are named Section-1, Section-2 and so on in group order; the
                    // counter restarts for each part.
                    string elset = "Section-" + (++sectionCount);

                    AppendIds(inp, "*Elset, elset=" + elset, group.Select(e => e.id));
                    inp.AppendLine($"** Section: {section.name}, material {materialName}");
                    AppendSection(inp, section, elset, materialName, materials.FirstOrDefault(m => m.name == materialName), Axis1(first, o.mesh, section));
                }

                //surfaces of the element sets with surface loads
                var surfaceSets = loads.Where(l => l.body is SurfaceLoadBody surface && ElementTargets(l.instances, instances, surface.elset).Any(i => i.@object == o.id))
                                       .Select(l => ((SurfaceLoadBody)l.body).elset).Distinct();
                foreach (var elset in surfaceSets)
                {
                    inp.AppendLine($"*Surface, type=ELEMENT, name={Label(elset, "Elset")}-Surf");
                    inp.AppendLine(Label(elset, "Elset") + ", SPOS");
                }

                inp.AppendLine("*End Part");
            }

            //ASSEMBLY

            inp.AppendLine("**");
            inp.AppendLine("** ASSEMBLY");
            // The assembly name falls back to "Assembly".
            inp.AppendLine("*Assembly, name=" + Label(sim.assembly?.name, "Assembly"));
            foreach (var i in instances)
            {
                var o = objects.FirstOrDefault(s => s.id == i.@object);
                inp.AppendLine($"*Instance, name={Label(i.name, "Instance")}, part={Label(o?.name, "Part")}");
                // A translation line is written only for exactly three values. A rotation needs
                // seven values, and when no translation was written a zero translation line comes
                // first so the rotation is always the second data line.
                if (i.translation != null && i.translation.Count == 3)
                {
                    inp.AppendLine(string.Join(", ", i.translation.Select(Num)));
                }
                if (i.rotation != null && i.rotation.Count == 7)
                {
                    if (i.translation == null || i.translation.Count != 3) inp.AppendLine("0., 0., 0.");
                    inp.AppendLine(string.Join(", ", i.rotation.Select(Num)));
                }
                inp.AppendLine("*End Instance");
            }

            //springs to the ground of the elastic supports (boundary conditions [true, k])
            int springId = 0;
            foreach (var bc in bcs)
            {
                var dofs = Dofs(bc);
                for (int dof = 1; dof <= 6; dof++)
                {
                    double k;
                    // Only restrained dofs with a non-zero stiffness become springs; restrained
                    // dofs with stiffness 0 are written in the boundary section instead.
                    if (!Restrained(dofs[dof - 1], out k) || k == 0) continue;

                    // There is one element set per support set and dof, e.g. nset "Base" at dof 3
                    // gives Spring-Base-3.
                    string elset = $"Spring-{Label(bc.nset, "Nset")}-{dof}";
                    var springs = new List<string>();
                    foreach (var i in NodeTargets(bc.instances, instances, bc.nset))
                    {
                        // Nodes come from the instance's first set with that name and are
                        // addressed as instance.node.
                        foreach (int node in Items(i.nsets).First(s => s.name == bc.nset).nodeIDs ?? new List<int>())
                        {
                            springs.Add($"{++springId}, {Label(i.name, "Instance")}.{node}");
                        }
                    }
                    // When no nodes are targeted, no spring elements and no *Spring block are
                    // written for this dof.
                    if (springs.Count == 0) continue;
                    inp.AppendLine("*Element, type=SPRING1, elset=" + elset);
                    springs.ForEach(s => inp.AppendLine(s));
                    inp.AppendLine("*Spring, elset=" + elset);
                    inp.AppendLine(dof.ToString());
                    inp.AppendLine(Num(k));
                }
            }
            inp.AppendLine("*End Assembly");

            //MATERIALS

            inp.AppendLine("**");
            inp.AppendLine("** MATERIALS");
            foreach (var m in materials)
            {
                inp.AppendLine("*Material, name=" + Label(m.name, "Material"));
                // Density is written only when positive, e.g. 7850 kg/m³ gives 7.85.
                if (m.density > 0)
                {
                    inp.AppendLine("*Density");
                    inp.AppendLine(Num(m.density * TonnePerKilogram) + ",");
                }
                if (m.elastic?.parameters != null)
                {
                    // Non-isotropic elastic types are still written with only the modulus and
                    // ratio, and a comment notes this.
                    if (m.elastic.type != null && m.elastic.type != "ISOTROPIC")
                    {
                        inp.AppendLine($"** Elastic type {m.elastic.type} written as isotropic");
                    }
                    inp.AppendLine("*Elastic");
                    // For example, a modulus of 210000 MPa is written as 210000000 kN/m².
                    inp.AppendLine(Num(m.elastic.parameters.youngModulus * KilonewtonPerSquareMetre) + ", " + Num(m.elastic.parameters.poissonRatio));
                }
            }

            //BOUNDARY CONDITIONS (fixed dofs; elastic ones are the springs above)

            inp.AppendLine("**");
            inp.AppendLine("** BOUNDARY CONDITIONS");
            foreach (var bc in bcs)
            {
                inp.AppendLine($"** Name: {bc.id} Type: {bc.type}");
                // Only DISPLACEMENT conditions, or conditions with no type, are written.
                if (bc.type != null && bc.type != "DISPLACEMENT")
                {
                    inp.AppendLine("** Boundary condition type not written");
                    continue;
                }
                var dofs = Dofs(bc);
                var lines = new List<string>();
                foreach (var i in NodeTargets(bc.instances, instances, bc.nset))
                {
                    //fixed dofs in runs: set, first dof, last dof
                    for (int dof = 1; dof <= 6; dof++)
                    {
                        if (!Fixed(dofs[dof - 1])) continue;
                        // Consecutive fixed dofs share one line. For example, x, y and z fixed, rx
                        // free, and ry and rz fixed give "Inst.Base, 1, 3" and "Inst.Base, 5, 6".
                        // Setting dof to last lets the loop increment move past the run.
                        int last = dof;
                        while (last < 6 && Fixed(dofs[last])) last++;
                        lines.Add($"{Label(i.name, "Instance")}.{Label(bc.nset, "Nset")}, {dof}, {last}");
                        dof = last;
                    }
                }
                // A condition with no fixed dof or no targeted instance writes no *Boundary block;
                // its elastic dofs are already springs in the assembly.
                if (lines.Count == 0) continue;
                inp.AppendLine("*Boundary");
                lines.ForEach(s => inp.AppendLine(s));
            }

            //STEPS: one for each load case named by the loads, in order; one when there are no loads

            var caseNames = loads.Select(l => string.IsNullOrEmpty(l.caseName) ? "DefaultLoadCase" : l.caseName).Distinct().ToList();
            if (caseNames.Count == 0)
            {
                // With no loads, one step is still written, named after the first declared load
                // case or DefaultLoadCase.
                caseNames.Add(sim.loadCases?.FirstOrDefault()?.name ?? "DefaultLoadCase");
            }

            foreach (string caseName in caseNames)
            {
                // loadCase is null when the loads name an undeclared case, and then there is no
                // self weight and no type note.
                var loadCase = sim.loadCases?.FirstOrDefault(c => c != null && c.name == caseName);
                var caseLoads = loads.Where(l => (string.IsNullOrEmpty(l.caseName) ? "DefaultLoadCase" : l.caseName) == caseName).ToList();

                inp.AppendLine("**");
                inp.AppendLine($"** STEP: {caseName}" + (loadCase?.type != null ? ", load case type " + loadCase.type : ""));
                inp.AppendLine($"*Step, name={Label(caseName, "Step")}, nlgeom=NO");
                inp.AppendLine("*Static");
                inp.AppendLine("1., 1., 1e-05, 1.");

                var notes = new List<string>();
                var gravity = new List<string>();
                var cloads = new List<string>();
                var dloads = new List<string>();
                var dsloads = new List<string>();

                //self weight
                var sw = loadCase?.selfWeight;
                // Self weight needs exactly three components with at least one non-zero. The
                // vector length scales 9.81 and its unit vector gives the direction, e.g. [0,0,-2]
                // gives 19.62 along (0,0,-1).
                if (sw != null && sw.Count == 3 && sw.Any(c => c != 0))
                {
                    double factor = Math.Sqrt(sw[0] * sw[0] + sw[1] * sw[1] + sw[2] * sw[2]);
                    gravity.Add($", GRAV, {Num(9.81 * factor)}, {Num(sw[0] / factor)}, {Num(sw[1] / factor)}, {Num(sw[2] / factor)}");
                }

                foreach (var load in caseLoads)
                {
                    if (load.body is NodalLoadBody nodal)
                    {
                        foreach (var i in NodeTargets(load.instances, instances, nodal.nset))
                        {
                            cloads.Add($"{Label(i.name, "Instance")}.{Label(nodal.nset, "Nset")}, {nodal.dof}, {Num(nodal.value)}");
                        }
                    }
                    else if (load.body is DistributedLoadBody distributed)
                    {
                        // The direction names map to dofs 1–6; an unknown name gives 0, so only a
                        // note is written.
                        int dof = Array.IndexOf(new[] { "FX", "FY", "FZ", "MX", "MY", "MZ" }, distributed.direction) + 1;
                        if (dof == 0)
                        {
                            notes.Add($"** Load {load.id}: direction {distributed.direction} not written");
                            continue;
                        }
                        foreach (var i in ElementTargets(load.instances, instances, distributed.elset))
                        {
                            var mesh = objects.FirstOrDefault(s => s.id == i.@object)?.mesh;
                            var ids = Items(i.elsets).First(s => s.name == distributed.elset).elementIDs ?? new List<int>();
                            // Only ids of this instance's mesh that are BEAM elements with at
                            // least two nodes are kept.
                            var beams = ids.Select(id => Items(mesh?.elements).FirstOrDefault(e => e.id == id)).Where(e => e != null && e.type == "BEAM" && ElementNodes(e).Count >= 2).ToList();

                            // A load counts as uniform when it spans 0 to 1 of the length, within
                            // 1e-6, and its end values agree within a relative 1e-9.
                            bool uniform = distributed.start <= 1e-6 && distributed.end >= 1 - 1e-6 &&
                                           Math.Abs(distributed.startValue - distributed.endValue) <= 1e-9 * Math.Max(1.0, Math.Abs(distributed.startValue));
                            // A uniform force in X, Y or Z on a set made only of beams becomes a
                            // per-length load on the element set. Moments, partial or varying
                            // loads, and sets containing non-beam elements fall through to nodal
                            // forces.
                            if (uniform && dof <= 3 && beams.Count == ids.Count)
                            {
                                //uniform load over the whole length: force per length in the global direction
                                dloads.Add($"{Label(i.name, "Instance")}.{Label(distributed.elset, "Elset")}, P{"XYZ"[dof - 1]}, {Num(distributed.startValue)}");
                                continue;
                            }

                            //partial, varying or moment loads: the statically equivalent forces at the two nodes of each beam
                            foreach (var beam in beams)
                            {
                                var ends = ElementNodes(beam);
                                var a = Items(mesh.nodes).FirstOrDefault(n => n.id == ends[0]);
                                var b = Items(mesh.nodes).FirstOrDefault(n => n.id == ends[ends.Count - 1]);
                                if (a == null || b == null) continue;
                                double length = Math.Sqrt((b.X - a.X) * (b.X - a.X) + (b.Y - a.Y) * (b.Y - a.Y) + (b.Z - a.Z) * (b.Z - a.Z));
                                // The positions are sorted so that s0 ≤ s1, and the end values are
                                // swapped along with them, so reversed fractions describe the same
                                // load.
                                double s0 = Math.Min(distributed.start, distributed.end) * length;
                                double s1 = Math.Max(distributed.start, distributed.end) * length;
                                double w0 = distributed.start <= distributed.end ? distributed.startValue : distributed.endValue;
                                double w1 = distributed.start <= distributed.end ? distributed.endValue : distributed.startValue;
                                // total is the resultant of the trapezoid, and moment is its first
                                // moment about node a. Node b gets moment/length and node a gets
                                // the rest. For example, 10 over a full 4 m beam gives total 40
                                // and moment 80, so b gets 20 and a gets 20. A zero-length beam
                                // puts everything on a.
                                double total = (w0 + w1) / 2 * (s1 - s0);
                                double moment = (s1 - s0) * (w0 * (2 * s0 + s1) + w1 * (s0 + 2 * s1)) / 6;
                                double atEnd = length > 0 ? moment / length : 0;
                                cloads.Add($"** Load {load.id} on element {beam.id}: {distributed.direction} {Num(distributed.startValue)} to {Num(distributed.endValue)} from {Num(distributed.start)} to {Num(distributed.end)} of the length");
                                // The forces are addressed as instance.node id under *Cload; for a
                                // moment direction the dof is 4–6 and the same split is applied.
                                cloads.Add($"{Label(i.name, "Instance")}.{a.id}, {dof}, {Num(total - atEnd)}");
                                cloads.Add($"{Label(i.name, "Instance")}.{b.id}, {dof}, {Num(atEnd)}");
                            }
                        }
                    }
                    else if (load.body is SurfaceLoadBody surface)
                    {
                        //traction of the given value in the global direction [x,y,z]
                        double norm = Math.Sqrt(surface.x * surface.x + surface.y * surface.y + surface.z * surface.z);
                        // A zero direction vector skips the load.
                        if (norm == 0) continue;
                        // The magnitude is written as positive and its sign moves into the
                        // direction, e.g. value -5 with [0,0,1] gives 5 along (0,0,-1).
                        double sign = surface.value < 0 ? -1 : 1;
                        foreach (var i in ElementTargets(load.instances, instances, surface.elset))
                        {
                            dsloads.Add($"{Label(i.name, "Instance")}.{Label(surface.elset, "Elset")}-Surf, TRVEC, {Num(Math.Abs(surface.value))}, " +
                                        $"{Num(sign * surface.x / norm)}, {Num(sign * surface.y / norm)}, {Num(sign * surface.z / norm)}");
                        }
                    }
                }

                inp.AppendLine("** LOADS");
                notes.ForEach(s => inp.AppendLine(s));
                // Gravity and per-length loads share one *Dload block, and each block is written
                // only when it has lines.
                if (gravity.Count > 0 || dloads.Count > 0)
                {
                    inp.AppendLine("*Dload");
                    gravity.Concat(dloads).ToList().ForEach(s => inp.AppendLine(s));
                }
                if (cloads.Count > 0)
                {
                    inp.AppendLine("*Cload");
                    cloads.ForEach(s => inp.AppendLine(s));
                }
                if (dsloads.Count > 0)
                {
                    inp.AppendLine("*Dsload");
                    dsloads.ForEach(s => inp.AppendLine(s));
                }
                inp.AppendLine("*Output, field, variable=PRESELECT");
                inp.AppendLine("*Output, history, variable=PRESELECT");
                inp.AppendLine("*End Step");
            }

            return inp.ToString();
        }

        //*Beam Section (profile kind and dimensions, then the local 1-axis), *Beam General Section for arbitrary profiles
        //(area, inertias and torsion constant computed from the boundaries), *Shell Section
        private static void AppendSection(StringBuilder inp, Section section, string elset, string materialName, Material material, string axis1)
        {
            // A shell section writes only its thickness line, with a fixed second value, and never
            // a beam axis.
            if (section.section is ShellSectionBody shell)
            {
                inp.AppendLine($"*Shell Section, elset={elset}, material={Label(materialName, "Material")}");
                inp.AppendLine(Num(shell.thickness) + ", 5");
                return;
            }
            var beam = section.section as BeamSectionBody;
            // A beam section without a cross section, or a body of some other kind, is written
            // only as a comment.
            if (beam == null || beam.crossSection == null)
            {
                inp.AppendLine($"** Section {section.name}: no cross section ({beam?.sectionType ?? section.type}), not written");
                return;
            }

            string kind;
            var dims = new List<double>();
            switch (beam.crossSection)
            {
                case RectSection r: kind = "RECT"; dims.AddRange(new[] { r.xDim, r.yDim }); break;
                case ISection s: kind = "I"; dims.AddRange(new[] { s.depth / 2, s.depth, s.bottomFlangeWidth, s.topFlangeWidth, s.bottomFlangeThickness, s.topFlangeThickness, s.webThickness }); break;
                case CircSection c: kind = "CIRC"; dims.Add(c.radius); break;
                case LSection l: kind = "L"; dims.AddRange(new[] { l.width, l.depth, l.t1, l.t2 }); break;
                case BoxSection x: kind = "BOX"; dims.AddRange(new[] { x.xDim, x.yDim, x.t1, x.t2, x.t3, x.t4 }); break;
                case PipeSection p: kind = "PIPE"; dims.AddRange(new[] { p.radius, p.wallThickness }); break;
                // Any other cross section is handled as an ArbitrarySection general section.
                default: kind = "GENERAL"; break;
            }

            if (kind == "GENERAL")
            {
                var arbitrary = (ArbitrarySection)beam.crossSection;
                double[] props = SectionProperties(arbitrary);
                // A general section carries its own stiffness: E in kN/m², and G = E / (2(1+ν)).
                // For example, 210000 MPa with ν 0.3 gives 2.1e8 and about 8.08e7. A missing
                // material gives 0 for both.
                double E = (material?.elastic?.parameters?.youngModulus ?? 0) * KilonewtonPerSquareMetre;
                double nu = material?.elastic?.parameters?.poissonRatio ?? 0;
                inp.AppendLine($"*Beam General Section, elset={elset}, section=GENERAL" + (material != null && material.density > 0 ? ", density=" + Num(material.density * TonnePerKilogram) : ""));
                inp.AppendLine(string.Join(", ", props.Select(Num)));
                // Without a beam axis, a general section writes 0, 0, -1 on its axis line, whereas
                // a standard beam section simply omits that line.
                inp.AppendLine(axis1 == "" ? "0., 0., -1." : axis1);
                inp.AppendLine(Num(E) + ", " + Num(E / (2 * (1 + nu))));
                return;
            }

            inp.AppendLine($"*Beam Section, elset={elset}, material={Label(materialName, "Material")}, temperature=GRADIENTS, section={kind}");
            inp.AppendLine(string.Join(", ", dims.Select(Num)));
            if (axis1 != "") inp.AppendLine(axis1);
        }

        //local 1-axis of a beam (profile x): n1 = n2 x t, with n2 the section orientation (local z of the member, profile y)
        //and t along the member; global X, then Z, stand in for an orientation along the member; "" when not a beam
        private static string Axis1(Element e, Mesh mesh, Section section)
        {
            var beam = section?.section as BeamSectionBody;
            var ends = ElementNodes(e);
            // Only BEAM elements with a beam section and at least two nodes get an axis.
            if (beam == null || e.type != "BEAM" || ends.Count < 2) return "";
            var a = Items(mesh?.nodes).FirstOrDefault(n => n.id == ends[0]);
            var b = Items(mesh?.nodes).FirstOrDefault(n => n.id == ends[ends.Count - 1]);
            if (a == null || b == null) return "";
            // t is the unit vector from the first node to the last; a zero-length element gives
            // null and so "".
            var t = Unit(new[] { b.X - a.X, b.Y - a.Y, b.Z - a.Z });
            // The orientation is used only when it has three components; otherwise (0,0,-1) is
            // used.
            var z = beam.orientation != null && beam.orientation.Count == 3 ? beam.orientation.ToArray() : new[] { 0.0, 0.0, -1.0 };
            // For a member along X with the default orientation, (0,0,-1) × (1,0,0) = (0,-1,0).
            // For a member along Z that cross product vanishes, and X × Z = (0,-1,0) is used
            // instead.
            var n1 = t == null ? null : Unit(Cross(z, t)) ?? Unit(Cross(new[] { 1.0, 0.0, 0.0 }, t)) ?? Unit(Cross(new[] { 0.0, 0.0, 1.0 }, t));
            // Components are rounded to 6 places, and adding 0.0 turns -0 into 0 so the text never
            // shows "-0".
            return n1 == null ? "" : string.Join(", ", n1.Select(c => Num(Math.Round(c, 6) + 0.0)));
        }

        private static double[] Cross(double[] u, double[] v)
        {
            return new[] { u[1] * v[2] - u[2] * v[1], u[2] * v[0] - u[0] * v[2], u[0] * v[1] - u[1] * v[0] };
        }

        private static double[] Unit(double[] v)
        {
            double norm = Math.Sqrt(v[0] * v[0] + v[1] * v[1] + v[2] * v[2]);
            // Vectors shorter than 1e-9 count as zero and give null, which the callers use to
            // detect parallel or degenerate vectors.
            return norm < 1e-9 ? null : new[] { v[0] / norm, v[1] / norm, v[2] / norm };
        }

        //A, I11, I12, I22 about the centroid (x = local 1, y = local 2) and J = A^4 / (4 pi^2 Ip) (Saint-Venant), voids subtracted
        private static double[] SectionProperties(ArbitrarySection section)
        {
            double A = 0, Sx = 0, Sy = 0, Ixx = 0, Iyy = 0, Ixy = 0;
            var rings = new List<List<List<double>>> { section.outerBoundary ?? new List<List<double>>() };
            rings.AddRange(section.innerBoundaries ?? new List<List<List<double>>>());
            for (int r = 0; r < rings.Count; r++)
            {
                // Points with fewer than two coordinates are dropped, and the modulo index closes
                // each ring back to its first point.
                var pts = rings[r].Where(p => p != null && p.Count >= 2).ToList();
                double a = 0, sx = 0, sy = 0, ixx = 0, iyy = 0, ixy = 0;
                for (int k = 0; k < pts.Count; k++)
                {
                    double x0 = pts[k][0], y0 = pts[k][1];
                    double x1 = pts[(k + 1) % pts.Count][0], y1 = pts[(k + 1) % pts.Count][1];
                    // Each edge adds its Green's theorem share of the area, the first moments and
                    // the second moments about the origin; a counter-clockwise ring gives a
                    // positive area.
                    double cross = x0 * y1 - x1 * y0;
                    a += cross / 2;
                    sx += (y0 + y1) * cross / 6;
                    sy += (x0 + x1) * cross / 6;
                    ixx += (y0 * y0 + y0 * y1 + y1 * y1) * cross / 12;
                    iyy += (x0 * x0 + x0 * x1 + x1 * x1) * cross / 12;
                    ixy += (x0 * y1 + 2 * x0 * y0 + 2 * x1 * y1 + x1 * y0) * cross / 24;
                }
                // For example, a clockwise outer ring has a < 0, so the sign -1 turns its sums
                // positive.
                double sign = (a < 0 ? -1 : 1) * (r == 0 ? 1 : -1); //outer boundary adds, voids subtract, whatever the winding
                A += sign * a; Sx += sign * sx; Sy += sign * sy; Ixx += sign * ixx; Iyy += sign * iyy; Ixy += sign * ixy;
            }
            // An empty outline, or a net area that is not positive, returns all zeros.
            if (A <= 0) return new double[] { 0, 0, 0, 0, 0 };
            double xc = Sy / A, yc = Sx / A;
            // The parallel-axis theorem moves the moments to the centroid. For example, a 0.2 ×
            // 0.4 rectangle from the origin has A 0.08, yc 0.2 and Ixx about 0.004267, so I11 =
            // 0.004267 − 0.08·0.04 ≈ 0.001067, which equals b·h³/12.
            double I11 = Ixx - A * yc * yc, I22 = Iyy - A * xc * xc, I12 = Ixy - A * xc * yc;
            // I11 + I22 serves as the polar moment; for the rectangle above, I22 ≈ 0.000267 and J
            // ≈ 7.8e-4.
            double J = Math.Pow(A, 4) / (4 * Math.PI * Math.PI * (I11 + I22));
            return new double[] { A, I11, I12, I22, J };
        }

        //Abaqus element type: BEAM 2 nodes B31, 3 nodes B32; SHELL 3 nodes S3, 4 nodes S4 (R with REDUCED integration)
        private static string ElementType(Element e)
        {
            int nnodes = ElementNodes(e).Count;
            // The R suffix applies only to shells, and beams ignore the integration setting; the
            // node count comes from ElementNodes.
            string reduced = e.integration == "REDUCED" ? "R" : "";
            if (e.type == "BEAM" && nnodes == 2) return "B31";
            if (e.type == "BEAM" && nnodes == 3) return "B32";
            if (e.type == "SHELL" && nnodes == 3) return "S3" + reduced;
            if (e.type == "SHELL" && nnodes == 4) return "S4" + reduced;
            return null;
        }

        private static List<int> ElementNodes(Element e)
        {
            // Uses the element's node list if present, otherwise the first face's node list,
            // otherwise an empty list.
            return e.nodes ?? e.faces?.FirstOrDefault() ?? new List<int>();
        }

        private static List<T> Items<T>(List<T> list) where T : class
        {
            return list == null ? new List<T>() : list.Where(x => x != null).ToList();
        }

        private static List<object>[] Dofs(BoundaryCondition bc)
        {
            return new[] { bc.x, bc.y, bc.z, bc.rx, bc.ry, bc.rz };
        }

        //[restrained, stiffness]: restrained with 0 is fixed, with k an elastic support
        private static bool Restrained(List<object> dof, out double stiffness)
        {
            stiffness = 0;
            if (dof == null || dof.Count == 0) return false;
            // The flag may be a JSON boolean or the string "true" in any letter case; anything
            // else counts as unrestrained.
            bool restrained = dof[0] is bool b ? b : string.Equals(dof[0]?.ToString(), "true", StringComparison.OrdinalIgnoreCase);
            if (dof.Count > 1 && dof[1] != null)
            {
                // Stiffness is parsed with the invariant culture. An unparsable value leaves it at
                // 0 because TryParse sets 0 on failure, so the dof then counts as fixed.
                double.TryParse(Convert.ToString(dof[1], CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out stiffness);
            }
            return restrained;
        }

        private static bool Fixed(List<object> dof)
        {
            double k;
            // For example, [true] or [true, 0] is fixed, [true, 500] is a spring, and [false, …]
            // is free.
            return Restrained(dof, out k) && k == 0;
        }

        //instances a load or boundary condition applies to (all when it names none), and those of them with the (non-empty) set
        private static IEnumerable<Instance> TargetsOf(List<string> ids, List<Instance> instances)
        {
            if (ids == null || ids.Count == 0) return instances;
            // A listed id matches either an instance id or an instance name.
            return instances.Where(i => ids.Contains(i.id) || ids.Contains(i.name));
        }

        private static IEnumerable<Instance> NodeTargets(List<string> ids, List<Instance> instances, string nset)
        {
            return TargetsOf(ids, instances).Where(i => Items(i.nsets).Any(s => s.name == nset && s.nodeIDs != null && s.nodeIDs.Count > 0));
        }

        private static IEnumerable<Instance> ElementTargets(List<string> ids, List<Instance> instances, string elset)
        {
            return TargetsOf(ids, instances).Where(i => Items(i.elsets).Any(s => s.name == elset && s.elementIDs != null && s.elementIDs.Count > 0));
        }

        //a set keyword and its ids, 16 a line (nothing when it has none)
        private static void AppendIds(StringBuilder inp, string keyword, IEnumerable<int> ids)
        {
            // Duplicates are removed in first-seen order, e.g. 20 ids are written as a line of 16
            // and a line of 4.
            var list = ids.Distinct().ToList();
            if (list.Count > 0) inp.AppendLine(keyword);
            for (int k = 0; k < list.Count; k += 16)
            {
                inp.AppendLine(string.Join(", ", list.Skip(k).Take(16)));
            }
        }

        //Abaqus label: letters, digits, '_' and '-', starting with a letter, at most 80 characters
        private static string Label(string name, string fallback)
        {
            if (string.IsNullOrWhiteSpace(name)) return fallback;
            var label = new StringBuilder();
            foreach (char c in name.Trim())
            {
                // Non-ASCII letters and any other characters become '_', e.g. "Beam 1/A" becomes
                // "Beam_1_A".
                label.Append((c < 128 && char.IsLetterOrDigit(c)) || c == '_' || c == '-' ? c : '_');
            }
            // A label that does not start with a letter gets the fallback's first letter in front,
            // e.g. "1st" with fallback "Nset" becomes "N1st".
            if (!char.IsLetter(label[0])) label.Insert(0, fallback[0]);
            return label.Length > 80 ? label.ToString(0, 80) : label.ToString();
        }

        private static string Num(double value)
        {
            // G15 with the invariant culture writes up to 15 significant digits with a '.'
            // separator. A '.' is appended to plain integers, e.g. 3 becomes "3.". Text that
            // already has a '.', an exponent, NaN or Infinity is left unchanged.
            string s = value.ToString("G15", CultureInfo.InvariantCulture);
            return s.IndexOfAny(new[] { '.', 'E', 'N', 'I' }) < 0 ? s + "." : s;
        }
    }

    //Reads Section, BeamSectionBody and Load, whose bodies are chosen by their type fields
    internal class OSAMConverter : JsonConverter
    {
        /// <summary>
        /// The lookups ignore case, so "beam section" matches as well.
        /// </summary>
        private static readonly Dictionary<string, Type> SectionBodies = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "BEAM SECTION", typeof(BeamSectionBody) },
            { "SHELL SECTION", typeof(ShellSectionBody) },
        };

        private static readonly Dictionary<string, Type> CrossSections = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "RECT", typeof(RectSection) },
            { "I", typeof(ISection) },
            { "CIRC", typeof(CircSection) },
            { "L", typeof(LSection) },
            { "BOX", typeof(BoxSection) },
            { "PIPE", typeof(PipeSection) },
            { "ARBITRARY", typeof(ArbitrarySection) },
        };

        private static readonly Dictionary<string, Type> LoadBodies = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "POINT_LOAD", typeof(NodalLoadBody) },
            { "DISTRIBUTED_LOAD", typeof(DistributedLoadBody) },
            { "SURFACE_LOAD", typeof(SurfaceLoadBody) },
        };

        /// <summary>
        /// The converter only reads; when writing, the serializer uses its default handling for
        /// these types.
        /// </summary>
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Section) || objectType == typeof(BeamSectionBody) || objectType == typeof(Load);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null gives a null object rather than an error.
            if (reader.TokenType == JsonToken.Null) return null;
            if (reader.TokenType != JsonToken.StartObject)
            {
                throw new JsonSerializationException($"{objectType.Name} must be an object, found {reader.TokenType}");
            }
            // The whole object is loaded first, so the type field can be read wherever it appears
            // in the JSON.
            var jo = JObject.Load(reader);
            try
            {
                if (objectType == typeof(Section))
                {
                    string type = Get<string>(jo, "type", serializer);
                    return new Section(Get<string>(jo, "id", serializer), Get<string>(jo, "name", serializer), type, Get<string>(jo, "material", serializer),
                        (SectionBody)Body(jo, "section", SectionBodies, type, serializer));
                }
                if (objectType == typeof(BeamSectionBody))
                {
                    string sectionType = Get<string>(jo, "sectionType", serializer);
                    return new BeamSectionBody(sectionType, Get<List<double>>(jo, "orientation", serializer),
                        (CrossSection)Body(jo, "crossSection", CrossSections, sectionType, serializer));
                }
                // Any other requested type is read as a Load, because CanConvert admits only these
                // three types.
                string loadType = Get<string>(jo, "type", serializer);
                return new Load(Get<string>(jo, "id", serializer), loadType, Get<string>(jo, "caseName", serializer), Get<List<string>>(jo, "instances", serializer),
                    (LoadBody)Body(jo, "body", LoadBodies, loadType, serializer));
            }
            catch (Exception ex) when (!(ex is JsonException))
            {
                // Exceptions that are not JSON exceptions are wrapped in
                // JsonSerializationException with the type name, so a caller catching
                // JsonException also sees them.
                throw new JsonSerializationException($"Invalid {objectType.Name}: {ex.Message}", ex);
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        private static T Get<T>(JObject jo, string name, JsonSerializer serializer)
        {
            var token = jo.GetValue(name, StringComparison.OrdinalIgnoreCase);
            // Property names match ignoring case, and a missing or null property gives default(T),
            // i.e. null for strings and lists.
            return token == null || token.Type == JTokenType.Null ? default(T) : token.ToObject<T>(serializer);
        }

        //the body as the class its type field names
        private static object Body(JObject jo, string name, Dictionary<string, Type> kinds, string type, JsonSerializer serializer)
        {
            var token = jo.GetValue(name, StringComparison.OrdinalIgnoreCase);
            if (token == null || token.Type == JTokenType.Null) return null;
            Type kind;
            // A body that is present but has a missing or unmapped type field throws, while a
            // missing body gives null whatever the type.
            if (type == null || !kinds.TryGetValue(type, out kind))
            {
                throw new JsonSerializationException($"Unknown type '{type}' for '{name}'");
            }
            // The body is read with the same serializer, so a nested BeamSectionBody passes back
            // through this converter to pick its cross section.
            return token.ToObject(kind, serializer);
        }
    }
}
