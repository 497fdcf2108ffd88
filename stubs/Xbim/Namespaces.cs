// Part of the stand-in for the Xbim IFC toolkit: namespaces the plug-in's files import that hold no class yet.
// Each gets an internal placeholder so that its `using` resolves; remove a line once the namespace has a real type.
namespace Xbim.Common.Geometry { internal static class NamespacePlaceholder { } }
namespace Xbim.IO.Xml.BsConf { internal static class NamespacePlaceholder { } }
namespace Xbim.Ifc4x3.SharedBldgServiceElements { internal static class NamespacePlaceholder { } }
namespace Xbim.Ifc4x3.SharedFacilitiesElements { internal static class NamespacePlaceholder { } }
namespace Xbim.Ifc4.SharedBldgElements { internal static class NamespacePlaceholder { } }
namespace Xbim.Ifc4.PresentationResource { internal static class NamespacePlaceholder { } }
namespace Xbim.Ifc4.PresentationDefinitionResource { internal static class NamespacePlaceholder { } }
namespace Xbim.Ifc4.PresentationAppearanceResource { internal static class NamespacePlaceholder { } }
namespace Xbim.Ifc4.ExternalReferenceResource { internal static class NamespacePlaceholder { } }
namespace Xbim.Ifc4.CostResource { internal static class NamespacePlaceholder { } }
namespace Xbim.Ifc4.QuantityResource { internal static class NamespacePlaceholder { } }
namespace Xbim.Ifc4.StructuralElementsDomain { internal static class NamespacePlaceholder { } }
namespace Xbim.Ifc4.PresentationOrganizationResource { internal static class NamespacePlaceholder { } }
