// Stand-in for the maker's Kcms library, which can't be had: a TextBox that reads and writes numbers and dates.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Kcms.Controls
{
    public class kcmTextBox : TextBox
    {
        private Color selectedColor = SystemColors.Info;
        private Color unSelectedColor = SystemColors.Window;

        public kcmTextBox(IContainer container)
        {
            container.Add(this);
        }

        public int AsInt
        {
            get { int v; return int.TryParse(Text, out v) ? v : 0; }
            set { Text = value == 0 ? "" : value.ToString(); }
        }

        public decimal AsDecimal
        {
            get { decimal v; return decimal.TryParse(Text, out v) ? v : 0; }
            set { Text = value == 0 ? "" : value.ToString(); }
        }

        public DateTime AsDateTime
        {
            get { DateTime v; return DateTime.TryParse(Text, out v) ? v : DateTime.MinValue; }
            set { Text = value == DateTime.MinValue ? "" : value.ToString(); }
        }

        public Color SelectedColor
        {
            get { return selectedColor; }
            set { selectedColor = value; if (Focused) BackColor = value; }
        }

        public Color UnSelectedColor
        {
            get { return unSelectedColor; }
            set { unSelectedColor = value; if (!Focused) BackColor = value; }
        }

        protected override void OnEnter(EventArgs e)
        {
            BackColor = selectedColor;
            base.OnEnter(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            BackColor = unSelectedColor;
            base.OnLeave(e);
        }
    }
}
