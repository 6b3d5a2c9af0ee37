namespace RennoVia.Controls {
	/// <summary>
	/// Selected range of a stream view, carried by the SelectionChanged event.
	/// </summary>
	public class Selection {
		/// <summary>
		/// Start and end are stored as given, with no ordering or range check. The default is 0 to
		/// 0.
		/// </summary>
		private int start = 0;
		private int end = 0;

		public Selection() {
		}

		public Selection(int start, int end) {
			this.start = start;
			this.end = end;
		}

		public int Start {
			get { return start; }
			set { start = value; }
		}

		public int End {
			get { return end; }
			set { end = value; }
		}
	}
}
