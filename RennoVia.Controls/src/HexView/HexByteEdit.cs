/*
 * Edits a byte sequence as space-separated pairs of hexadecimal digits on top of MaskedEdit,
 * growing the mask by one empty "HH" group whenever the last group fills so another byte can be
 * typed. OnTextChanged grows the mask or drops a surplus empty trailing group. Paste, cut and
 * delete, whether from keys or from the matching window messages, are routed to handlers that edit
 * the raw text and then call UpdateText to rebuild text and mask from the hex digits alone. Each
 * internal rewrite raises freez and sets m_maskType to None around the Text assignment, then
 * restores Custom and clears freez. HexData converts between the displayed groups and a byte
 * array.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.Text;
using RennoVia.Controls.Common;

namespace RennoVia.Controls.HexView
{
    /// <summary>
    /// HexByte Class
    /// </summary>
    public class HexByteEdit:MaskedEdit
    {
        /// <summary>
        /// Set while the control rewrites its own Text or InputMask; OnTextChanged returns at once
        /// while it is true, so those rewrites neither re-enter the grow and shrink logic nor raise
        /// TextChanged.
        /// </summary>
        bool freez = false;
        
        /// <summary>
        /// Constructor of HexByte Class
        /// </summary>
        public HexByteEdit()
        {
            // Starts with a single two-digit group; further groups are added as the text fills.
            this.InputMask = "HH";
            
        }

        /// <summary>
        /// TextChange Method
        /// </summary>
        /// <param name="e">event object</param>
        override protected void OnTextChanged(EventArgs e)
        {
            // Both early returns skip base.OnTextChanged, so TextChanged is not raised for
            // internal rewrites or for text shorter than one group.
            if (freez)
            {
                return;
            }
            if (this.Text.Length < 2)
            {
                return;
            }
            // Neither position of the last group holds the placeholder, so the final byte is
            // complete and one more " HH" group is appended to the mask.
            if (this.Text[this.Text.Length - 2] != this.InputChar && this.Text[this.Text.Length - 1] != this.InputChar)
            {
                freez = true;
                // Assigning InputMask may reshape Text, so the old text is kept as it was and only
                // the characters beyond its length are taken from the reshaped text.
                string oldText = this.Text;
                this.InputMask = this.InputMask + " HH";
                string newText = this.Text;
                newText = newText.Remove(0, oldText.Length);
                newText = oldText + newText;
                // Text is written with the mask type set to None while freez is raised, then
                // Custom is restored; the same bracket recurs in every internal rewrite below.
                this.m_maskType = InputMaskType.None;
                this.Text = newText;
                this.m_maskType = InputMaskType.Custom;
                freez = false;
                base.OnTextChanged(e);
                return;
            }
            // Only a mask of three or more groups can hold a surplus empty group ("HH HH HH" is 8
            // characters, "HH HH" is 5), so shorter masks are never shrunk.
            if (this.InputMask.Length > 5)
            {
                if (this.Text[this.Text.Length - 2] == this.InputChar && this.Text[this.Text.Length - 1] == this.InputChar)
                {
                    // Length-4 and Length-5 are the two digits of the second-last group, so this
                    // fires only when the last two groups are both empty.
                    if (this.Text[this.Text.Length - 4] == this.InputChar && this.Text[this.Text.Length - 5] == this.InputChar)
                    {
                        freez = true;
                        // Example "AB __ __" (length 8): the caret goes to index 1, the digit
                        // before the empty groups, and Remove(4, 3) on text and mask drops one
                        // empty group, leaving "AB __" and "HH HH".
                        this.Select(this.Text.Length - 7, 1);
                        string txt = this.Text;
                        txt = txt.Remove(txt.Length - 4, 3);
                        this.InputMask = this.InputMask.Remove(this.InputMask.Length - 4, 3);
                        this.m_maskType = InputMaskType.None;
                        this.Text = txt;
                        this.m_maskType = InputMaskType.Custom;
                        freez = false;
                    }
                }
            }
            base.OnTextChanged(e);
        }
        
        /// <summary>
        /// OnKeyPress Method
        /// </summary>
        /// <param name="e">event object</param>
        override protected void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
        }

        /// <summary>
        /// ProcessCmdKey Method
        /// </summary>
        /// <param name="msg">Message</param>
        /// <param name="keyData">keyData</param>
        /// <returns>Method executing condition</returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            int currentCursorPosition = this.SelectionStart;
            string val = this.Text;
            string cmpStr = Clipboard.GetText();
            int selLength = this.SelectionLength; 
            switch (keyData)
            {
                case Keys.Delete:
                    // A selection covering the whole text resets the control to one empty group
                    // through DeleteText.
                    if (DeleteText())
                    {
                        return true;
                    }
                    // With the caret on the last character, Delete is consumed and nothing is
                    // removed.
                    if (currentCursorPosition == this.Text.Length-1)
                    {
                        return true;
                    }
                    // On the second-last character the base handler deletes, then the
                    // one-character selection is put back on that same position.
                    if (currentCursorPosition == this.Text.Length-2)
                    {
                        base.ProcessCmdKey(ref msg, keyData);
                        this.SelectionStart = this.Text.Length - 2;
                        this.SelectionLength = 1;
                        return true;
                    }
                    // Elsewhere, after the base delete, a one-character selection is advanced by
                    // MoveToNextChar, which skips a group separator.
                    base.ProcessCmdKey(ref msg, keyData);
                    if(this.SelectionLength ==1)
                        MoveToNextChar();
                    return true;
                // Paste and cut shortcuts go through InsertText and CutText so the result is
                // regrouped; returning true stops the base control from handling them as well.
                case Keys.Shift | Keys.Insert:
                case Keys.Control | Keys.V:
                    InsertText();
                    return true;
                case Keys.Shift | Keys.Delete:
                case Keys.Control | Keys.X :
                    
                    CutText(); 
                    return true;
                case Keys.Control | Keys.Insert:
                case Keys.Control | Keys.C:
                    this.Copy();
                    return true;
                case Keys.Control | Keys.A:
                    this.SelectAll();
                    return true;
            }
            
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Move current cursor to next character
        /// </summary>
        void MoveToNextChar()
        {
            // Advances the one-character selection, jumping over a space between groups: in "AB
            // CD" with the caret at 1, index 2 is a space, so the caret moves to 3.
            int currentCursorPosition = SelectionStart;
            int length = this.Text.Length;
            // On the last character the caret first steps back two; in "AB __" from index 4 it
            // goes to 2 and then ends at 3, the first digit of the last group.
            if (currentCursorPosition ==length-1 )
            {
                this.SelectionStart = this.SelectionStart - 2;
                this.SelectionLength = 1;
            }
            if (this.Text[this.SelectionStart + 1] == ' ')
            {
                this.SelectionStart = this.SelectionStart + 2;
            }
            else
            {
                this.SelectionStart = this.SelectionStart + 1;
            }
            this.SelectionLength = 1;
        }

        /// <summary>
        /// Handles clipboard clear, paste and cut messages
        /// </summary>
        /// <param name="m">Message</param>
        override protected void WndProc(ref Message m)
        {
            // Clear, paste and cut messages, which can arrive without a key press, run the same
            // code as the keyboard shortcuts instead of the base window procedure; every other
            // message goes to the base.
            switch (m.Msg)
            {
                    
                case WM_CLEAR:
                    this.ProcessCmdKey(ref m,Keys.Delete);
                    break;
                case WM_PASTE:
                    InsertText();
                    break;
                case WM_CUT:
                    CutText();
                    break;
                default:
                    base.WndProc(ref m);
                    
                    break;
            }
        }
        #region InnerGears
        /// <summary>
        /// Standard Win32 message identifiers for paste, cut and clear.
        /// </summary>
        const int WM_PASTE = 0x0302;
        const int WM_CUT = 0x0300;
        const int WM_CLEAR = 0x0303;

        /// <summary>
        /// Deletes all selected tex
        /// </summary>
        /// <returns>Deletion status</returns>
        bool DeleteText()
        {
            // Only a selection starting at 0 and spanning the whole text counts; the control then
            // returns to one empty group with the first character selected, and true tells
            // ProcessCmdKey the Delete is handled.
            if (this.Text.Length == this.SelectionLength && this.SelectionStart == 0)
            {
                this.Text = string.Empty;
                this.InputMask = "HH";
                this.SelectionStart = 0;
                this.SelectionLength = 1;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Cut Text 
        /// </summary>
        void CutText()
        {
            // With nothing selected the clipboard and text are left untouched.
            if (this.SelectionLength == 0)
            {
                return;
            }
            int currentCursorPosition = this.SelectionStart;
            Clipboard.SetDataObject(this.SelectedText);
            
            freez = true;
            m_maskType = InputMaskType.None;
            // The selection is cut from the raw text, separators and placeholders included;
            // UpdateText then regroups the remaining digits and the caret returns to where the cut
            // began.
            this.Text = this.Text.Remove(this.SelectionStart, this.SelectionLength);
            m_maskType = InputMaskType.Custom;
            freez = false;
            UpdateText();
            this.SelectionStart = currentCursorPosition;
            this.SelectionLength = 1;
        }
        
        /// <summary>
        /// Update Format of Input
        /// </summary>
        void UpdateText()
        {
            // Rebuilds text and mask from the hex digits alone: spaces and '_' are stripped and
            // the digits are regrouped in pairs.
            freez = true;
            string txt = this.Text;
            string newFormatTxt = string.Empty;
            this.InputMask = string.Empty;
            txt = txt.Replace(" ", "").Replace("_", "");
            // An even digit count means the last group is full, so an empty "__" group is appended
            // (with no leading space when there are no digits); an odd count pads the last group
            // with one '_'. Examples: "ABC" gives "AB C_", "ABCD" gives "AB CD __", and no digits
            // give "__".
            bool second = (txt.Length % 2) == 0;
            for (int i = 0; i < txt.Length; i++)
            {
                
                if (i != 0 && (i % 2) == 0)
                {
                    newFormatTxt += " ";    
                }
                newFormatTxt += txt[i];
             }
            if (second)
                newFormatTxt += txt.Length == 0 ? "__" : " __";
            else
                newFormatTxt += "_";
            // n groups take 3n-1 characters, so length / 3 is n-1 and the inclusive loop emits n
            // "HH" groups; "AB CD __" has 8 characters, giving 2 and so three groups.
            int length = newFormatTxt.Length;
            int inmaskCount = 3;
            int maxInputCount = length / inmaskCount;
            string val = string.Empty;

            for (int j = 0; j <= maxInputCount; j++)
            {
                if (j == 0)
                {
                    val = "HH";
                }
                else
                {
                    val = val + " HH";
                }
            }
            this.InputMask = val;
            this.m_maskType = InputMaskType.None;
            this.Text = newFormatTxt;
            this.m_maskType = InputMaskType.Custom;
            freez = false;
        }
        
        /// <summary>
        /// Insert Text Method
        /// </summary>
        void InsertText()
        {
            // Exceptions during the paste are swallowed; when the clipboard holds no text the cast
            // yields null, Regex.Replace in MakeHexFormat throws, and the paste ends before the
            // text is changed.
            try
            {
                // Holds the selection start taken before any edits; it moves back with
                // SelectionStart when a trailing placeholder is dropped and later places the caret
                // after the pasted digits.
                int currentSelectionLength = this.SelectionStart;
                string val = this.Text;
                
                string cmpStr = (string) Clipboard.GetDataObject().GetData(DataFormats.Text);
                cmpStr = MakeHexFormat(cmpStr);
                // A selection of other than one character is deleted first; if a '_' is then left
                // at the end it is removed, and the insert point moves back one to match.
                if (this.SelectionLength != 1)
                {
                    val = val.Remove(this.SelectionStart, this.SelectionLength);
                    if (val.Length != 0)
                    {
                        if (val[val.Length - 1] == '_')
                        {
                            val = val.Remove(val.Length-1,1);
                            this.SelectionStart--;
                            currentSelectionLength--;
                        }
                    }
                }
                // The formatted clipboard digits go into the raw text at the selection start, then
                // UpdateText regroups the whole string and rebuilds the mask.
                val = val.Insert(this.SelectionStart, cmpStr);
                freez = true;
                this.m_maskType = InputMaskType.None;
                this.Text = val;
                this.m_maskType = InputMaskType.Custom;
                freez = false;
                UpdateText();
                // The caret goes just past the pasted text, and if that lands on a group separator
                // it moves one further onto the next digit.
                this.SelectionStart = currentSelectionLength + cmpStr.Length;
                base.SelectionLength = 1;
                if (this.Text.Length > this.SelectionStart)
                {
                    if (this.Text[this.SelectionStart] == ' ')
                    {
                        this.SelectionStart = currentSelectionLength + cmpStr.Length + 1;
                    }
                }
            }
            catch (Exception)
            {
            }
           
        }

        /// <summary>
        /// Check for Valid String
        /// </summary>
        /// <param name="text">Input text</param>
        /// <returns>True if Valid else false</returns>
        private bool isValidHex(string text)
        {
            // Spaces and '_' are skipped; the first character that is not a hex digit makes the
            // result false, and an empty string counts as valid.
            bool val = true;
            char[] charArr = text.ToCharArray();
            for (int i = 0; i < charArr.Length; i++)
            {
                if (charArr[i] == ' ' || charArr[i] == '_')
                {
                }
                else
                {
                    val = System.Text.RegularExpressions.Regex.IsMatch(charArr[i].ToString(), "[0-9A-Fa-f]");
                    if (val == false)
                    {
                        return val;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Remove Non Hex Character From input string
        /// </summary>
        /// <param name="text">Input string</param>
        /// <returns>Valid string</returns>
        private string CutNonHexChars(string text)
        {
            // Keeps only the characters 0-9, A-F and a-f, in order; "0x1G2" becomes "012".
            StringBuilder strBldr = new StringBuilder();
            bool val = true;
            for (int i = 0; i < text.Length; i++)
            {
                val = System.Text.RegularExpressions.Regex.IsMatch(text[i].ToString(), "[0-9A-Fa-f]");
                if (val == true)
                {
                    strBldr.Append(text[i]);
                }
            }
            return strBldr.ToString();
        }

        /// <summary>
        /// Convert Normal String To Hex format
        /// </summary>
        /// <param name="text">input Text</param>
        /// <returns>Formated text</returns>
        private string MakeHexFormat(string text)
        {
            // Drops non-hex characters, then writes the rest in pairs with a space before every
            // even index; "ab-12-c" becomes "ab 12 c".
            StringBuilder strBldr = new StringBuilder();
            bool val = true;
            text = System.Text.RegularExpressions.Regex.Replace(text, "[^0-9^A-Fa-f]*", "");
            for (int i = 0; i < text.Length; i++)
            {
                val = System.Text.RegularExpressions.Regex.IsMatch(text[i].ToString(), "[0-9A-Fa-f]");
                if (val == true && i != 0 && ((i % 2) == 0))
                {
                    strBldr.Append(' ');
                }
                if (val == true)
                {
                    strBldr.Append(text[i]);
                }
            }
            return strBldr.ToString();
        }
        #endregion

        /// <summary>
        /// Hex Data (Read/Write property)
        /// </summary>
        public byte[] HexData
        {
            get
            {
                // Splits on spaces and scans backward for the last group with no '_'; the groups
                // after it, empty or half-filled, are ignored, and text with no complete group
                // gives an empty array.
                string val = this.Text;
                string[] strArr;
                strArr = val.Split(' ');
                int shortHexIndex = -1;

                
                shortHexIndex = strArr.Length - 1;
                for (; shortHexIndex >= 0; shortHexIndex--)
                {
                    if (strArr[shortHexIndex].IndexOf('_') == -1)
                    {
                        break;
                    }
                }
                
                if (shortHexIndex == -1)
                {
                    return new byte[0];
                }
                byte[] retByte = new byte[shortHexIndex+1];
                for (int i = 0; i <= shortHexIndex; i++)
                {
                    // Earlier groups may still contain a placeholder, which is read as 0, and a
                    // group that fails to parse becomes 0; "A_ CD __" gives { 0xA0, 0xCD }.
                    string str = strArr[i].Replace('_', '0');
                    try
                    {
                        retByte[i] = Convert.ToByte(str, 16);
                    }
                    catch
                    {
                        retByte[i] = 0;
                    }
                    
                }
                return retByte;
            }
            set
            {
                // A null or empty array resets the control to one empty group.
                if (value == null || value.Length==0)
                {
                    freez = true;
                    this.InputMask = "HH";
                    this.m_maskType = InputMaskType.None;
                    this.Text= "__";
                    this.m_maskType = InputMaskType.Custom;
                    freez = false;
                    return;
                }
                string retVal = string.Empty;
                string maskVal = string.Empty;
                for (int i = 0; i < value.Length; i++)
                {
                    if (i != 0)
                    {
                        retVal += " ";
                        maskVal += " ";
                    }
                    // Each byte becomes two uppercase hex digits, and one empty group is added to
                    // both text and mask; { 0x0F, 0xA0 } gives "0F A0 __" with mask "HH HH HH".
                    retVal += string.Format("{0:X2}" ,value[i]);
                    maskVal += "HH";
                }
                retVal += " __";
                maskVal += " HH";
                // freez stops OnTextChanged from adding or dropping groups while this text and
                // mask are written.
                freez = true;
                this.InputMask = maskVal;
                this.m_maskType = InputMaskType.None;
                this.Text = retVal;
                this.m_maskType = InputMaskType.Custom;
                freez = false;
            }
        }
    }
}
