// Part of the stand-in for the Xbim IFC toolkit: IFC4.3 ActorResource (the people and organisations of the owner history).
using Xbim.Common;
using Xbim.Ifc4x3.MeasureResource;

namespace Xbim.Ifc4x3.ActorResource
{
    public class IfcPerson : PersistEntity
    {
        public IfcIdentifier? Identification { get; set; }
        public IfcLabel? FamilyName { get; set; }
        public IfcLabel? GivenName { get; set; }
        public IOptionalItemSet<IfcLabel> MiddleNames { get; } = new ItemSet<IfcLabel>();
        public IOptionalItemSet<IfcLabel> PrefixTitles { get; } = new ItemSet<IfcLabel>();
        public IOptionalItemSet<IfcLabel> SuffixTitles { get; } = new ItemSet<IfcLabel>();
        public IOptionalItemSet<IfcActorRole> Roles { get; } = new ItemSet<IfcActorRole>();
        public IOptionalItemSet<IfcAddress> Addresses { get; } = new ItemSet<IfcAddress>();
    }

    public class IfcOrganization : PersistEntity
    {
        public IfcIdentifier? Identification { get; set; }
        public IfcLabel Name { get; set; }
        public IfcText? Description { get; set; }
        public IOptionalItemSet<IfcActorRole> Roles { get; } = new ItemSet<IfcActorRole>();
        public IOptionalItemSet<IfcAddress> Addresses { get; } = new ItemSet<IfcAddress>();
    }

    public class IfcPersonAndOrganization : PersistEntity
    {
        public IfcPerson ThePerson { get; set; }
        public IfcOrganization TheOrganization { get; set; }
        public IOptionalItemSet<IfcActorRole> Roles { get; } = new ItemSet<IfcActorRole>();
    }

    /// <summary>Element type of the Roles sets; its attributes (Role, UserDefinedRole, Description) are not written yet: nobody sets them.</summary>
    public class IfcActorRole : PersistEntity { }

    /// <summary>Element type of the Addresses sets; its attributes and subtypes are not written yet: nobody sets them.</summary>
    public abstract class IfcAddress : PersistEntity { }
}
