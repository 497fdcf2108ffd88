/*
 * Builds one IFC surface style from a System.Drawing.Color and attaches it to the elements and
 * materials found in a mixed entity list. The colour becomes an IfcColourRgb inside a shading
 * whose transparency is taken from the alpha channel, and that shading is wrapped in a two-sided
 * IfcSurfaceStyle. Each element gets one IfcStyledItem per representation item. All materials in
 * the list share a single styled item inside one IfcStyledRepresentation, and each material is
 * linked to it through its own IfcMaterialDefinitionRepresentation. Entities of any other type are
 * ignored.
 */
using Xbim.Ifc;
using Xbim.Ifc4x3.ProductExtension;
using Xbim.Ifc4x3.RepresentationResource;
using Xbim.Ifc4x3.PresentationAppearanceResource;
using Xbim.Ifc4x3.MaterialResource;
using System.Collections.Generic;
using System.Linq;

namespace Models
{
    public partial class ColorStyle
    {
        /// <summary>
        /// Creates a surface style with the color (transparency from its alpha) and assigns it to the representation items
        /// of the IfcElements, or to the IfcMaterials through a styled material representation
        /// </summary>
        private static void CreateColorStyle(IfcStore model, string name, System.Drawing.Color color, List<object> entities)
        {
            var colour = model.Instances.New<IfcColourRgb>(c =>
            {
                c.Name = name;
                // Channels are scaled from 0–255 bytes to the 0–1 range used by IfcColourRgb, e.g.
                // R 128 gives about 0.502.
                c.Red = color.R / 255.0;
                c.Green = color.G / 255.0;
                c.Blue = color.B / 255.0;
            });
            var shading = model.Instances.New<IfcSurfaceStyleShading>(s =>
            {
                s.SurfaceColour = colour;
                // Alpha is inverted because an IFC transparency of 0 means opaque: A 255 gives 0,
                // A 0 gives 1, and A 128 gives about 0.498.
                s.Transparency = 1 - color.A / 255.0;
            });
            var surfaceStyle = model.Instances.New<IfcSurfaceStyle>(s =>
            {
                s.Name = name;
                // BOTH applies the style to the front and back faces alike.
                s.Side = IfcSurfaceSide.BOTH;
                s.Styles.Add(shading);
            });

            // IfcElements: style each item of their representations
            foreach (var element in entities.OfType<IfcElement>())
            {
                // Elements without a product representation get no styled item and are skipped.
                if (element.Representation == null) continue;
                foreach (var representation in element.Representation.Representations)
                    foreach (var item in representation.Items)
                        model.Instances.New<IfcStyledItem>(s =>
                        {
                            s.Name = name;
                            s.Item = item;
                            s.Styles.Add(surfaceStyle);
                        });
            }

            // IfcMaterials: a styled representation of the material
            var materials = entities.OfType<IfcMaterial>().ToList();
            // With no materials in the list, no styled item or styled representation is created
            // for materials.
            if (materials.Count == 0) return;

            var styledItem = model.Instances.New<IfcStyledItem>(s =>
            {
                s.Name = name;
                s.Styles.Add(surfaceStyle);
            });
            var styledRepresentation = model.Instances.New<IfcStyledRepresentation>(r =>
            {
                // Uses the first geometric representation context in the model, or null when the
                // model has none.
                r.ContextOfItems = model.Instances.FirstOrDefault<IfcGeometricRepresentationContext>();
                r.Items.Add(styledItem);
            });
            foreach (var material in materials)
            {
                // Each material gets its own definition representation, but all of them point to
                // the same styled representation.
                model.Instances.New<IfcMaterialDefinitionRepresentation>(r =>
                {
                    r.RepresentedMaterial = material;
                    r.Representations.Add(styledRepresentation);
                });
            }
        }
    }
}
