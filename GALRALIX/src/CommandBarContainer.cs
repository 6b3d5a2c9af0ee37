using System.Windows.Forms;
using System.Collections;

namespace GALRALIX
{
	/// <summary>
	/// Implements ICommandBarContainer: the panel above the main window's content that holds its
	/// command bars, the toolbar and the menu bar. A menu bar is no control, so it becomes the
	/// ParentControl's menu; set ParentControl before adding one.
	/// </summary>
	public class CommandBarContainer : Panel, ICommandBarContainer
	{
		#region Initialization

		/// <summary>
		/// The command bars in the order they were added.
		/// </summary>
		private ArrayList items = new ArrayList();

		private Form parentControl = null;

		/// <summary>
		/// Creates new object of CommandBarContainer
		/// </summary>
		public CommandBarContainer()
		{
		}

		#endregion

		/// <summary>
		/// The form whose menu the menu bar becomes.
		/// </summary>
		public Form ParentControl
		{
			get
			{
				return parentControl;
			}
			set
			{
				parentControl = value;
			}
		}

		#region Collection

		public ICommandBar this[int index]
		{
			get
			{
				return (ICommandBar) items[index];
			}
			set
			{
				Remove(items[index]);
				Insert(index, value);
			}
		}

		public int Count
		{
			get
			{
				return items.Count;
			}
		}

		public void Add(ICommandBar commandBar)
		{
			Add((object)commandBar);
		}

		/// <summary>
		/// A menu bar becomes the parent form's menu, any other command bar a control of the panel.
		/// </summary>
		public void Add(object value)
		{
			Insert(items.Count, value);
		}

		public void AddRange(object[] collection)
		{
			foreach (object value in collection)
			{
				Add(value);
			}
		}

		public void Remove(ICommandBar commandBar)
		{
			Remove((object)commandBar);
		}

		public void Remove(object value)
		{
			items.Remove(value);
			if (value is MainMenu)
			{
				if (parentControl.Menu == value)
					parentControl.Menu = null;
			}
			else
			{
				this.Controls.Remove((Control)value);
			}
		}

		public void RemoveAll()
		{
			while (items.Count != 0)
			{
				Remove(items[items.Count - 1]);
			}
		}

		#endregion

		private void Insert(int index, object value)
		{
			items.Insert(index, value);
			if (value is MainMenu)
			{
				parentControl.Menu = (MainMenu)value;
			}
			else
			{
				this.Controls.Add((Control)value);
			}
		}
	}
}
