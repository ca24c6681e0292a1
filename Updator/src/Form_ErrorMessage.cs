/*
 * Shows the given error lines in a read-only text box that fills the form and scrolls both ways,
 * in a right-to-left window centred on its parent.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Updator
{
    /// <summary>
    /// Lists the lines of what went wrong during an update.
    /// </summary>
    public class Form_ErrorMessage : Form
    {
        public Form_ErrorMessage(List<string> StrMsg)
        {
            TextBox txt_Error = new TextBox();
            txt_Error.Multiline = true;
            txt_Error.ReadOnly = true;
            txt_Error.ScrollBars = ScrollBars.Both;
            txt_Error.Dock = DockStyle.Fill;
            // Each list entry becomes one line, so an empty list leaves the box blank.
            txt_Error.Lines = StrMsg.ToArray();
            Controls.Add(txt_Error);
            Text = "خطا";
            RightToLeft = RightToLeft.Yes;
            StartPosition = FormStartPosition.CenterParent;
            Size = new Size(600, 400);
        }
    }
}
