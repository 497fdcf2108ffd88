/*
 * Grasshopper component that exchanges a client id, client secret and organization GUID for an IoT
 * platform token. SolveMatchFEMInstance reads the four inputs and rejects an organization id that
 * is not a GUID. Only when the Do Request toggle is true does it run LoginAsync on a worker task,
 * blocking until that task finishes so both outputs are written before the solve returns.
 * LoginAsync calls IoT.GetTokenAsync and maps the returned tuple to a status message and a
 * credentials output.
 */
using Grasshopper.Kernel;

using IfcBIMmodel;

using IoT_API;

using Rhino.Geometry;

using System;
using System.Drawing;
using System.Threading.Tasks;

namespace Sensors
{
    public class Login : MatchFEM.Licensing.MatchFEMBaseComponent
    {
        public Login()
          : base("Login", "Login", "Login to the IoT platform with user credentials", "MatchFEM", "05 MatchIoT") { }

        /// <summary>
        /// Inputs are read by position in SolveMatchFEMInstance, so this registration order fixes
        /// indices 0 to 3 there.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("ClientID", "CID", "Client id for credentials authorization", GH_ParamAccess.item);
            pManager.AddTextParameter("ClientSecret", "CS", "Client secret for credentials authorization", GH_ParamAccess.item);
            pManager.AddTextParameter("OrganizationID", "OID", "Organization ID for credentials authorization", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Do Request", "DR", "True to do login request to the IoT platform", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Request Result", "RR", "Result of the login request", GH_ParamAccess.item);
            pManager.AddGenericParameter("Credentials", "C", "Credentials for authorization", GH_ParamAccess.item);
        }

        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            string client_id = null;
            string client_secret = null;
            string organization_id = null;
            bool doRequest = false;

            // Any empty input stops the solve with no outputs set. The guards follow the
            // registration indices in order.
            if (!DA.GetData(0, ref client_id))
            {
                return;
            }

            if (!DA.GetData(1, ref client_secret))
            {
                return;
            }

            if (!DA.GetData(2, ref organization_id))
            {
                return;
            }

            if (!DA.GetData(3, ref doRequest))
            {
                return;
            }

            // Only the format is checked here, and it is checked before any network call, so a
            // malformed id never reaches the token request even when Do Request is true.
            if (!Guid.TryParse(organization_id, out _))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Organization ID is not a valid GUID");
                return;
            }

            if (doRequest)
            {
                // The task is waited on synchronously, so the solve blocks until the token call
                // ends. Any exception from LoginAsync is rethrown here by GetResult.
                Task asyncTask = Task.Run(() => LoginAsync(DA, client_id, client_secret, organization_id));
                asyncTask.GetAwaiter().GetResult();
            }
            else
            {
                // With the toggle off, the Credentials output is set to null rather than to a
                // token.
                string resultMessage = "Turn true the Do Request input to perform the login";
                DA.SetData(0, resultMessage);
                DA.SetData(1, null);
            }
        }

        private async Task LoginAsync(IGH_DataAccess DA, string client_id, string client_secret, string organization_id)
        {
            var userToken = await IoT.GetTokenAsync(client_id, client_secret, organization_id);

            // An Item3 of exactly "Fail" is the only failure signal checked. Any other value
            // counts as success, and Item1 is passed on as the credentials object.
            if (userToken.Item3 == "Fail")
            {
                string resultMessage = "Credentials combination is not valid";

                DA.SetData(0, resultMessage);
                DA.SetData(1, null);
            }
            else
            {
                var credentials = userToken.Item1;

                string resultMessage = "Hooray!, you are successfully logged in, use the login token to do IoT platform requests";
                DA.SetData(0, resultMessage);
                DA.SetData(1, credentials);
            }
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.login;

        /// <summary>
        /// This GUID identifies the component in saved Grasshopper definitions, so changing it
        /// detaches existing instances.
        /// </summary>
        public override Guid ComponentGuid => new Guid("C8176513-5BE8-4117-9BE0-192DC24F4986");
    }
}
