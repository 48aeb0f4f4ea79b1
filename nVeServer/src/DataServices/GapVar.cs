/*
 * A ControlVar whose copy constructor also copies IsTunable, which GetTunableFlag then reports.
 */
namespace nVe.DataServices
{
    public class GapVar : ControlVar
    {
        public GapVar()
        {
        }
        public GapVar(GapVar gv)
            : base(gv)
        {
            if (gv == null)
            {
                throw new System.ArgumentNullException("gv");
            }
            IsTunable = gv.IsTunable;
        }
        public override bool GetTunableFlag()
        {
            return IsTunable;
        }
    }
}
