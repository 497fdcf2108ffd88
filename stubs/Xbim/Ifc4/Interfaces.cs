// Part of the stand-in for the Xbim IFC toolkit: Xbim.Ifc4.Interfaces, home of the IFC4 enums and of IIfcOwnerHistory.
using Xbim.Common;

namespace Xbim.Ifc4.Interfaces
{
    /// <summary>Implemented by the IfcOwnerHistory of both schemas; the type of IfcStore's owner-history fields.</summary>
    public interface IIfcOwnerHistory : IPersistEntity { }

    public enum IfcChangeActionEnum { NOCHANGE, MODIFIED, ADDED, DELETED, NOTDEFINED }

    public enum IfcStateEnum { READWRITE, READONLY, LOCKED, READWRITELOCKED, READONLYLOCKED }
}
