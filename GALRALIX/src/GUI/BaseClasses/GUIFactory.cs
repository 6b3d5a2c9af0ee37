/*
 * Shares one main form and one message box across the GUI; subclasses build the box in
 * CreateMessageBox, which the getter calls only when none is stored.
 */
using GALRALIX.GUI.Interfaces;
namespace GALRALIX.GUI.BaseClasses
{
	/// <summary>
	/// This class implements Abstract Factory pattern.
	/// </summary>
	public abstract class GUIFactory
	{
		#region Instance Fields
		private IMainForm mainForm = null;
		protected IMessageBox messageBox = null;

		#endregion Instance Fields
		protected GUIFactory()
		{
		}
		protected abstract IMessageBox CreateMessageBox();
		public IMainForm MainForm
		{
			get { return mainForm; }
			set { mainForm = value; }
		}

		public IMessageBox MessageBox
		{
			get 
			{
				// Assigning null through the setter makes the next read build a fresh box.
				if (messageBox == null)
				{
					messageBox = CreateMessageBox();
				}
				return messageBox;
			}
			set { messageBox = value; }
		}
	}
}
