/*
 * A node of a bookmark tree. Each bookmark holds a title, a selection, a node, a value, a property
 * and a grid, plus child bookmarks in Nodes. A child's parent field is set to this bookmark when
 * it is added. Equality defers to EqualsValue, while the hash code is the base one.
 */
using System;
using RennoVia.Controls;
using GALRALIX.DatabaseModel.Collections;

namespace GALRALIX.DatabaseModel.Database
{
	public class Bookmark : DataEntity
	{

		private Selection selection;
		private Node node;
		private Value _value;
		private Value _property;

		#region Properties.

		private GridValue gridValue;

		public GridValue GridValue
		{
			get
			{
				return gridValue;
			}
			set
			{
				gridValue = value;
			}
		}

		public BookmarksCollection Nodes
		{
			get { return bookmarks; }
			set { bookmarks = value; }
		}

		public Selection Selection
		{
			get	{return selection;}
			set	{selection = value;}
		}
		public Value Value
		{
			get {return _value;}
			set {_value = value;}
		}
		public Value Property
		{
			get {return _property;}
			set {_property = value;}
		}


		private string title = "";

		public string Title
		{
			get	{return title;}
			set	{title = value;}
		}

		public Node Node
		{
			get	{return node;}
			set	{node = value;}
		}

		#endregion

		BookmarksCollection bookmarks = new BookmarksCollection();
		
		public Bookmark()
		{
		}

		/// <summary>
		/// Only this constructor hooks Inserted, so children inserted directly into Nodes get their
		/// parent set only on bookmarks created with a title.
		/// </summary>
		public Bookmark(string title)
		{
			this.Title = title;
			bookmarks.Inserted += new RennoVia.Controls.Common.CollectionChange(bookmarks_Inserted);
		}

		/// <summary>
		/// Parent is assigned before the child enters the collection.
		/// </summary>
		internal int Add(Bookmark value)
		{
			value.parent = this;
			return bookmarks.Add(value);
		}

		public void BookmarkChanged(object sender, EventArgs e)
		{
			Bookmark bookmark = (Bookmark)sender;
			bookmark.Equals(this);
		}

		

		#region Overridden functions 

		public override string ToString()
		{
			return Title;
		}
		
		public override bool Equals(object obj)
		{
			return this.EqualsValue(obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		#endregion


		private void bookmarks_Inserted(int index, object child)
		{
			((Bookmark)child).parent = this;
		}
	}
}
