/*
 * Grasshopper component that opens an existing IFC file, stamps it with MatchFEM application data
 * and editor credentials, and writes the result under a new name instead of saving over the
 * source. The solve checks its inputs in order: all four are present, the source file exists, the
 * target folder exists, the target differs from the source, and the editor string has three parts.
 * The first failure stops the solve with an error. The output IfcBIM pairs the new file path with
 * the same credentials, so later components open the copy as the same editor.
 */
using System;
using System.Drawing;
using Xbim.IO;
using Rhino;
using Rhino.Geometry;
using Xbim.Ifc;
using Grasshopper.Kernel;
using MatchFEM.Licensing;
using IfcBIMmodel;
using System.IO;

namespace Models
{
    public class OpenModel : MatchFEMBaseComponent
    {
        /// <summary>
        /// Initializes a new instance of the OpenModel class.
        /// </summary>
        public OpenModel()
          : base("Open", "Open an IFC Model", "Open an existing IfcBuilding or IfcBridge model", "MatchFEM", "01 MatchModels")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {

            // Input indices 0 to 3 match the DA.GetData calls in SolveMatchFEMInstance, so
            // reordering these registrations changes which value each call reads.
            pManager.AddTextParameter("File Path", "FP", "Path of the existing IfcBuilding or IfcBridge model", GH_ParamAccess.item);
            pManager.AddTextParameter("NewFileName", "NFN", "New file name", GH_ParamAccess.item);
            pManager.AddTextParameter("NewFilePath", "NFP", "Path to save the new model", GH_ParamAccess.item);
            pManager.AddTextParameter("Editor", "E", "Editors info (name,last name,organization)", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("IfcBIM", "IfcB", "IfcBIM model", GH_ParamAccess.item);
        }

        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            // GetData overwrites these defaults, and if any input is missing the method returns
            // before producing any output.
            string path = null;
            string newFileName = "FileName";
            string newPath = "FilePath";
            string editorsList = null;

            
            // Obtener inputs
            if (!DA.GetData(0, ref path)) return;
            if (!DA.GetData(1, ref newFileName)) return;
            if (!DA.GetData(2, ref newPath)) return;
            if (!DA.GetData(3, ref editorsList)) return;

            if(!File.Exists(path))
            {
                AddRuntimeMessage(Grasshopper.Kernel.GH_RuntimeMessageLevel.Error, "The file does not exist");
                return;
            }

            if (!Directory.Exists(newPath))
            {
                AddRuntimeMessage(Grasshopper.Kernel.GH_RuntimeMessageLevel.Error, "The path does not exist");
                return;
            }

            // The target is the folder joined with the new name, then passed through
            // WithIfcExtension. For example, folder C:\Out and name Bridge1 give C:\Out\Bridge1
            // before that call. The check below compares it with the source path by exact string
            // equality.
            string newFilePath = Path.Combine(newPath, newFileName);
            newFilePath = IfcOwnershipUtils.WithIfcExtension(newFilePath);
            if (newFilePath == path)
            {
                AddRuntimeMessage(Grasshopper.Kernel.GH_RuntimeMessageLevel.Error, "New file name and path is the same as the existing file");
                return;
            }
            string fName;
            string gName;
            string organization;

            // Expects given name, family name and organisation in that order, so "A,B,C" gives
            // given name A, family name B and organisation C. Any count other than exactly three
            // comma-separated parts is rejected, and each part is trimmed.
            string[] values = editorsList.Split(',');
            if (values.Length == 3)
            {
                fName = values[1].Trim();
                gName = values[0].Trim();
                organization = values[2].Trim();

            }
            else
            {
                AddRuntimeMessage(Grasshopper.Kernel.GH_RuntimeMessageLevel.Error, "Editor info is not in the correct format, please read input description");
                return;
            }

            // These credentials are passed to IfcStore.Open and then stored in the output IfcBIM,
            // so later components reopen the file with the same editor details.
            var editor = new Xbim.Ifc.XbimEditorCredentials
            {
                ApplicationDevelopersName = "Alex Sample",
                ApplicationFullName = "MatchFEM",
                ApplicationIdentifier = "MatchFEM",
                ApplicationVersion = "1.0",
                EditorsFamilyName = fName,
                EditorsGivenName = gName,
                EditorsOrganisationName = organization
            };

            using (var model = IfcStore.Open(path, editor))
            {
                // xbim only accepts entity changes inside a transaction. The MatchFEM application
                // entry is therefore written and committed here, before the header is updated and
                // the model saved.
                using (var txn = model.BeginTransaction("Update metadata"))
                {
                    // Inyecta siempre el application de MatchFEM en el header actual del modelo
                    IfcOwnershipUtils.EnsureMatchFemApplication(model);
                    txn.Commit();
                }
                // Cambiar FileName en el header IFC
                IfcOwnershipUtils.ApplyHeader(model, newFilePath);

                // Guardar en el archivo de salida
                model.SaveAs(newFilePath, StorageType.Ifc);
                // The output points at the newly saved file, not at the source.
                var ifcB = new IfcBIM(newFilePath, editor);
                DA.SetData("IfcBIM", ifcB);
            }
        }


        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.open;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("2FBFF429-CD86-4FEF-AA77-42D5688ABAF8"); }
        }
    }
}
