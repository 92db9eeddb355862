using System.Collections.Generic;
using UnityEngine;

namespace BookReader{

	/// <summary>
	/// 通过文本数据初始化行为树
	/// </summary>
	public class ReaderParse3
	{
        public ReaderParse3()
		{
		}
        /// <summary>
        /// 从文本解析节点,按缩进计算节点深度
        /// </summary>
        /// <param name="text">Text.</param>
        public static List<NodeDesc> Parse(string text)
        {
            // Each line becomes one NodeDesc. Every line, including the last, must hold a token,
            // because tokens[0] is read without a check.
            string[] lines = text.Split('\n');

            List<NodeDesc> list = new List<NodeDesc>();
            int count = 0;
            foreach (var item in lines)
            {
                // Tabs and carriage returns are removed only for tokenizing; TreeDepth reads the
                // raw line, so leading tabs still count toward depth.
                string lineText = item.Replace("\t", string.Empty).Replace("\r", string.Empty);
                string[] tokens = lineText.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
                string type = tokens[0];
                NodeDesc node = new NodeDesc();
                bool isGroup = type.StartsWith("#");
                Debug.Log("parse line text = " + lineText);
                if(isGroup){
                    node.typeName = type.Substring(1);
                    count++;
                }
                else{
                    node.typeName = type;
                }
                // Depth is the leading whitespace, plus 1 for every node after the first, plus 1
                // more for non-group lines once a second group exists. For example, "    Page"
                // under the second group gives 4+1+1 = 6.
                node.depth = TreeDepth(item);
                if(!isGroup && count>1)
                    node.depth++;
                if(list.Count!=0)
                    node.depth++;
                string key = null;
                for (int i = 1; i < tokens.Length; i++)
                {
                    Debug.Log(tokens[i]);
                    string[] keyValue = tokens[i].Split('=');
                    // A token without '=' continues the previous value, so "text=hello world"
                    // yields "hello world". Before any key has been seen, the token is dropped.
                    if (keyValue.Length < 2)
                    {
                        //没有等号：上一个属性值里的空格之后的部分
                        if (key != null)
                            node.attributes[key] += " " + tokens[i];
                        continue;
                    }
                    key = keyValue[0];
                    // Only the part between the first and second '=' is kept. A key repeated on
                    // one line throws.
                    node.attributes.Add(key, keyValue[1]);
                }
                list.Add(node);
            }
            return list;
        }
        /// <summary>
        /// 获取节点深度
        /// </summary>
        /// <returns>The depth.</returns>
        /// <param name="line">Line.</param>
        private static int TreeDepth(string line)
        {
            int depth = 0;
            for (int i = 0; i < line.Length; i++)
            {
                if (char.IsWhiteSpace(line[i]))
                {
                    depth++;
                }
                else
                {
                    break;
                }
            }
            return depth;
        }
        /// <summary>
        /// 构建节点树
        /// </summary>
        /// <returns>The node tree.</returns>
        /// <param name="nodeList">Node list.</param>
        public static NodeDesc CreateNodeTree(List<NodeDesc> nodeList)
        {
            Stack<NodeDesc> stack = new Stack<NodeDesc>();
            // Placeholder parent: if the first line has depth above 0, it hangs under this
            // placeholder and the method returns null.
            NodeDesc prevNode = new NodeDesc();
            NodeDesc rootNode = null;
            foreach (var item in nodeList)
            {
                NodeDesc tempNode = item;
                int depth = tempNode.depth;
                // At most one level is pushed per line, so a line any amount deeper than the one
                // before becomes its child.
                if (depth > stack.Count)
                {
                    stack.Push(prevNode);
                }
                while (depth < stack.Count)
                {
                    stack.Pop();
                }
                // An empty stack makes the node the root; a later depth-0 line replaces the
                // earlier root.
                if (stack.Count == 0)
                {
                    rootNode = tempNode;
                }
                else
                {
                    NodeDesc topNode = stack.Peek();
                    topNode.children.Add(tempNode);
                }
                prevNode = tempNode;
            }
            return rootNode;
        }
	}
}
