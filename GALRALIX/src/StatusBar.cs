using System.Windows.Forms;

namespace GALRALIX
{
	/// <summary>
	/// Implements IStatusBar over the Windows Forms status bar: its items are the bar's panels.
	/// </summary>
	public class StatusBar : System.Windows.Forms.StatusBar, IStatusBar
	{
		/// <summary>
		/// Creates new object of StatusBar
		/// </summary>
		public StatusBar()
		{
		}

		#region Collection

		public IStatusBarItem this[int index]
		{
			get
			{
				return (IStatusBarItem)(object) Panels[index];
			}
			set
			{
				Panels[index] = (StatusBarPanel)(object) value;
			}
		}

		public int Count
		{
			get
			{
				return Panels.Count;
			}
		}

		public void Add(IStatusBarItem statusBarItem)
		{
			Add((object)statusBarItem);
		}

		/// <summary>
		/// The value must be a StatusBarPanel, or the cast throws InvalidCastException.
		/// </summary>
		public void Add(object value)
		{
			Panels.Add((StatusBarPanel)value);
		}

		public void AddRange(object[] collection)
		{
			foreach (object value in collection)
			{
				Add(value);
			}
		}

		public void Remove(IStatusBarItem statusBarItem)
		{
			Remove((object)statusBarItem);
		}

		public void Remove(object value)
		{
			Panels.Remove((StatusBarPanel)value);
		}

		public void RemoveAll()
		{
			Panels.Clear();
		}

		#endregion
	}
}
