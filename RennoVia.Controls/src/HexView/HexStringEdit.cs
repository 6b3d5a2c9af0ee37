using System;
using System.Text;
using System.Windows.Forms;

namespace RennoVia.Controls.HexView
{
    /// <summary>
    /// Text box for the text form of searched bytes, the twin of HexByteEdit: HexData gives the
    /// ASCII bytes of the text, as the text search takes them, and shows bytes as text, one
    /// character per byte, with bytes below 32 or above 127 shown as '.'.
    /// </summary>
    public class HexStringEdit : TextBox
    {
        /// <summary>
        /// Constructor of HexStringEdit Class
        /// </summary>
        public HexStringEdit()
        {
        }

        /// <summary>
        /// Hex Data (Read/Write property)
        /// </summary>
        public byte[] HexData
        {
            get
            {
                return Encoding.ASCII.GetBytes(this.Text);
            }
            set
            {
                // Null and an empty array both give an empty box.
                if (value == null || value.Length == 0)
                {
                    this.Text = string.Empty;
                    return;
                }
                this.Text = StreamTextView.ConvertBinaryString(value, 0, value.Length);
            }
        }
    }
}
