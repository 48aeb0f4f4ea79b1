/*
 * Groups a node's variables into gap, four IOVar and producer and consumer ControlVar lists. Each
 * list is created with the object and exposed without a setter, so callers fill and empty it in
 * place. ClearVarLists empties all seven without replacing them, so references held elsewhere keep
 * pointing at the live lists.
 */
using System.Collections.ObjectModel;

namespace nVe.DataServices
{
    public class NodeVars
    {
        #region NodeVars constructors

        public NodeVars()
        {

        }
        #endregion NodeVars constructors

        public Collection<GapVar> GapVarsList { get; } = new System.Collections.ObjectModel.Collection<GapVar>();
        public Collection<IOVar> InSwList { get; } = new System.Collections.ObjectModel.Collection<IOVar>();
        public Collection<IOVar> OutSwList { get; } = new System.Collections.ObjectModel.Collection<IOVar>();
        public Collection<IOVar> XInSwList { get; } = new System.Collections.ObjectModel.Collection<IOVar>();
        public Collection<IOVar> XOutSwList { get; } = new System.Collections.ObjectModel.Collection<IOVar>();

        public Collection<ControlVar> ProducerList { get; } = new System.Collections.ObjectModel.Collection<ControlVar>();
        public Collection<ControlVar> ConsumerList { get; } = new System.Collections.ObjectModel.Collection<ControlVar>();

        public void ClearVarLists()
        {
            GapVarsList.Clear();
            InSwList.Clear();
            OutSwList.Clear();
            XInSwList.Clear();
            XOutSwList.Clear();
            ProducerList.Clear();
            ConsumerList.Clear();
        }
    }

}
