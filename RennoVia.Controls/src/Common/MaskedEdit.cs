using System;
using System.Windows.Forms;

namespace RennoVia.Controls.Common
{
	/// <summary>
	/// TextBox that edits its text through an input mask. In the mask 'H' stands for one hex
	/// digit; every other character is a literal that stays in place. Empty places show
	/// InputChar. Typing overwrites the place at the caret and moves to the next one, Backspace
	/// and Delete put InputChar back; the caret always selects the one place it is on. While the
	/// mask type is None the box is a plain TextBox.
	/// </summary>
	public class MaskedEdit : System.Windows.Forms.TextBox
	{
		#region InputMaskType
		/// <summary>
		/// Kind of mask in force
		/// </summary>
		public enum InputMaskType
		{
			/// <summary>
			/// No mask: plain text input
			/// </summary>
			None,
			/// <summary>
			/// The mask set in InputMask
			/// </summary>
			Custom,
			/// <summary>
			/// Hex digits, with the mask set in InputMask
			/// </summary>
			Hex
		}
		#endregion

		#region variables
		/// <summary>
		/// Mask in force; derived classes switch it to None while they write Text themselves.
		/// </summary>
		protected InputMaskType m_maskType = InputMaskType.None;

		private string m_inputMask = string.Empty;
		private char m_inputChar = '_';
		private bool m_errorInvalid = true;
		#endregion

		public MaskedEdit()
		{
		}

		#region properties
		/// <summary>
		/// Input mask. Setting it turns the mask on (or off, when empty) and replaces the text
		/// with the empty mask, e.g. "HH HH" gives "__ __".
		/// </summary>
		public string InputMask
		{
			get
			{
				return m_inputMask;
			}
			set
			{
				m_inputMask = (value == null) ? string.Empty : value;
				if (m_inputMask.Length == 0)
					m_maskType = InputMaskType.None;
				else if (m_maskType == InputMaskType.None)
					m_maskType = InputMaskType.Custom;
				this.Text = EmptyText();
			}
		}

		/// <summary>
		/// Character shown in the places not filled yet
		/// </summary>
		public char InputChar
		{
			get
			{
				return m_inputChar;
			}
			set
			{
				m_inputChar = value;
			}
		}

		/// <summary>
		/// Kind of mask in force
		/// </summary>
		public InputMaskType StdInputMask
		{
			get
			{
				return m_maskType;
			}
			set
			{
				m_maskType = value;
			}
		}

		/// <summary>
		/// When true, a key the mask refuses sounds a beep
		/// </summary>
		public bool ErrorInvalid
		{
			get
			{
				return m_errorInvalid;
			}
			set
			{
				m_errorInvalid = value;
			}
		}
		#endregion

		#region mask
		private bool MaskActive
		{
			get
			{
				return m_maskType != InputMaskType.None && m_inputMask.Length > 0;
			}
		}

		private static bool IsPlace(char maskChar)
		{
			return maskChar == 'H';
		}

		private static bool IsValid(char maskChar, char c)
		{
			switch (maskChar)
			{
				case 'H':
					return Uri.IsHexDigit(c);
			}
			return false;
		}

		/// <summary>
		/// The mask with every place shown as InputChar
		/// </summary>
		private string EmptyText()
		{
			char[] chars = m_inputMask.ToCharArray();
			for (int i = 0; i < chars.Length; i++)
			{
				if (IsPlace(chars[i]))
					chars[i] = m_inputChar;
			}
			return new string(chars);
		}

		/// <summary>
		/// The text cut or filled up to the length of the mask
		/// </summary>
		private char[] MaskedChars()
		{
			char[] chars = EmptyText().ToCharArray();
			string text = this.Text;
			for (int i = 0; i < chars.Length && i < text.Length; i++)
				chars[i] = text[i];
			return chars;
		}

		/// <summary>
		/// First place at or after index, -1 when there is none
		/// </summary>
		private int NextPlace(int index)
		{
			for (int i = Math.Max(index, 0); i < m_inputMask.Length; i++)
			{
				if (IsPlace(m_inputMask[i]))
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Last place before index, -1 when there is none
		/// </summary>
		private int PrevPlace(int index)
		{
			for (int i = Math.Min(index, m_inputMask.Length) - 1; i >= 0; i--)
			{
				if (IsPlace(m_inputMask[i]))
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Puts the caret on index, selecting the character there
		/// </summary>
		private void PlaceCaret(int index)
		{
			int length = this.Text.Length;
			if (index > length)
				index = length;
			this.SelectionStart = index;
			this.SelectionLength = (index < length) ? 1 : 0;
		}

		/// <summary>
		/// Empties the places from start to start + length - 1
		/// </summary>
		private void ClearPlaces(char[] chars, int start, int length)
		{
			for (int i = start; i < start + length && i < chars.Length; i++)
			{
				if (IsPlace(m_inputMask[i]))
					chars[i] = m_inputChar;
			}
		}

		private void Refuse()
		{
			if (m_errorInvalid)
				System.Media.SystemSounds.Beep.Play();
		}
		#endregion

		#region input
		/// <summary>
		/// Writes a typed character into the place at the caret. A selection longer than one
		/// character is emptied first.
		/// </summary>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			if (e.Handled || !MaskActive)
				return;
			e.Handled = true;
			char c = e.KeyChar;
			if (Char.IsControl(c))
				return;

			int start = this.SelectionStart;
			char[] chars = MaskedChars();
			if (this.SelectionLength > 1)
				ClearPlaces(chars, start, this.SelectionLength);
			int place = NextPlace(start);
			if (place == -1 || !IsValid(m_inputMask[place], c))
			{
				Refuse();
				return;
			}
			chars[place] = c;
			this.Text = new string(chars);
			// The mask may have grown in a TextChanged handler, so the next place is looked up
			// afterwards.
			int next = NextPlace(place + 1);
			PlaceCaret(next == -1 ? place + 1 : next);
		}

		/// <summary>
		/// Delete empties the selected places (or the one at the caret), Backspace the place
		/// before the caret.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (MaskActive)
			{
				int start = this.SelectionStart;
				char[] chars;
				switch (keyData)
				{
					case Keys.Delete:
						chars = MaskedChars();
						ClearPlaces(chars, start, Math.Max(this.SelectionLength, 1));
						this.Text = new string(chars);
						PlaceCaret(start);
						return true;
					case Keys.Back:
						chars = MaskedChars();
						if (this.SelectionLength > 1)
						{
							ClearPlaces(chars, start, this.SelectionLength);
						}
						else
						{
							start = PrevPlace(start);
							if (start == -1)
								return true;
							chars[start] = m_inputChar;
						}
						this.Text = new string(chars);
						PlaceCaret(start);
						return true;
				}
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}
		#endregion
	}
}
