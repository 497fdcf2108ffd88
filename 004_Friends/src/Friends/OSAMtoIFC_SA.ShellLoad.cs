/*
 * Builds IFC4 structural planar loads for shell members and gives the Grasshopper component its
 * identity and icon. CreateShellLoad makes a constant planar action in global coordinates and sets
 * one force component from a direction code. It then links the action to the surface member whose
 * Name is the shell id and adds it to the given load group.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Xbim.Common;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.ProductExtension;
using Xbim.Ifc4.PropertyResource;
using Xbim.Ifc4;
using Xbim.Ifc;
using Xbim.Ifc4.CostResource;
using Xbim.Ifc4.ExternalReferenceResource;
using Xbim.Ifc4.GeometricConstraintResource;
using Xbim.Ifc4.GeometricModelResource;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MaterialResource;
using Xbim.Ifc4.MeasureResource;

using Xbim.Ifc4.QuantityResource;
using Xbim.Ifc4.RepresentationResource;
using Xbim.Ifc4.StructuralAnalysisDomain;
using Xbim.Ifc4.StructuralElementsDomain;
using Xbim.Ifc4.StructuralLoadResource;
using Xbim.Ifc4.TopologyResource;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Data;
using System.Linq;
using GH_IO.Types;
using Rhino.Geometry;
using Newtonsoft.Json;
using MatchFEM.Licensing;
using Rhino;
using Grasshopper;

namespace Friends
{
    public partial class OSAMtoIFC_SA : MatchFEMBaseComponent
    {
        /// <summary>
        /// Grasshopper uses this fixed Guid to identify the component type, so it must stay the
        /// same from build to build.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("19D052E1-9402-474E-BC7E-F79304797CB7"); }

        }



        /// <summary>
        /// Each call adds three new instances to the model: the action, its force and the
        /// relationship. The caller must have an open transaction on the model.
        /// </summary>
        private static IfcStructuralPlanarAction CreateShellLoad(IfcStore model, int shellID,IfcRelAssignsToGroup LGroup,string LoadDir,double LoadValue)
        {
            // Create IfcStructuralAction for the shell
            IfcStructuralPlanarAction loadAction = model.Instances.New<IfcStructuralPlanarAction>();
            loadAction.GlobalOrLocal = IfcGlobalOrLocalEnum.GLOBAL_COORDS;
            loadAction.ProjectedOrTrue = IfcProjectedOrTrueLengthEnum.TRUE_LENGTH;

            loadAction.PredefinedType = IfcStructuralSurfaceActivityTypeEnum.CONST;


            IfcStructuralLoadPlanarForce plnrForce = model.Instances.New<IfcStructuralLoadPlanarForce>();
            // The direction match is exact and case-sensitive. Any other code leaves every force
            // component unset. For example, "PZ" with -2.5 sets only PlanarForceZ to -2.5.
            if (LoadDir=="PX")
            {
                plnrForce.PlanarForceX = new IfcPlanarForceMeasure(LoadValue);
            }
            else if (LoadDir=="PY")
            {
               plnrForce.PlanarForceY = new IfcPlanarForceMeasure(LoadValue); 
            }
            else if(LoadDir=="PZ")
            {
               plnrForce.PlanarForceZ = new IfcPlanarForceMeasure(LoadValue); 
            }


            loadAction.AppliedLoad = plnrForce;

            // Create the relationship
            IfcRelConnectsStructuralActivity shellLoadRelationship = model.Instances.New<IfcRelConnectsStructuralActivity>();
            shellLoadRelationship.RelatedStructuralActivity = loadAction;
            // A member matches by the shell id as text, so shellID 7 matches Name "7". If no
            // member has that name, FirstOrDefault gives null.
            shellLoadRelationship.RelatingElement = model.Instances.FirstOrDefault<IfcStructuralSurfaceMember>(d => d.Name == shellID.ToString());
            // Adding the action to the group's RelatedObjects places it in that load group.
            LGroup.RelatedObjects.Add(loadAction);
            
            return loadAction;
        }

        protected override Bitmap Icon
        {
            get { return Properties.Resources.osam2ifc; }
        }

    }
}
