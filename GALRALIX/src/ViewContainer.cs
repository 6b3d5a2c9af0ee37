using GALRALIX.GUI;
using System.Windows.Forms;
using System.Collections;


namespace GALRALIX
{
	/// <summary>
	/// Реализация интерфейса IViewContainer.
	/// Класс коллекции объектов интерфейсом IView (IToolbar и т.д.).
	/// </summary>
	public class ViewContainer : Panel, IViewContainer
	{
		#region Initialization

		/// <summary>
		/// This list is used by the indexer and Count; Add and Remove change both Controls and
		/// this list.
		/// </summary>
		private ArrayList items = new ArrayList();

		/// <summary>
		/// Creates new object of ViewContainer 
		/// </summary>
		public ViewContainer()
		{
			
		}		
		
		#endregion

		#region Collection
		
		/// <summary>
		/// Collection of objects that implements IView interface.
		/// </summary>
		public IView this[int index]
		{
			get
			{
				return (IView) items[index];
			}
			set
			{
				// Stored values must implement ICommandBar, or the cast throws
				// InvalidCastException.
				items[index] = (ICommandBar) value;
			}
		}

		/// <summary>
		/// Объектов в коллекции.
		/// </summary>
		public int Count
		{
			get
			{
				return items.Count;
			}
		}

		/// <summary>
		/// Добавление объекта в коллекцию
		/// </summary>
		/// <param name="view"></param>
		public void Add(IView view)
		{
			// The view must be a Control, or the cast throws InvalidCastException.
			this.Controls.Add((Control)view);			
			items.Add(view);
		}

		/// <summary>
		/// Добавление объекта в коллекцию
		/// </summary>
		/// <param name="value"></param>
		public void Add(object value)
		{
			this.Controls.Add((Control)value);
			items.Add(value);
		}

		/// <summary>
		/// Добавление ряда объектов в коллекцию
		/// </summary>
		/// <param name="containerItem"></param>
		public void AddRange(object[] containerItem)
		{
			// The array must really be a Control[], not only hold controls, or the cast fails.
			this.Controls.AddRange( (Control[]) containerItem);
			items.AddRange(containerItem);
		}

		/// <summary>
		/// Удаление объекта в коллекции
		/// </summary>
		/// <param name="view"></param>
		public void Remove(IView view)
		{
			this.Controls.Remove((Control)view);
			items.Remove(view);
		}

		/// <summary>
		/// Удаление объекта в коллекции
		/// </summary>
		/// <param name="value"></param>
		public void Remove(object value)
		{
			this.Controls.Remove((Control)value);
			items.Remove(value);
		}

		/// <summary>
		/// Удаление всех объектов.
		/// </summary>
		public void RemoveAll()
		{
			this.Controls.Clear();			
			items.Clear();
		}

		#endregion
	}
}
