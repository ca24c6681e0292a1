using System;
using System.Drawing;
using System.Windows.Forms;

namespace Updator
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form_Updator());
        }

        /// <summary>
        /// Gives the form its colours: the form and the info panels take the back colour, the
        /// buttons the button colour with white text.
        /// </summary>
        public static void Set_Theme(Form form, Panel panel1, Panel panel2, Panel panel3, Button btn1, Button btn2, Button btn3, Button btn4)
        {
            Color back = Color.FromArgb(206, 206, 206);
            Color button = Color.FromArgb(0, 145, 134);
            form.BackColor = back;
            foreach (Panel panel in new[] { panel1, panel2, panel3 })
                panel.BackColor = back;
            foreach (Button btn in new[] { btn1, btn2, btn3, btn4 })
            {
                btn.BackColor = button;
                btn.ForeColor = Color.White;
            }
        }
    }
}
