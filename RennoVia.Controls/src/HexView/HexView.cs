using System;

namespace RennoVia.Controls.HexView
{
	/// <summary>
	/// Exception class for HexView
	/// </summary>
	public class HexViewException: Exception
	{
		/// <summary>
		/// Constructor for exeption class HexView.
		/// </summary>
		public HexViewException():base("Hex view error") 
		{}

		/// <summary>
		/// Constructor for exeption class HexView.
		/// </summary>
		/// <param name="m">Exception message</param>
		public HexViewException(string m):base(m)
		{}
	}


	/// <summary>
	/// Exception class BytesView
	/// </summary>
	public class BytesViewException: HexViewException
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public BytesViewException():base("Wrong BytesView format") 
		{}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="m">Exception message</param>
		public BytesViewException(string m):base(m)
		{}
	}


	/// <summary>
	/// Exception class DrawHexView.
	/// </summary>
	public class DrawHexViewException: HexViewException
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public DrawHexViewException():base("Draw hex view error") 
		{}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="m">Exception message</param>
		public DrawHexViewException(string m):base(m)
		{}
	}
}
