using Grasshopper.Kernel;
using MatchFEM.Licensing;

namespace TaldeLor.Licensing
{
    /// <summary>
    /// Base of the TaldeLor components: the MatchFEM base under another name, solved through SolveTaldeLorInstance.
    /// </summary>
    public abstract class TaldeLorBaseComponent : MatchFEMBaseComponent
    {
        protected TaldeLorBaseComponent(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
        }

        protected override void SolveMatchFEMInstance(IGH_DataAccess DA)
        {
            SolveTaldeLorInstance(DA);
        }

        protected abstract void SolveTaldeLorInstance(IGH_DataAccess DA);
    }
}
