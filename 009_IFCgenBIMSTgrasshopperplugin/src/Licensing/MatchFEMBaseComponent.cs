using Grasshopper.Kernel;

namespace MatchFEM.Licensing
{
    /// <summary>
    /// Base of the MatchFEM components: Grasshopper solves the component through SolveMatchFEMInstance.
    /// </summary>
    public abstract class MatchFEMBaseComponent : GH_Component
    {
        protected MatchFEMBaseComponent(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            SolveMatchFEMInstance(DA);
        }

        protected abstract void SolveMatchFEMInstance(IGH_DataAccess DA);
    }
}
