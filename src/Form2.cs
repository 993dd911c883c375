using System;
using System.Drawing;
using System.Windows.Forms;

namespace DirectPrompt
{
     /// <summary>
     /// Help window. DPFORM keeps it docked at the right of the control window and F1 toggles it.
     /// It lists the keys that OnKeyDown and screen2_KeyDown handle, in two columns so the whole
     /// table fits the 240 pixel height of the control window.
     /// </summary>
     public class Form2 : System.Windows.Forms.Form
    {
        public Form2()
        {
            this.Text = "Direct Prompt Help";
            this.Width = 380;
            ShowIcon = false;
            ShowInTaskbar = false;
            MaximizeBox = false;
            MinimizeBox = false;
            Font = new System.Drawing.Font(FontFamily.GenericMonospace, 8.0f);
            Label keys1 = new Label();
            keys1.Text = "O      open a text file\n" +
                         "Up     scroll up\n" +
                         "Down   scroll down\n" +
                         "Space  pause / resume\n" +
                         "Right  faster\n" +
                         "Left   slower\n" +
                         "L      align left\n" +
                         "C      align centre\n" +
                         "R      align right\n" +
                         "Z      page back";
            Label keys2 = new Label();
            keys2.Text = "X      page forward\n" +
                         "F      mirror prompt screen\n" +
                         "I      invert colours\n" +
                         "H      keep on top on / off\n" +
                         "F1     help on / off\n" +
                         "Ctrl+Q back to start\n" +
                         "Ctrl+1 prompt on monitor 1\n" +
                         "Ctrl+2 prompt on monitor 2\n" +
                         "Esc    quit";
            keys1.Dock = DockStyle.Left;
            keys1.Width = 170;
            keys2.Dock = DockStyle.Fill;
            Controls.Add(keys2);
            Controls.Add(keys1);
        }
        /// <summary>
        /// Mono drops the window manager's on-top state when the window is hidden, so each show
        /// sets it again, keeping the TopMost that DPFORM gave.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible && TopMost)
            {
                TopMost = false;
                TopMost = true;
            }
        }
    }
}
