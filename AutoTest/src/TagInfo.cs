namespace AutoTest
{
    /// <summary>
    /// What a script tree node stands for: its file or folder, its path relative to the project
    /// folder, its name and its kind.
    /// </summary>
    public class TagInfo
    {
        public string fullPath;
        public string relativeName;
        public string nodeName;
        public ScriptTreeNode treeNode;

        public TagInfo(string fullPath, string relativeName, string nodeName, ScriptTreeNode treeNode)
        {
            this.fullPath = fullPath;
            this.relativeName = relativeName;
            this.nodeName = nodeName;
            this.treeNode = treeNode;
        }

        public TagInfo(TagInfo other)
            : this(other.fullPath, other.relativeName, other.nodeName, other.treeNode)
        {
        }
    }
}
