// Part of the stand-in for the Xbim IFC toolkit: IFC4 RepresentationResource (so far the abstract bases IfcProduct needs).
using Xbim.Common;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.MeasureResource;

namespace Xbim.Ifc4.RepresentationResource
{
    public abstract class IfcRepresentationContext : PersistEntity
    {
        public IfcLabel? ContextIdentifier { get; set; }
        public IfcLabel? ContextType { get; set; }
    }

    public abstract class IfcRepresentation : PersistEntity
    {
        public IfcRepresentationContext ContextOfItems { get; set; }
        public IfcLabel? RepresentationIdentifier { get; set; }
        public IfcLabel? RepresentationType { get; set; }
        public IItemSet<IfcRepresentationItem> Items { get; } = new ItemSet<IfcRepresentationItem>();
    }

    public abstract class IfcProductRepresentation : PersistEntity
    {
        public IfcLabel? Name { get; set; }
        public IfcText? Description { get; set; }
        public IItemSet<IfcRepresentation> Representations { get; } = new ItemSet<IfcRepresentation>();
    }
}
