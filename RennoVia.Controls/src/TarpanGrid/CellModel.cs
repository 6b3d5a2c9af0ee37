using System;

namespace TarpanGrid
{
	/// <summary>
	/// Describes the values a cell holds and how they are shown as text.
	/// </summary>
	public interface ICellModel
	{
		/// <summary>
		/// Type of the values the cell holds.
		/// </summary>
		Type ValueType { get; }

		/// <summary>
		/// Text shown for a value; a null value shows as an empty string.
		/// </summary>
		string ValueToString(object p_Value);
	}

	/// <summary>
	/// Helpers that build cell parts.
	/// </summary>
	public sealed class Utility
	{
		private Utility()
		{
		}

		/// <summary>
		/// Model for values of p_Type. Formattable values (numbers, dates) are written with
		/// p_FormatProvider, or with the current culture when it is null.
		/// </summary>
		public static ICellModel CreateCellModel(Type p_Type, IFormatProvider p_FormatProvider)
		{
			return new CellModel(p_Type, p_FormatProvider);
		}

		private class CellModel : ICellModel
		{
			private Type valueType;
			private IFormatProvider formatProvider;

			public CellModel(Type p_Type, IFormatProvider p_FormatProvider)
			{
				valueType = p_Type;
				formatProvider = p_FormatProvider;
			}

			public Type ValueType
			{
				get { return valueType; }
			}

			public string ValueToString(object p_Value)
			{
				if (p_Value == null)
					return "";
				if (p_Value is IFormattable)
					return ((IFormattable)p_Value).ToString(null, formatProvider);
				return p_Value.ToString();
			}
		}
	}
}
