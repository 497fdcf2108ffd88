//Namespaces the 004 files import (Friends.cs: using IFC; Components/OSAMtoIFC_SA.cs: using IfcBIMclass;) and nothing else defines;
//no type of them is used, so they stay empty.
namespace IFC
{
}

namespace IfcBIMclass
{
}
