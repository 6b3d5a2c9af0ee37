using System.Windows.Forms;

namespace GALRALIX
{
	/// <summary>
	/// Untyped base for the containers below. Each derived interface adds a typed indexer and typed
	/// Add and Remove overloads.
	/// </summary>
	public interface IContainer
	{
		int Count { get; }
		void Add(object value);
		void AddRange(object[] collection);
		void Remove(object value);
		void RemoveAll();
	}
	
	public interface IContainerItem
	{
		object Value { get; set; }		
	}
	
	/// <summary>
	/// Holds command bars, which are themselves containers of command bar items.
	/// </summary>
	public interface ICommandBarContainer : IContainer
	{
		ICommandBar this[int index] { get; set; }

		void Add(ICommandBar commandBar);
		void Remove(ICommandBar commandBar);
	}

	public interface ICommandBar : IContainer
	{
		ICommandBarItem this[int index] { get; set; }

		void Add(ICommandBarItem commandBar);
		void Remove(ICommandBarItem commandBar);
	}

	public interface IStatusBar : IContainer
	{
		IStatusBarItem this[int index] { get; set; }

		void Add(IStatusBarItem statusBarItem);
		void Remove(IStatusBarItem statusBarItem);
	}
	
	public interface IViewContainer : IContainer
	{
		IView this[int index] { get; set; }
		
		void Add(IView view);
		void Remove(IView view);
	}

	/// <summary>
	/// An item of a command bar: a button, a menu.
	/// </summary>
	public interface ICommandBarItem
	{
	}

	/// <summary>
	/// A panel of the status bar.
	/// </summary>
	public interface IStatusBarItem
	{
	}

	/// <summary>
	/// A view held by a view container: a viewer page.
	/// </summary>
	public interface IView
	{
	}
}
