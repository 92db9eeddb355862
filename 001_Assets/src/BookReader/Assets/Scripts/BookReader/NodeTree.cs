using System;

namespace BookReader {
    /// <summary>
    /// A tree of reader nodes (the book's or a page's) with look-ups over it.
    /// </summary>
    public class NodeTree {
        public Node rootNode;

        public Node GetNodeByTag(string tag) {
            throw new NotImplementedException("see issue 8");
        }

        public Node GetParentNode(Node node) {
            throw new NotImplementedException("see issue 8");
        }

        public void SiblingsAction(Node node, Action<Node> action) {
            throw new NotImplementedException("see issue 8");
        }

        public void UpperNodesAction(Node node, Action<Node> action) {
            throw new NotImplementedException("see issue 10");
        }
    }
}
