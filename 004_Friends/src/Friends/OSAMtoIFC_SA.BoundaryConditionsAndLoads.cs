/*
 * Builds the boundary-condition and load part of an IFC4 structural analysis model inside an xBIM
 * IfcStore, taking plain strings and numbers as input. CreateBC turns six per-axis support codes
 * into a boundary node condition and attaches it to a point connection. CreateLoadCaseGroup makes
 * a load case and a load group and returns an empty grouping relation. CreateNodalLoad and
 * CreateFrameLoad then add their actions to that relation. Point connections and curve members are
 * found by their Name, so they must already be in the model before these methods run.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Friends;
using System;
using System.Linq;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;
using MatchFEM.Licensing;
using System.Resources;

using Xbim.Ifc;
using Xbim.Common;
using Xbim.Common.Step21;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.ActorResource;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.ExternalReferenceResource;
using Xbim.Ifc4.QuantityResource;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.RepresentationResource;
using Xbim.Ifc4.ProductExtension;
using Xbim.Ifc4.MaterialResource;
using Xbim.Ifc4.StructuralAnalysisDomain;
using Xbim.Ifc4.GeometricConstraintResource;
using Xbim.Ifc4.GeometricModelResource;
using Xbim.Ifc4.TopologyResource;
using Xbim.Ifc4.StructuralLoadResource;
using Xbim.Ifc4.SharedBldgElements;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace Friends
{
  public partial class OSAMtoIFC_SA : MatchFEMBaseComponent
  {
    /// <summary>
    /// Each of the six codes is read the same way, and the comparison is case-sensitive. "RIGID"
    /// gives IfcBoolean(true), "FREE" gives IfcBoolean(false), and a parsable number becomes a
    /// linear or rotational stiffness measure, so "2500" gives a stiffness of 2500. Any other
    /// string leaves that axis unset. The condition is also written onto the first point connection
    /// whose Name equals nodeID, so calling this twice for one node replaces the earlier condition
    /// on it.
    /// </summary>
    static private Xbim.Ifc4.StructuralLoadResource.IfcBoundaryNodeCondition CreateBC(IfcStore model, string nodeID, string Tx, string Ty, string Tz, string Rx, string Ry, string Rz)
    {

      // Shared scratch value for all six TryParse calls; each axis overwrites it before using it.
      double nT;
      IfcBoundaryNodeCondition nodalBC = model.Instances.New<IfcBoundaryNodeCondition>();
      if (Tx == "RIGID")
      {
        nodalBC.TranslationalStiffnessX = new IfcBoolean(true);
      }
      else if (Tx == "FREE")
      {
        nodalBC.TranslationalStiffnessX = new IfcBoolean(false);
      }
      else if (double.TryParse(Tx, out nT))
      {
        nodalBC.TranslationalStiffnessX = new IfcLinearStiffnessMeasure(nT);
      }
      

      if (Ty == "RIGID")
      {
        nodalBC.TranslationalStiffnessY = new IfcBoolean(true);
      }
      else if (Ty == "FREE")
      {
        nodalBC.TranslationalStiffnessY = new IfcBoolean(false);
      }
      else if (double.TryParse(Ty, out nT))
      {
        nodalBC.TranslationalStiffnessY = new IfcLinearStiffnessMeasure(nT);
      }

      if (Tz == "RIGID")
      {
        nodalBC.TranslationalStiffnessZ = new IfcBoolean(true);
      }
      else if (Tz == "FREE")
      {
        nodalBC.TranslationalStiffnessZ = new IfcBoolean(false);
      }
      else if (double.TryParse(Tz, out nT))
      {
        nodalBC.TranslationalStiffnessZ = new IfcLinearStiffnessMeasure(nT);
      }

      if (Rx == "RIGID")
      {
        nodalBC.RotationalStiffnessX = new IfcBoolean(true);
      }
      else if (Rx == "FREE")
      {
        nodalBC.RotationalStiffnessX = new IfcBoolean(false);
      }
      else if (double.TryParse(Rx, out nT))
      {
        nodalBC.RotationalStiffnessX = new IfcRotationalStiffnessMeasure(nT);
      }

      if (Ry == "RIGID")
      {
        nodalBC.RotationalStiffnessY = new IfcBoolean(true);
      }
      else if (Ry == "FREE")
      {
        nodalBC.RotationalStiffnessY = new IfcBoolean(false);
      }
      else if (double.TryParse(Ry, out nT))
      {
        nodalBC.RotationalStiffnessY = new IfcRotationalStiffnessMeasure(nT);
      }

      if (Rz == "RIGID")
      {
        nodalBC.RotationalStiffnessZ = new IfcBoolean(true);
      }
      else if (Rz == "FREE")
      {
        nodalBC.RotationalStiffnessZ = new IfcBoolean(false);
      }
      else if (double.TryParse(Rz, out nT))
      {
        nodalBC.RotationalStiffnessZ = new IfcRotationalStiffnessMeasure(nT);
      }

      //ASSIGN PointConnection
      model.Instances.Where<IfcStructuralPointConnection>(d => d.Name == nodeID).FirstOrDefault().AppliedCondition = nodalBC;

      return nodalBC;
    }

    /// <summary>
    /// Produces two entities named LName: a LOAD_CASE and a LOAD_GROUP. The case groups the load
    /// group through one relation. The method returns a second relation whose RelatingGroup is the
    /// load group and whose members start empty, and nodal and frame loads are added to it later.
    /// </summary>
    static private IfcRelAssignsToGroup CreateLoadCaseGroup(IfcStore model, string LName, string LType)
    {
      IfcStructuralLoadCase SLoadCase = model.Instances.New<IfcStructuralLoadCase>();
      SLoadCase.Name = LName;
      SLoadCase.PredefinedType = IfcLoadGroupTypeEnum.LOAD_CASE;

      IfcStructuralLoadGroup SLoadGroup = model.Instances.New<IfcStructuralLoadGroup>();
      SLoadGroup.Name = LName;
      SLoadGroup.PredefinedType = IfcLoadGroupTypeEnum.LOAD_GROUP;

      // These are separate ifs, not else-ifs, but each one tests a distinct string and the last
      // one excludes all seven codes. So for any LType exactly one branch runs and adds exactly
      // three self-weight coefficients.
      if (LType == "DEAD")
      {
        SLoadCase.ActionType = IfcActionTypeEnum.PERMANENT_G;
        SLoadCase.ActionSource = IfcActionSourceTypeEnum.DEAD_LOAD_G;
        SLoadCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
        SLoadCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
        SLoadCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
        SLoadGroup.ActionType = IfcActionTypeEnum.PERMANENT_G;
        SLoadGroup.ActionSource = IfcActionSourceTypeEnum.DEAD_LOAD_G;
      }
      if (LType == "DEAD+SW")
      {
        SLoadCase.ActionType = IfcActionTypeEnum.PERMANENT_G;
        SLoadCase.ActionSource = IfcActionSourceTypeEnum.DEAD_LOAD_G;
        SLoadCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
        SLoadCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
        // DEAD+SW is the only type with a nonzero coefficient: (0, 0, -1), which is self-weight
        // scaled by -1 along global Z. DEAD with the same sources gives (0, 0, 0).
        SLoadCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(-1));
        SLoadGroup.ActionType = IfcActionTypeEnum.PERMANENT_G;
        SLoadGroup.ActionSource = IfcActionSourceTypeEnum.DEAD_LOAD_G;
      }
      if (LType == "PRESTRESSING")
      {
        SLoadCase.ActionType = IfcActionTypeEnum.PERMANENT_G;
        SLoadCase.ActionSource = IfcActionSourceTypeEnum.PRESTRESSING_P;
        SLoadCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
        SLoadCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
        SLoadCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
        SLoadGroup.ActionType = IfcActionTypeEnum.PERMANENT_G;
        SLoadGroup.ActionSource = IfcActionSourceTypeEnum.PRESTRESSING_P;
      }
      if (LType == "LIVE")
      {
        SLoadCase.ActionType = IfcActionTypeEnum.VARIABLE_Q;
        SLoadCase.ActionSource = IfcActionSourceTypeEnum.LIVE_LOAD_Q;
        SLoadCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
        SLoadCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
        SLoadCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
        SLoadGroup.ActionType = IfcActionTypeEnum.VARIABLE_Q;
        SLoadGroup.ActionSource = IfcActionSourceTypeEnum.LIVE_LOAD_Q;
      }
      if (LType == "WIND")
      {
        SLoadCase.ActionType = IfcActionTypeEnum.VARIABLE_Q;
        SLoadCase.ActionSource = IfcActionSourceTypeEnum.WIND_W;
        SLoadCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
        SLoadCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
        SLoadCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
        SLoadGroup.ActionType = IfcActionTypeEnum.VARIABLE_Q;
        SLoadGroup.ActionSource = IfcActionSourceTypeEnum.WIND_W;
      }
      if (LType == "SNOW")
      {
        SLoadCase.ActionType = IfcActionTypeEnum.VARIABLE_Q;
        SLoadCase.ActionSource = IfcActionSourceTypeEnum.SNOW_S;
        SLoadCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
        SLoadCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
        SLoadCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
        SLoadGroup.ActionType = IfcActionTypeEnum.VARIABLE_Q;
        SLoadGroup.ActionSource = IfcActionSourceTypeEnum.SNOW_S;
      }
      if (LType == "EARTHQUAKE")
      {
        SLoadCase.ActionType = IfcActionTypeEnum.EXTRAORDINARY_A;
        SLoadCase.ActionSource = IfcActionSourceTypeEnum.EARTHQUAKE_E;
        SLoadCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
        SLoadCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
        SLoadCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
        SLoadGroup.ActionType = IfcActionTypeEnum.EXTRAORDINARY_A;
        SLoadGroup.ActionSource = IfcActionSourceTypeEnum.EARTHQUAKE_E;
      }
      // Any unrecognised or differently cased type, for example "dead", falls here and gets
      // NOTDEFINED action type and source with zero self-weight.
      if (!(LType == "DEAD" || LType == "DEAD+SW" || LType == "PRESTRESSING" || LType == "LIVE" || LType == "WIND" || LType == "SNOW" || LType == "EARTHQUAKE"))
      {
        SLoadCase.ActionType = IfcActionTypeEnum.NOTDEFINED;
        SLoadCase.ActionSource = IfcActionSourceTypeEnum.NOTDEFINED;
        SLoadCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
        SLoadCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
        SLoadCase.SelfWeightCoefficients.Add(new IfcRatioMeasure(0));
        SLoadGroup.ActionType = IfcActionTypeEnum.NOTDEFINED;
        SLoadGroup.ActionSource = IfcActionSourceTypeEnum.NOTDEFINED;
      }

      // This case-to-group relation is not returned, but it is kept as an instance in the model.
      IfcRelAssignsToGroup groupToCase = model.Instances.New<IfcRelAssignsToGroup>();
      groupToCase.RelatingGroup = SLoadCase;
      groupToCase.RelatedObjects.Add(SLoadGroup);
      IfcRelAssignsToGroup LGroup = model.Instances.New<IfcRelAssignsToGroup>();
      LGroup.RelatingGroup = SLoadGroup;

      return LGroup;
    }

    /// <summary>
    /// Creates a single concentrated force and moment in global coordinates. It links the load to
    /// the point connection named nodeID and adds it to the given load group relation.
    /// </summary>
    static private IfcStructuralPointAction CreateNodalLoad(IfcStore model, string nodeID, IfcRelAssignsToGroup LGroup, double Fx, double Fy, double Fz, double Mx, double My, double Mz)
    {
      IfcStructuralPointAction curLoad = model.Instances.New<IfcStructuralPointAction>();
      curLoad.GlobalOrLocal = IfcGlobalOrLocalEnum.GLOBAL_COORDS;
      IfcStructuralLoadSingleForce SLSF = model.Instances.New<IfcStructuralLoadSingleForce>();
      // Zero components are left unset rather than stored as 0, so Fz = -10 with everything else 0
      // writes only ForceZ.
      if (Fx != 0)
        SLSF.ForceX = Fx;
      if (Fy != 0)
        SLSF.ForceY = Fy;
      if (Fz != 0)
        SLSF.ForceZ = Fz;
      if (Mx != 0)
        SLSF.MomentX = Mx;
      if (My != 0)
        SLSF.MomentY = My;
      if (Mz != 0)
        SLSF.MomentZ = Mz;
      curLoad.AppliedLoad = SLSF;

      var loadRelationship = model.Instances.New<IfcRelConnectsStructuralActivity>();
      loadRelationship.RelatedStructuralActivity = curLoad;
      // FirstOrDefault takes the first connection with a matching Name if several share it.
      var point = model.Instances.Where<IfcStructuralPointConnection>(d => d.Name == nodeID).FirstOrDefault();
      loadRelationship.RelatingElement = point;

      LGroup.RelatedObjects.Add(curLoad);//ASSIGN TO GROUP

      return curLoad;
    }

    /// <summary>
    /// loadDir picks exactly one of the six linear force or moment components, using a
    /// case-sensitive match. Any other code returns a load with every component unset.
    /// </summary>
    static private IfcStructuralLoadLinearForce CreateFrameLinearForce(IfcStore model, string loadDir, double value)
    {
      IfcStructuralLoadLinearForce slf = model.Instances.New<IfcStructuralLoadLinearForce>();
      if (loadDir == "FX")
        slf.LinearForceX = value;
      else if (loadDir == "FY")
        slf.LinearForceY = value;
      else if (loadDir == "FZ")
        slf.LinearForceZ = value;
      else if (loadDir == "MX")
        slf.LinearMomentX = value;
      else if (loadDir == "MY")
        slf.LinearMomentY = value;
      else if (loadDir == "MZ")
        slf.LinearMomentZ = value;

      return slf;
    }

    /// <summary>
    /// Chooses between a uniform load over the whole member and a linearly varying load between X1
    /// and X2. In both cases the action uses global coordinates and true length, and it is tied to
    /// the curve member whose Name is frameID written as a string.
    /// </summary>
    static private IfcStructuralCurveAction CreateFrameLoad(IfcStore model, int frameID, IfcRelAssignsToGroup LGroup, string LoadDir, double X1, double X2, double W1, double W2, double length)
    {
      IfcStructuralCurveAction curLoad;
      // a constant action covers the whole member; a part of it takes the load configuration at X1 and X2
      if (X1 == 0 && X2 == length && Math.Abs(W1 - W2) <= Math.Max(Math.Abs(W1), Math.Abs(W2)) * FrameLoadUniformRelTol + FrameLoadUniformAbsTol)
      {
        IfcStructuralLinearAction slla = model.Instances.New<IfcStructuralLinearAction>();
        slla.PredefinedType = IfcStructuralCurveActivityTypeEnum.CONST;
        IfcStructuralLoadLinearForce slf = CreateFrameLinearForce(model, LoadDir, W1);
        slla.AppliedLoad = slf;
        curLoad = slla;
      }
      else
      {
        // Example: X1 = 1, X2 = 4, W1 = -2 and W2 = -3 on a 6-long member gives a LINEAR action.
        // Its configuration holds two linear forces, one for each end value.
        IfcStructuralCurveAction sca = model.Instances.New<IfcStructuralCurveAction>();
        sca.PredefinedType = IfcStructuralCurveActivityTypeEnum.LINEAR;
        IfcStructuralLoadLinearForce slf1 = CreateFrameLinearForce(model, LoadDir, W1);
        IfcStructuralLoadLinearForce slf2 = CreateFrameLinearForce(model, LoadDir, W2);
        IfcStructuralLoadConfiguration slc = model.Instances.New<IfcStructuralLoadConfiguration>();
        slc.Values.Add(slf1);
        slc.Values.Add(slf2);
        // Locations keeps one inner list per entry of Values, in the same order. Position X1
        // therefore goes with W1 at index 0, and X2 goes with W2 at index 1.
        slc.Locations.GetAt(0).Add(X1);
        slc.Locations.GetAt(1).Add(X2);
        sca.AppliedLoad = slc;
        curLoad = sca;
      }

      curLoad.GlobalOrLocal = IfcGlobalOrLocalEnum.GLOBAL_COORDS;
      curLoad.ProjectedOrTrue = IfcProjectedOrTrueLengthEnum.TRUE_LENGTH;

      var loadRelationship = model.Instances.New<IfcRelConnectsStructuralActivity>();
      loadRelationship.RelatedStructuralActivity = curLoad;
      // frameID is converted with ToString because members are matched by their Name string, not
      // by an integer ID.
      var frame = model.Instances.Where<IfcStructuralCurveMember>(d => d.Name == frameID.ToString()).FirstOrDefault();
      loadRelationship.RelatingElement = frame;

      // Adding the action to the relation returned by CreateLoadCaseGroup places it in that load
      // group, next to any nodal loads added earlier.
      LGroup.RelatedObjects.Add(curLoad);

      return curLoad;
    }

  }//CLASS
}//NAMESPACE
