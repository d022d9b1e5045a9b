// Stand-in for the maker's Kcms library, which can't be had: the base of the edit dialogs.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Kcms.Models
{
    public enum enmStatusForm { Inserindo, Editando }

    public class mdlBaseEdit : Form
    {
        protected TabControl tcEdit = new TabControl();
        protected TabPage tbGeneral = new TabPage("Geral");
        protected Button btnConfirmar = new Button();
        protected Button btnCancelar = new Button();

        public enmStatusForm StatusForm { get; set; }

        public mdlBaseEdit()
        {
            tcEdit.Location = new Point(5, 5);
            tcEdit.Controls.Add(tbGeneral);
            btnConfirmar.Text = "Confirmar";
            btnConfirmar.Click += delegate { ToConfirm(); };
            btnCancelar.Text = "Cancelar";
            btnCancelar.DialogResult = DialogResult.Cancel;
            Controls.AddRange(new Control[] { tcEdit, btnConfirmar, btnCancelar });
            CancelButton = btnCancelar;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        /// <summary>Shows the dialog and tells whether it was confirmed.</summary>
        public bool Confirmed()
        {
            return ShowDialog() == DialogResult.OK;
        }

        public virtual void ToConfirm()
        {
            DialogResult = DialogResult.OK;
        }
    }
}
