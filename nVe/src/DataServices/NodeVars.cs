/*
 * Groups a node's variables into seven collections, one per kind: GAP vars, the four IOVar lists,
 * and the producer and consumer ControlVar lists. Each collection is created once and exposed
 * get-only, so callers fill and empty them in place rather than replacing them.
 */
namespace nVe.DataServices
{
    /// <summary>
    /// NodeVars class
    /// </summary>
    public class NodeVars
    {
        /// <summary>
        /// Get-only with an initializer, so the reference never changes and a caller holding it
        /// sees later clears.
        /// </summary>
        public System.Collections.ObjectModel.Collection<GapVar> GapVarsList
        {
            get;
        } = new System.Collections.ObjectModel.Collection<GapVar>();

        public System.Collections.ObjectModel.Collection<IOVar> InSwList
        {
            get;
        } = new System.Collections.ObjectModel.Collection<IOVar>();

        public System.Collections.ObjectModel.Collection<IOVar> OutSwList
        {
            get;
        } = new System.Collections.ObjectModel.Collection<IOVar>();

        public System.Collections.ObjectModel.Collection<IOVar> XInSwList
        {
            get;
        } = new System.Collections.ObjectModel.Collection<IOVar>();

        public System.Collections.ObjectModel.Collection<IOVar> XOutSwList
        {
            get;
        } = new System.Collections.ObjectModel.Collection<IOVar>();

        public System.Collections.ObjectModel.Collection<ControlVar> ProducerList
        {
            get;
        } = new System.Collections.ObjectModel.Collection<ControlVar>();

        public System.Collections.ObjectModel.Collection<ControlVar> ConsumerList
        {
            get;
        } = new System.Collections.ObjectModel.Collection<ControlVar>();

        public NodeVars()
        {
        }

        /// <summary>
        /// Empties all seven lists in place; the collection objects themselves are kept.
        /// </summary>
        public void ClearVarLists()
        {
            this.GapVarsList.Clear();
            this.InSwList.Clear();
            this.OutSwList.Clear();
            this.XInSwList.Clear();
            this.XOutSwList.Clear();
            this.ProducerList.Clear();
            this.ConsumerList.Clear();
        }
    }
}
