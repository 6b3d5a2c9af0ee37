using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml.Serialization;
using GALRALIX.DatabaseModel.Database;

namespace GALRALIX.DatabaseModel
{
	/// <summary>
	/// What the examiner adds to a case besides its data: bookmarks, attached files, the case
	/// details, the pictures found in the devices and the check states of nodes and rows. The
	/// whole object is written as XML to the "view" stream of the case's view storage.
	/// </summary>
	public class View
	{
		public delegate void BookmarkEventHandler(Bookmark bookmark);
		public delegate void AttachmentEventHandler(Attachment attachment);

		public event BookmarkEventHandler BookmarkAdded;
		public event BookmarkEventHandler BookmarkUpdated;
		public event BookmarkEventHandler BookmarkDeleted;
		public event AttachmentEventHandler AttachmentAdded;
		public event AttachmentEventHandler AttachmentDeleted;

		private Bookmark bookmarks_ = new Bookmark("Bookmarks");
		private ArrayList attachments_ = new ArrayList();
		private CaseInfo caseInfo_ = new CaseInfo();
		private Node images_ = new Node("Images");
		private int[] checkedIds_ = new int[0];
		private int[] indeterminateIds_ = new int[0];

		#region Properties
		/// <summary>
		/// The root bookmark; the bookmarks are its Nodes.
		/// </summary>
		public Bookmark Bookmarks
		{
			get
			{
				return bookmarks_;
			}
			set
			{
				bookmarks_ = value;
			}
		}

		[XmlArrayItem(typeof(Attachment))]
		public ArrayList Attachments
		{
			get
			{
				return attachments_;
			}
			set
			{
				attachments_ = value;
			}
		}

		public CaseInfo CaseInfo
		{
			get
			{
				return caseInfo_;
			}
			set
			{
				caseInfo_ = value;
			}
		}

		/// <summary>
		/// One node per device, holding a node per picture file found in it.
		/// </summary>
		public Node Images
		{
			get
			{
				return images_;
			}
			set
			{
				images_ = value;
			}
		}

		/// <summary>
		/// The ids of the checked nodes and rows, as UpdateSettings last found them.
		/// </summary>
		public int[] CheckedIds
		{
			get
			{
				return checkedIds_;
			}
			set
			{
				checkedIds_ = value;
			}
		}

		/// <summary>
		/// The ids of the partly checked nodes, as UpdateSettings last found them.
		/// </summary>
		public int[] IndeterminateIds
		{
			get
			{
				return indeterminateIds_;
			}
			set
			{
				indeterminateIds_ = value;
			}
		}
		#endregion

		#region Bookmarks and attachments
		public void AddBookmark(Bookmark bookmark)
		{
			bookmarks_.Add(bookmark);
			Common.Model.OnDatabaseChanged();
			if (BookmarkAdded != null)
				BookmarkAdded(bookmark);
		}

		public void UpdateBookmark(Bookmark bookmark)
		{
			Common.Model.OnDatabaseChanged();
			if (BookmarkUpdated != null)
				BookmarkUpdated(bookmark);
		}

		public void DeleteBookmark(Bookmark bookmark)
		{
			bookmarks_.Nodes.Remove(bookmark);
			Common.Model.OnDatabaseChanged();
			if (BookmarkDeleted != null)
				BookmarkDeleted(bookmark);
		}

		public void AddAttachment(Attachment attachment)
		{
			attachments_.Add(attachment);
			Common.Model.OnDatabaseChanged();
			if (AttachmentAdded != null)
				AttachmentAdded(attachment);
		}

		public void DeleteAttachment(Attachment attachment)
		{
			attachments_.Remove(attachment);
			Common.Model.OnDatabaseChanged();
			if (AttachmentDeleted != null)
				AttachmentDeleted(attachment);
		}
		#endregion

		#region Images
		public void AddDeviceNode(Node device)
		{
			images_.Add(device);
		}

		public void AddFileNode(Node device, Node file)
		{
			device.Add(file);
		}
		#endregion

		/// <summary>
		/// The grid of the node's view properties, kept in its settings, or null.
		/// </summary>
		public GridValue GetPropertyGrid(Node node)
		{
			if (node == null || node.Settings == null || node.Settings.Property == null)
				return null;
			return node.Settings.Property.DataEntity as GridValue;
		}

		#region Settings
		/// <summary>
		/// Takes the check states of the case's nodes and grid rows into CheckedIds and
		/// IndeterminateIds, ready to be written.
		/// </summary>
		public void UpdateSettings()
		{
			ArrayList checkedIds = new ArrayList();
			ArrayList indeterminateIds = new ArrayList();
			GetSettings(Common.Data.Root, checkedIds, indeterminateIds);
			checkedIds_ = (int[])checkedIds.ToArray(typeof(int));
			indeterminateIds_ = (int[])indeterminateIds.ToArray(typeof(int));
		}

		private void GetSettings(Node parent, ArrayList checkedIds, ArrayList indeterminateIds)
		{
			foreach (Node child in parent.Nodes)
			{
				if (child.Settings.CheckState == CheckState.Checked)
					checkedIds.Add(child.id);
				else if (child.Settings.CheckState == CheckState.Indeterminate)
					indeterminateIds.Add(child.id);
				if (child.DataEntity is GridValue)
				{
					foreach (Row row in ((GridValue)child.DataEntity).Rows)
					{
						if (row.Settings.CheckState == CheckState.Checked)
							checkedIds.Add(row.id);
					}
				}
				GetSettings(child, checkedIds, indeterminateIds);
			}
		}

		/// <summary>
		/// Gives the nodes and rows of the opened case the check states the view was saved with.
		/// </summary>
		internal void ApplySettings()
		{
			ApplySettings(Common.Data.Root);
		}

		private void ApplySettings(Node parent)
		{
			foreach (Node child in parent.Nodes)
			{
				child.Settings.CheckState = GetState(child.id);
				if (child.DataEntity is GridValue)
				{
					foreach (Row row in ((GridValue)child.DataEntity).Rows)
						row.Settings.CheckState = GetState(row.id);
				}
				ApplySettings(child);
			}
		}

		private CheckState GetState(int id)
		{
			if (Array.IndexOf(checkedIds_, id) >= 0)
				return CheckState.Checked;
			if (Array.IndexOf(indeterminateIds_, id) >= 0)
				return CheckState.Indeterminate;
			return CheckState.Unchecked;
		}
		#endregion

		/// <summary>
		/// Gives this view the handlers of the view it replaces.
		/// </summary>
		internal void KeepHandlers(View view)
		{
			BookmarkAdded = view.BookmarkAdded;
			BookmarkUpdated = view.BookmarkUpdated;
			BookmarkDeleted = view.BookmarkDeleted;
			AttachmentAdded = view.AttachmentAdded;
			AttachmentDeleted = view.AttachmentDeleted;
		}
	}
}
