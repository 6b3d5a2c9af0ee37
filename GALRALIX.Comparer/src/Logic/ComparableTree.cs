/*
 * Holds the root node of one tree to compare. When the name equals Model.Database the root is the
 * already loaded Data.Root; otherwise it is opened through Model.Format. Reopening the same name
 * does nothing, and a new name closes the old tree first.
 */
using static GALRALIX.DatabaseModel.Common;
using GALRALIX.DatabaseModel.Database;

namespace GALRALIX.Comparer.Logic
{
	public class ComparableTree
	{
		private Node root_ = null;
		private string fileName_ = string.Empty;

		public ComparableTree()
		{

		}

		public void Open(string fileName)
		{
			if(fileName_ != fileName)
			{
				Close();

				if(fileName == Model.Database)
				{
					root_ = Data.Root;
				}
				else
				{
					root_ = Model.Format.OpenData(fileName);
				}

				fileName_ = fileName;
			}
		}

		public void Close()
		{
			// Only roots opened here are passed to CloseData; the shared database root is just
			// dropped.
			if((root_ != null) && (fileName_ != Model.Database))
			{
				Model.Format.CloseData(root_);
			}
			
			root_ = null;
			fileName_ = string.Empty;
		}

		public Node Root
		{
			get
			{
				return root_;
			}
		}

		public string FileName
		{
			get
			{
				return fileName_;
			}
		}

		public bool Exist
		{
			get
			{
				return (root_ != null);
			}
		}
	}
}
