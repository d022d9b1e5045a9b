namespace SGU.Config
{
    public class frmCadPerfil : Kcms.Models.mdlBaseEdit
    {
        public frmCadPerfil()
        {
            InitializeComponent();
        }
        public int CodProfile;
        public string Profile;
        private System.Windows.Forms.Label lblCodProfile;
        private Kcms.Controls.kcmTextBox txtProfile;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;

        public void AtualizaControles()
        {
            lblCodProfile.Text = CodProfile.ToString();
            txtProfile.Text = Profile;
        }

        public override void ToConfirm()
        {
            Profile = txtProfile.Text;
            base.ToConfirm();
        }

        private void frmCadPerfil_Load(object sender, System.EventArgs e)
        {
            txtProfile.Select();
        }


        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblCodProfile = new System.Windows.Forms.Label();
            this.txtProfile = new Kcms.Controls.kcmTextBox(this.components);
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.tbGeneral.SuspendLayout();
            this.tcEdit.SuspendLayout();
            this.SuspendLayout();
            // 
            // tbGeneral
            // 
            this.tbGeneral.Controls.Add(this.lblCodProfile);
            this.tbGeneral.Controls.Add(this.txtProfile);
            this.tbGeneral.Controls.Add(this.label2);
            this.tbGeneral.Controls.Add(this.label1);
            this.tbGeneral.Size = new System.Drawing.Size(272, 118);
            // 
            // tcEdit
            // 
            this.tcEdit.Size = new System.Drawing.Size(280, 144);
            // 
            // btnCancelar
            // 
            this.btnCancelar.Location = new System.Drawing.Point(195, 158);
            // 
            // btnConfirmar
            // 
            this.btnConfirmar.Location = new System.Drawing.Point(101, 158);
            // 
            // lblCodProfile
            // 
            this.lblCodProfile.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCodProfile.Location = new System.Drawing.Point(73, 21);
            this.lblCodProfile.Name = "lblCodProfile";
            this.lblCodProfile.Size = new System.Drawing.Size(100, 23);
            this.lblCodProfile.TabIndex = 17;
            this.lblCodProfile.Text = "0";
            // 
            // txtProfile
            // 
            this.txtProfile.AsDateTime = new System.DateTime(2007, 6, 18, 16, 42, 30, 625);
            this.txtProfile.AsDecimal = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.txtProfile.AsInt = 0;
            this.txtProfile.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.txtProfile.Location = new System.Drawing.Point(9, 77);
            this.txtProfile.Name = "txtProfile";
            this.txtProfile.SelectedColor = System.Drawing.SystemColors.Info;
            this.txtProfile.Size = new System.Drawing.Size(254, 20);
            this.txtProfile.TabIndex = 19;
            this.txtProfile.UnSelectedColor = System.Drawing.SystemColors.Window;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(9, 53);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(100, 23);
            this.label2.TabIndex = 18;
            this.label2.Text = "Nome do Perfil";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(9, 21);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(56, 23);
            this.label1.TabIndex = 16;
            this.label1.Text = "Código : ";
            // 
            // frmCadPerfil
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(290, 187);
            this.Name = "frmCadPerfil";
            this.Text = "Perfil";
            this.Load += new System.EventHandler(this.frmCadPerfil_Load);
            this.tbGeneral.ResumeLayout(false);
            this.tbGeneral.PerformLayout();
            this.tcEdit.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
