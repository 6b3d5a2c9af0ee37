/*
 * Exposes one shared, lazily created object through which three parameterless notifications are
 * raised by one part of the program and handled by another: main form shown, start form closed and
 * text search.
 */
namespace GALRALIX
{
	public class ManagerProxy
	{
		private static ManagerProxy instance = null;

		public ManagerProxy()
		{
		}

		public delegate void MainFormShowHandler();
		public event MainFormShowHandler MainFormShow;

		public void OnMainFormShow()
		{
			// Invoking a null delegate throws, so with no subscribers this call does nothing.
			if (MainFormShow != null) MainFormShow();
		}

		public static ManagerProxy Instance
		{
			get
			{
				// Created on first use and reused afterwards, though the public constructor still
				// allows separate instances.
				if (instance == null) instance = new ManagerProxy();
				return instance;
			}
		}

		public delegate void StartFormClosedHandler();
		public event StartFormClosedHandler StartFormClosed;

		public void OnStartFormClosed()
		{
			if (StartFormClosed != null) StartFormClosed();
		}

		public delegate void SearchTextEventHandler();
		public event SearchTextEventHandler SearchText;

		public void OnSearchText()
		{
			if (SearchText != null) SearchText();
		}
	}
}
