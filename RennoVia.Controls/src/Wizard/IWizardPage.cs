using System;

namespace RennoVia.Controls.Wizard {
	/// <summary>
	/// A page hosted by WizardControl. The wizard calls OnEnterPage when the page is shown,
	/// OnLeavePage when another page replaces it, and OnNext/OnBack to learn where its buttons
	/// lead: -1 means the default (the next page in AddPage order for Next, the page that led here
	/// for Back), -2 keeps the wizard on this page, any other value is the id of the page to show.
	/// </summary>
	public interface IWizardPage {
		/// <summary>
		/// Page shown by Next (-1: the next page in AddPage order)
		/// </summary>
		int NextPage { get; set; }

		/// <summary>
		/// Page shown by Back (-1: the page that led here)
		/// </summary>
		int BackPage { get; set; }

		/// <summary>
		/// Id of the page in its wizard
		/// </summary>
		int SymbolicName { get; set; }

		/// <summary>
		/// Shows or hides the page
		/// </summary>
		bool VisibleWizardPage { get; set; }

		/// <summary>
		/// Wizard that hosts the page
		/// </summary>
		WizardControl Wizard { get; set; }

		void OnEnterPage(System.EventArgs args, int PrevPage);
		void OnLeavePage(System.EventArgs args);
		void OnNext(System.EventArgs args, ref int pageNext);
		void OnBack(System.EventArgs args, ref int pageBack);
		void OnCancel(System.EventArgs args);

		event EventHandler EnterPage;
		event EventHandler LeavePage;
		event EventHandler Cancel;
		event EventHandler Next;
		event EventHandler Back;
	}
}
