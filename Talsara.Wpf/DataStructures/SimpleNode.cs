/*
 * A generic tree whose nodes carry a name, a list of items without repeats and child nodes, and
 * raise change notices for the name and the gathered content. Path lookups walk the children by
 * name and create any missing node on the way, so repeating the same path reaches the same node.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Talsara.DataStructures;
using Talsara.Extensions;
using Talsara.UI;

namespace Talsara.Wpf.DataStructures
{
	public class SimpleNode<T> : ObservableObject
	{
		private readonly ObservableCollection<SimpleNode<T>> children = new ObservableCollection<SimpleNode<T>>();
		private readonly ObservableCollection<T> content = new ObservableCollection<T>();

		private string name;

		public SimpleNode()
		{
		}

		public IEnumerable<SimpleNode<T>> Children
		{
			get { return children; }
		}

		public virtual IEnumerable<T> Content
		{
			get { return content; }
		}

		public bool HasChildren
		{
			get { return Children.Any(); }
		}

		public bool IsLeaf
		{
			get { return Children.None(); }
		}

		public bool IsEmpty
		{
			get { return Content.None(); }
		}


		public string Name
		{
			get { return name; }

			set
			{
				if (name == value) return;
				name = value;
				OnPropertyChanged(() => Name);
			}
		}


		public IEnumerable<T> RecursiveContent
		{
			// Gives this node's items first, then each child's gathered items in the order the
			// children were added, depth first; an item held by two nodes appears twice.
			get { return Content.Concat(Children.SelectMany(c => c.RecursiveContent)); }
		}

		public void Add(T contentItem)
		{
			if (Content.Contains(contentItem) == false)
				content.Add(contentItem);
			// Raised even when the item was already present and nothing was added.
			OnPropertyChanged(() => RecursiveContent);
		}

		public void Add(SimpleNode<T> node)
		{
			if (Children.Contains(node) == false)
				children.Add(node);
		}

		public SimpleNode<T> GetNodeAndCreatePath(params string[] path)
		{
			if (path == null) throw new ArgumentNullException("path");
			if (path.Any() == false) return this;
			// Throws if more than one child carries this name, which can happen when same-named
			// nodes are added directly through Add.
			var subNode = Children.SingleOrDefault(n => n.Name == path.First());
			if (subNode == null)
			{
				var newNode = new SimpleNode<T> {Name = path.First()};
				Add(newNode);
				subNode = newNode;
			}

			// Example: for path "a","b" this step finds or creates "a", then recurses with just
			// "b".
			if (path.Count() == 1) return subNode;

			return subNode.GetNodeAndCreatePath(path.Skip(1).ToArray());
		}

		public TNode GetNodeAndCreatePath<TNode>(params KeyObjectPair[] path) where TNode : SimpleNode<T>, ITagged, new()
		{
			if (path == null) throw new ArgumentNullException("path");
			// Yields null when this node is not a TNode, and likewise below when a matching child
			// was created as a plain node.
			if (path.Any() == false) return this as TNode;
			var subNode = Children.SingleOrDefault(n => n.Name == path.First().Key);
			if (subNode == null)
			{
				// Only new nodes get the pair's value as their tag; an existing child keeps its
				// own tag.
				var newNode = new TNode
				{
					Name = path.First().Key,
					Tag = path.First().Value
				};
				Add(newNode);
				subNode = newNode;
			}

			if (path.Count() == 1) return subNode as TNode;

			return subNode.GetNodeAndCreatePath<TNode>(path.Skip(1).ToArray());
		}
	}
}
