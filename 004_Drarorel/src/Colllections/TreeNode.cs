using System;
using System.Collections.Generic;
using System.Linq;

namespace Drarorel.Colllections
{
	public class TreeNode<T>
	{
		public TreeNode()
		{
		}

		public TreeNode(T value)
		{
			this.Value = value;
		}

		/// <summary>
		/// Traverses the tree from this node and generates a flat list out of it, lists all items
		/// in the tree from the specified node
		/// </summary>
		/// <returns>A flat copy of the tree nodes</returns>
		public List<T> Flatten()
		{
			List<T> list = new List<T>();
			list.Add(this.Value);
			for (int i = 0; i < this.ChildNodes.Count; i++)
			{
				list.AddRange(this.ChildNodes[i].Flatten());
			}
			return new List<T>(list.Distinct<T>());
		}

		/// <summary>
		/// Traverses the tree in post order, executing an action on all of the nodes
		/// </summary>
		/// <param name="func">The function to execute on the nodes, void T</param>
		public void PostOrderTraverse(Action<T, int> func, int level = 1)
		{
			this.PostOrderTraverseRoutine(func, this, level);
		}

		/// <summary>
		/// Traverses the tree in pre order, executing an action on all of the nodes
		/// </summary>
		/// <param name="func">The function to execute on the nodes, void T (item, level) </param>
		public void PreOrderTraverse(Action<T, int> func)
		{
			this.PreOrderTraverseRoutine(func, this, 1);
		}

		private void PostOrderTraverseRoutine(Action<T, int> func, TreeNode<T> node, int level)
		{
			foreach (TreeNode<T> child in node.ChildNodes)
			{
				this.PostOrderTraverseRoutine(func, child, level + 1);
			}
			func(node.Value, level);
		}

		private void PreOrderTraverseRoutine(Action<T, int> func, TreeNode<T> node, int level)
		{
			func(node.Value, level);
			foreach (TreeNode<T> child in node.ChildNodes)
			{
				this.PreOrderTraverseRoutine(func, child, level + 1);
			}
		}

		public T Value;

		public List<TreeNode<T>> ChildNodes = new List<TreeNode<T>>();
	}
}
