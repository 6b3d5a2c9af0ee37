/*
 * Builds the side-by-side rows for two node trees. Comparation walks both trees in parallel, pairs
 * children by title, and appends one TreeLine per node in depth-first order below the two roots,
 * which get no row themselves. Do clears the previous result and runs the walk, raising Comparing
 * before it and Compared after it, even if the walk throws. Paired nodes go through AddBoth, which
 * checks binary values by MD5 hash; unpaired ones get a NullTreeItem on the missing side.
 */
using System;
using GALRALIX.DatabaseModel.Collections;
using GALRALIX.DatabaseModel.Database;

namespace GALRALIX.Comparer.Logic
{
	public class TreeComparer
	{
		public delegate void ComparedEventHandler();
		public delegate void ComparingEventHandler();
		public event ComparedEventHandler Compared = null;
		public event ComparingEventHandler Comparing = null;

		private Node rightRoot_ = null;
		private Node leftRoot_ = null;

		private Lines comparingResult_ = new Lines();

		public TreeComparer(Node rightRoot, Node leftRoot)
		{
			rightRoot_ = rightRoot;
			leftRoot_ = leftRoot;
		}

		public void Do()
		{
			try
			{
				OnComparing();
				comparingResult_.Clear();

				Comparation(rightRoot_, leftRoot_, 0);
			}
			finally
			{
				OnCompared();
			}
		}

		#region Result Property

		public Lines Result
		{
			get 
			{ 
				return comparingResult_; 
			}
		}

		#endregion


		private void OnComparing()
		{
			if(Comparing != null)
			{
				Comparing();
			}
		}

		private void OnCompared()
		{
			if(Compared != null)
			{
				Compared();
			}
		}

		private void Comparation(Node right, Node left, int level)
		{	
			// Holds the left children already paired at this level, so duplicate titles pair
			// one-to-one in order: right 'a','a' against one left 'a' gives one paired row and one
			// right-only row.
			NodesCollection processedNodes = new NodesCollection();
			if(right != null)
			{
				foreach(Node child in right.Nodes)
				{
					Node comparedNode = FindChildNodeByName(child.Title, left, processedNodes);
					if(comparedNode != null)
					{
						processedNodes.Add(comparedNode);
						AddBoth(child, comparedNode, level);
					}
					else
					{
						AddOnlyRight(child, level);
					}

					// Recurses even without a partner; comparedNode is then null and the whole
					// subtree is listed as right-only.
					Comparation(child, comparedNode, level + 1);
				}
			}

			if(left != null)
			{			
				// Unpaired left children come after all right-side rows of this level, each
				// followed by its own subtree.
				foreach(Node child in left.Nodes)
				{
					if(!processedNodes.Contains(child))
					{
						AddOnlyLeft(child, level);
						Comparation(null, child, level + 1);
					}
				}
			}
		}

		private void AddBoth(Node right, Node left, int level)
		{
			// Nodes with children start Expanded and leaves start None; the node type becomes the
			// image index.
			TreeItem leftText = new TreeItem(left.Title, left.Nodes.Count == 0 ? TreeItem.State.None : TreeItem.State.Expanded, (int)left.NodeType);
			leftText.Tag = left;

			TreeItem rightText = new TreeItem(right.Title, right.Nodes.Count == 0 ? TreeItem.State.None : TreeItem.State.Expanded, (int)right.NodeType);
			rightText.Tag = right;

			TreeLine.Comparing comparingResult = TreeLine.Comparing.Equal;

			string centralText = "";
			
			if(left.IsBinary() && right.IsBinary())
			{
				Value rightValue = right.DataEntity as Value;
				Value leftValue = left.DataEntity as Value;
				try
				{
					leftValue.OpenStream();
					rightValue.OpenStream();
					// Equal hashes keep the row Equal without reading lengths. Otherwise the text
					// reports left size minus right size, e.g. 120 and 100 give 'different size
					// (20 bytes)', or 'different content' when the sizes match.
					if (leftValue.Hash.MD5 != rightValue.Hash.MD5)
					{
						long leftSize = leftValue.Stream.Length;
						long rightSize = rightValue.Stream.Length;
						if(leftSize != rightSize)
						{
							centralText = string.Format("different size ({0} byte{1})",
								leftSize - rightSize, (leftSize - rightSize) > 1 ? "s" : "");
						}
						else
						{
							centralText = "different content";
						}
						comparingResult = TreeLine.Comparing.Different;
					}
				}
				finally
				{
					// Both streams are closed even when opening or hashing throws.
					rightValue.CloseStream();
					leftValue.CloseStream();
				}
			}
			else if(left.IsGrid() && right.IsGrid())
			{
				// Two grids only get a label, and the outcome stays Equal.
				centralText = "Grids";
			}

			TreeLine tLine = new TreeLine(rightText, leftText, centralText, level, comparingResult);

			comparingResult_.Add(tLine);
		}

		private void AddOnlyLeft(Node left, int level)
		{
			TreeItem leftText = new TreeItem(left.Title, left.Nodes.Count == 0 ? TreeItem.State.None : TreeItem.State.Expanded, (int)left.NodeType);
			leftText.Tag = left;

			TreeLine tLine = new TreeLine(new NullTreeItem(), leftText, "", level, TreeLine.Comparing.LeftOne);
			comparingResult_.Add(tLine);
		}

		private void AddOnlyRight(Node right, int level)
		{
			TreeItem rightText = new TreeItem(right.Title, right.Nodes.Count == 0 ? TreeItem.State.None : TreeItem.State.Expanded, (int)right.NodeType);
			rightText.Tag = right;

			TreeLine tLine = new TreeLine(rightText, new NullTreeItem(), "", level, TreeLine.Comparing.RightOne);
			comparingResult_.Add(tLine);
		}

		private Node FindChildNodeByName(string name, Node node, NodesCollection processedNodes)
		{
			if(node == null)
				return null;

			foreach(Node nd in node.Nodes)
			{
				if((nd.Title == name) && (!processedNodes.Contains(nd)))
				{
					return nd;
				}
			}

			return null;
		}
	}
}
