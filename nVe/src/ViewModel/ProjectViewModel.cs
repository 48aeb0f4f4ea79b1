/*
 * A tree view-model node for one project: the constructor keeps the project item and the config
 * data service, copies the project description as the node text and, unless loading on demand,
 * fills its children from the service's project nodes. Children are NodeItemViewModel entries.
 * Lookup by node ID scans them, and a description refresh passes down to every child.
 */
namespace nVe.ViewModel
{
    using log4net;
    using nVe.DataServices;
    using nVe.Utils;

    public class ProjectViewModel : NveTreeItemViewModel
    {
        private readonly ProjectItem _project;
        private readonly IConfigDataService ConfigDataService;

        public ProjectViewModel(ProjectItem prj, IConfigDataService cfgDataService) : base(null)
        {
            // With a null project, only a warning is raised: the fields stay unset and no children
            // are loaded.
            if (prj == null)
            {
                NveException.HandleWarningException(new NveException("Project was null"));
            }
            else
            {
                this._project = prj;
                this.NodeDescription = this._project.Description;
                this.ConfigDataService = cfgDataService;
                if (!this.LoadOnDemand)
                {
                    this.LoadChildren();
                }
            }
        }

        /// <summary>
        /// Scans direct children only, skipping any that are not NodeItemViewModel or have no Node,
        /// and returns the first match or null.
        /// </summary>
        public NodeItem GetNodeItemByNodeID(uint nid)
        {
            foreach (NveTreeItemViewModel model in base.Children)
            {
                NodeItemViewModel model2 = model as NodeItemViewModel;
                if (model2 != null)
                {
                    uint? nullable;
                    NodeItem node = model2.Node;
                    if (node != null)
                    {
                        nullable = node.NodeID;
                    }
                    else
                    {
                        nullable = null;
                    }
                    uint num = nid;
                    uint? nullable2 = nullable;
                    uint num2 = num;
                    // Matches only when a node exists and its NodeID equals nid, so for nid 0 a
                    // child with no node still does not match.
                    if ((nullable2.GetValueOrDefault() == num2) ? nullable2.HasValue : false)
                    {
                        return model2.Node;
                    }
                }
            }
            return null;
        }

        protected override void LoadChildren()
        {
            // The callback gets either an error, which is handled and adds no children, or an
            // array whose items each become a child with this project as parent; a null array adds
            // nothing.
            this.ConfigDataService.GetProjectNodes(delegate (NodeItem[] item, NveException error) {
                if (error != null)
                {
                    NveException.HandleCfgDataException(error);
                }
                else if (item != null)
                {
                    foreach (NodeItem item2 in item)
                    {
                        base.Children.Add(new NodeItemViewModel(item2, this, this.ConfigDataService));
                    }
                }
            });
        }

        /// <summary>
        /// Refreshes this node's text from the project, then each child refreshes its own.
        /// </summary>
        public override void UpdateNodeDescription()
        {
            this.NodeDescription = this._project.Description;
            foreach (NveTreeItemViewModel model in base.Children)
            {
                model.UpdateNodeDescription();
            }
        }

        public string ProjectName
        {
            get
            {
                return this._project.Name;
            }
        }

        public ProjectItem ProjectInfo
        {
            get
            {
                return this._project;
            }
        }
    }
}
