using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace BookReader {
    /// <summary>
    /// A tree of reader nodes (the book's or a page's) with look-ups over it. Built from the book script's
    /// NodeDesc (ReaderParse3): each line becomes a node of the class it names (in BookReader, else global),
    /// its public fields set from its attributes, then its children, then OnInit.
    /// </summary>
    public class NodeTree {
        public Node rootNode;

        public NodeTree(Node rootNode) {
            this.rootNode = rootNode;
        }

        public NodeTree(NodeDesc desc) : this(CreateNode(desc)) {
        }

        /// <summary>
        /// The node a script line describes, with its children; an unknown type gives a plain Node.
        /// </summary>
        public static Node CreateNode(NodeDesc desc) {
            Type type = FindNodeType(desc.typeName);
            Node node;
            if (type == null) {
                DebugLogManager.DebugErrorInfo("NodeTree unknown node type = " + desc.typeName);
                node = new Node();
            } else {
                node = (Node)Activator.CreateInstance(type);
            }
            foreach (KeyValuePair<string, string> attr in desc.attributes) {
                SetField(node, attr.Key, attr.Value);
            }
            foreach (NodeDesc childDesc in desc.children) {
                node.children.Add(CreateNode(childDesc));
            }
            node.OnInit();
            return node;
        }

        private static Type FindNodeType(string typeName) {
            if (string.IsNullOrEmpty(typeName)) {
                return null;
            }
            Assembly assembly = typeof(Node).Assembly;
            Type type = assembly.GetType("BookReader." + typeName) ?? assembly.GetType(typeName);
            if (type == null || !typeof(Node).IsAssignableFrom(type) || type.IsAbstract) {
                return null;
            }
            return type;
        }

        private static void SetField(Node node, string name, string text) {
            FieldInfo field = node.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance);
            if (field == null || field.IsInitOnly) {
                return;
            }
            Type type = field.FieldType;
            try {
                object value;
                if (type == typeof(string)) {
                    value = text;
                } else if (type == typeof(bool)) {
                    value = text == "1" || (text != "0" && bool.Parse(text));
                } else if (type.IsEnum) {
                    value = Enum.Parse(type, text, true);
                } else if (type.IsPrimitive || type == typeof(decimal)) {
                    value = Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                } else {
                    return;
                }
                field.SetValue(node, value);
            } catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException) {
                DebugLogManager.DebugErrorInfo("NodeTree " + node.NodeName + "." + name + " bad value = " + text);
            }
        }

        public Node GetNodeByTag(string tag) {
            return Find(rootNode, n => n.tag == tag);
        }

        /// <summary>
        /// The node whose children hold node (null for the root or a node not in the tree).
        /// </summary>
        public Node GetParentNode(Node node) {
            return Find(rootNode, n => n.children.Contains(node));
        }

        /// <summary>
        /// Runs action on each other child of node's parent.
        /// </summary>
        public void SiblingsAction(Node node, Action<Node> action) {
            Node parent = GetParentNode(node);
            if (parent == null) {
                return;
            }
            foreach (Node sibling in parent.children.ToArray()) {
                if (sibling != node) {
                    action(sibling);
                }
            }
        }

        /// <summary>
        /// Runs action on the nodes above node: each of its ancestors and their other children (node's siblings,
        /// its parent's siblings ...), from the nearest up to the root; nothing under node nor below those.
        /// </summary>
        public void UpperNodesAction(Node node, Action<Node> action) {
            Node below = node;
            Node parent = GetParentNode(node);
            while (parent != null) {
                foreach (Node child in parent.children.ToArray()) {
                    if (child != below) {
                        action(child);
                    }
                }
                action(parent);
                below = parent;
                parent = GetParentNode(parent);
            }
        }

        private static Node Find(Node node, Predicate<Node> match) {
            if (node == null) {
                return null;
            }
            if (match(node)) {
                return node;
            }
            foreach (Node child in node.children) {
                Node found = Find(child, match);
                if (found != null) {
                    return found;
                }
            }
            return null;
        }
    }
}
