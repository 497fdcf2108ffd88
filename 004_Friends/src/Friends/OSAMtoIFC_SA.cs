using System;
using System.IO;
using System.Linq;
using Xbim.Ifc;
using Xbim.IO.Step21;
using Grasshopper.Kernel;
using IfcBIMmodel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xbim.Common;
using Xbim.Ifc4.ActorResource;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.ProductExtension;
using Xbim.Ifc4.PropertyResource;
using Xbim.Ifc4.SharedBldgElements;
using Xbim.Ifc4.StructuralAnalysisDomain;
using Xbim.Ifc4.UtilityResource;
using Xbim.Ifc4.QuantityResource;
using MatchFEM.Licensing;


namespace Friends
{
    /// <summary>
    /// Grasshopper component that converts an O-SAM simulation into an IFC Structural Analysis model.
    /// </summary>
    public partial class OSAMtoIFC_SA : MatchFEMBaseComponent
    {

        // Tolerances for "non-uniform" load detection (relative and absolute)
        private const double FrameLoadUniformRelTol = 1e-06;
        /// <summary>
        /// The relative tolerance shrinks toward nothing as load values approach zero, so this
        /// absolute bound is kept as a separate constant for near-zero loads.
        /// </summary>
        private const double FrameLoadUniformAbsTol = 1e-9;

        /// <summary>
        /// Initializes a new instance of the <see cref="OSAMtoIFC_SA"/> class.
        /// </summary>
        public OSAMtoIFC_SA()
          : base("O-SAM to IFC-SA", "O-SAM to IFC-SA",
              "Convert an O-SAM simulation to an IFC Structural Analysis model",
              "MatchFEM", "08 MatchFriends")
        { }

        /// <summary>
        /// Registers the input parameters
        /// </summary>
        /// <param name="pManager">The GhInputParamManager<see cref="GH_InputParamManager"/></param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Grasshopper numbers inputs in registration order, so these are indices 0, 1 and 2;
            // reordering or inserting one shifts the index every reader must use.
            pManager.AddTextParameter("O-SAMFilePath", "OFP", "O-SAM File Path", GH_ParamAccess.item);
            pManager.AddTextParameter("FileName", "FN", "Name of the File", GH_ParamAccess.item);
            pManager.AddTextParameter("Editor", "E", "Editors info (name,last name,organization)", GH_ParamAccess.item);

        }


        /// <summary>
        /// Registers the output parameters
        /// </summary>
        /// <param name="pManager">The GhOutputParamManager<see cref="GH_OutputParamManager"/></param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {

            // A generic parameter accepts any object, which lets this output carry the IFC model
            // as-is; it is output index 0.
            pManager.AddGenericParameter("IfcSA", "IfcSA", "IFC Structural Analysis model", GH_ParamAccess.item);

            // Output index 1.
            pManager.AddTextParameter("Conversion Results", "CR", "Conversion results from O-SAM to IFC-SA", GH_ParamAccess.item);
        }  
    }
}
