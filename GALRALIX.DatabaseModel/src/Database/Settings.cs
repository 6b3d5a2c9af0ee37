/*
 * Per-node or per-row display state: a check state, Unchecked by default, and an optional property
 * node. Clone copies the check state and deep-clones the property node through Node.Clone.
 */
namespace GALRALIX.DatabaseModel.Database
{
	using System;
	using System.Windows.Forms;

	public class Settings : ICloneable
	{
		public Settings()
		{
		}
		
		private CheckState checkState = CheckState.Unchecked;

		public CheckState CheckState
		{
			get
			{
				return checkState;
			}
			set
			{
				checkState = value;
			}
		}

		private Node property = null;

		public Node Property
		{
			get
			{
				return property;
			}
			set
			{
				property = value;
			}
		}

		protected void CopyTo(ref Settings settings)
		{
			settings.checkState = this.checkState;

			if (property != null)
			{
				settings.property = (Node)this.property.Clone();
			}
		}


		#region ICloneable Members

		public object Clone()
		{
			Settings settings = new Settings();
			this.CopyTo(ref settings);
			return settings;
		}

		#endregion
	}
}
