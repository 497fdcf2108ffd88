// Part of the stand-in for the Xbim IFC toolkit: IFC4.3 PresentationAppearanceResource (colours, surface styles, styled items).
using Xbim.Common;
using Xbim.Ifc4x3.GeometryResource;
using Xbim.Ifc4x3.MeasureResource;

namespace Xbim.Ifc4x3.PresentationAppearanceResource
{
    public enum IfcSurfaceSide { POSITIVE, NEGATIVE, BOTH }

    /// <summary>Select of IfcSurfaceStyle.Styles: IfcSurfaceStyleShading (the other members are not written yet: nobody makes one).</summary>
    public interface IfcSurfaceStyleElementSelect { }

    public abstract class IfcPresentationItem : PersistEntity { }

    public abstract class IfcColourSpecification : IfcPresentationItem
    {
        public IfcLabel? Name { get; set; }
    }

    public class IfcColourRgb : IfcColourSpecification
    {
        public IfcNormalisedRatioMeasure Red { get; set; }
        public IfcNormalisedRatioMeasure Green { get; set; }
        public IfcNormalisedRatioMeasure Blue { get; set; }
    }

    public class IfcSurfaceStyleShading : IfcPresentationItem, IfcSurfaceStyleElementSelect
    {
        public IfcColourRgb SurfaceColour { get; set; }
        public IfcNormalisedRatioMeasure? Transparency { get; set; }
    }

    public abstract class IfcPresentationStyle : PersistEntity
    {
        public IfcLabel? Name { get; set; }
    }

    public class IfcSurfaceStyle : IfcPresentationStyle
    {
        public IfcSurfaceSide Side { get; set; }
        public IItemSet<IfcSurfaceStyleElementSelect> Styles { get; } = new ItemSet<IfcSurfaceStyleElementSelect>();
    }

    /// <summary>In IFC4.3 Styles holds presentation styles (the IFC4 style assignments are gone).</summary>
    public class IfcStyledItem : IfcRepresentationItem
    {
        public IfcRepresentationItem Item { get; set; }
        public IItemSet<IfcPresentationStyle> Styles { get; } = new ItemSet<IfcPresentationStyle>();
        public IfcLabel? Name { get; set; }
    }
}
