using System.Collections.Generic;

namespace BookReader {
    /// <summary>
    /// A parsed line of the book script: node type, attributes, depth and children.
    /// </summary>
    public class NodeDesc {
        public string typeName;
        public int depth;
        public Dictionary<string, string> attributes = new Dictionary<string, string>();
        public List<NodeDesc> children = new List<NodeDesc>();

        public NodeDesc() {
        }
    }
}
