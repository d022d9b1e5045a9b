// Stand-in for the maker's Kcms library, which can't be had: a small window with a progress bar.
using System.Drawing;
using System.Windows.Forms;

namespace Kcms.Forms
{
    public class Progress : Form
    {
        private readonly ProgressBar bar = new ProgressBar();

        public Progress(int max, string title, string message)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            ClientSize = new Size(300, 60);
            Controls.Add(new Label { Text = message, Location = new Point(10, 8), Size = new Size(280, 16) });
            bar.Location = new Point(10, 28);
            bar.Size = new Size(280, 20);
            bar.Maximum = max;
            Controls.Add(bar);
        }

        /// <summary>Advances one step, then shows and repaints the window.</summary>
        public new void Show()
        {
            if (bar.Value < bar.Maximum)
                bar.Value++;
            base.Show();
            Refresh();
        }
    }

    /// <summary>The user tree of frmConfig; the form's own handlers do the dragging.</summary>
    public class TreeViewDragDrop : TreeView
    {
    }
}
