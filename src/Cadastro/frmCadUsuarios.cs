/*
 * A modal edit dialog for one user row. User carries the data both ways: AtualizaControles copies
 * it into the controls and reloads the profile list from USR_PROFILE, and ToConfirm copies the
 * controls back into User before calling the base. The designer code adds the controls to the base
 * class's tbGeneral tab and resizes that tab and tcEdit to fit them.
 */
namespace SGU.Cadastro
{
    public class frmCadUsuarios : Kcms.Models.mdlBaseEdit
    {
        public frmCadUsuarios()
        {
            InitializeComponent();
        }

        /// <summary>
        /// One USR_USERS row as the dialog edits it.
        /// </summary>
        public struct _stcUser
        {
            public int Cod;
            public string Nome;
            public string Senha;
            public int Profile;
            public bool Atv;
            public bool Adm;
            public bool AltSenhaOnLogin;
            public int IdColaborador;
        }

        /// <summary>
        /// User is a struct field, so reading form.User gives a copy, and changing that copy does
        /// not change the form.
        /// </summary>
        public _stcUser User;
        private System.Windows.Forms.Label lblCodUser;
        private Kcms.Controls.kcmTextBox txtNome;
        private Kcms.Controls.kcmTextBox txtSenha;
        private System.Windows.Forms.ComboBox cboPerfil;
        private Kcms.Controls.kcmTextBox txtColaborador;
        private System.Windows.Forms.CheckBox chkAtivo;
        private System.Windows.Forms.CheckBox chkAdministrador;
        private System.Windows.Forms.CheckBox chkAltSenhaOnLogin;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;

        public void AtualizaControles()
        {
            lblCodUser.Text = User.Cod.ToString();
            txtNome.Text = User.Nome;
            txtSenha.Text = User.Senha;
            // The profile list is queried again on every call. DataSource, DisplayMember and
            // ValueMember are set before SelectedValue so that User.Profile can be matched against
            // IDPROFILE.
            cboPerfil.DataSource = Kcms.Class.Global.db.AsDataset("SELECT IDPROFILE, PROFILE_NAME FROM USR_PROFILE").Tables[0];
            cboPerfil.DisplayMember = "PROFILE_NAME";
            cboPerfil.ValueMember = "IDPROFILE";
            cboPerfil.SelectedValue = User.Profile;
            txtColaborador.AsInt = User.IdColaborador;
            chkAtivo.Checked = User.Atv;
            chkAdministrador.Checked = User.Adm;
            chkAltSenhaOnLogin.Checked = User.AltSenhaOnLogin;
        }

        public override void ToConfirm()
        {
            User.Nome = txtNome.Text;
            User.Senha = txtSenha.Text;
            // Convert.ToInt32 turns a null SelectedValue, which means nothing is chosen, into 0
            // instead of throwing.
            User.Profile = System.Convert.ToInt32(cboPerfil.SelectedValue);
            User.IdColaborador = txtColaborador.AsInt;
            User.Atv = chkAtivo.Checked;
            User.Adm = chkAdministrador.Checked;
            User.AltSenhaOnLogin = chkAltSenhaOnLogin.Checked;
            // The base is called only after every field of User is filled, so User already holds
            // the edited values once the dialog counts as confirmed.
            base.ToConfirm();
        }

        private void frmCadUsuarios_Load(object sender, System.EventArgs e)
        {
            // Focus goes to the name box when the dialog opens.
            txtNome.Select();
        }


        /// <summary>
        /// Holds the three kcmTextBoxes, which receive this container in InitializeComponent.
        /// Dispose releases them together.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// tbGeneral, tcEdit and the two buttons come from the base class. Here they are only
        /// resized or moved, so that the buttons sit at y 318, below the 304-pixel tab control.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblCodUser = new System.Windows.Forms.Label();
            this.txtNome = new Kcms.Controls.kcmTextBox(this.components);
            this.txtSenha = new Kcms.Controls.kcmTextBox(this.components);
            this.cboPerfil = new System.Windows.Forms.ComboBox();
            this.txtColaborador = new Kcms.Controls.kcmTextBox(this.components);
            this.chkAtivo = new System.Windows.Forms.CheckBox();
            this.chkAdministrador = new System.Windows.Forms.CheckBox();
            this.chkAltSenhaOnLogin = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.tbGeneral.SuspendLayout();
            this.tcEdit.SuspendLayout();
            this.SuspendLayout();
            // 
            // tbGeneral
            // 
            this.tbGeneral.Controls.Add(this.lblCodUser);
            this.tbGeneral.Controls.Add(this.txtNome);
            this.tbGeneral.Controls.Add(this.txtSenha);
            this.tbGeneral.Controls.Add(this.cboPerfil);
            this.tbGeneral.Controls.Add(this.txtColaborador);
            this.tbGeneral.Controls.Add(this.chkAtivo);
            this.tbGeneral.Controls.Add(this.chkAdministrador);
            this.tbGeneral.Controls.Add(this.chkAltSenhaOnLogin);
            this.tbGeneral.Controls.Add(this.label1);
            this.tbGeneral.Controls.Add(this.label2);
            this.tbGeneral.Controls.Add(this.label3);
            this.tbGeneral.Controls.Add(this.label4);
            this.tbGeneral.Controls.Add(this.label5);
            this.tbGeneral.Size = new System.Drawing.Size(272, 278);
            // 
            // tcEdit
            // 
            this.tcEdit.Size = new System.Drawing.Size(280, 304);
            // 
            // btnCancelar
            // 
            this.btnCancelar.Location = new System.Drawing.Point(195, 318);
            // 
            // btnConfirmar
            // 
            this.btnConfirmar.Location = new System.Drawing.Point(101, 318);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(9, 21);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(56, 23);
            this.label1.TabIndex = 0;
            this.label1.Text = "Código : ";
            // 
            // lblCodUser
            // 
            this.lblCodUser.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCodUser.Location = new System.Drawing.Point(73, 21);
            this.lblCodUser.Name = "lblCodUser";
            this.lblCodUser.Size = new System.Drawing.Size(100, 23);
            this.lblCodUser.TabIndex = 1;
            this.lblCodUser.Text = "0";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(9, 45);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(100, 16);
            this.label2.TabIndex = 2;
            this.label2.Text = "Nome";
            // 
            // txtNome
            // 
            this.txtNome.AsInt = 0;
            this.txtNome.Location = new System.Drawing.Point(9, 63);
            this.txtNome.Name = "txtNome";
            this.txtNome.SelectedColor = System.Drawing.SystemColors.Info;
            this.txtNome.Size = new System.Drawing.Size(254, 20);
            this.txtNome.TabIndex = 3;
            this.txtNome.UnSelectedColor = System.Drawing.SystemColors.Window;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(9, 89);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(100, 16);
            this.label3.TabIndex = 4;
            this.label3.Text = "Senha";
            // 
            // txtSenha
            // 
            this.txtSenha.AsInt = 0;
            this.txtSenha.Location = new System.Drawing.Point(9, 107);
            this.txtSenha.Name = "txtSenha";
            this.txtSenha.PasswordChar = '*';
            this.txtSenha.SelectedColor = System.Drawing.SystemColors.Info;
            this.txtSenha.Size = new System.Drawing.Size(120, 20);
            this.txtSenha.TabIndex = 5;
            this.txtSenha.UnSelectedColor = System.Drawing.SystemColors.Window;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(9, 133);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(100, 16);
            this.label4.TabIndex = 6;
            this.label4.Text = "Perfil";
            // 
            // cboPerfil
            // 
            this.cboPerfil.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboPerfil.Location = new System.Drawing.Point(9, 151);
            this.cboPerfil.Name = "cboPerfil";
            this.cboPerfil.Size = new System.Drawing.Size(254, 21);
            this.cboPerfil.TabIndex = 9;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(143, 89);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(100, 16);
            this.label5.TabIndex = 8;
            this.label5.Text = "Colaborador";
            // 
            // txtColaborador
            // 
            this.txtColaborador.AsInt = 0;
            this.txtColaborador.Location = new System.Drawing.Point(143, 107);
            this.txtColaborador.Name = "txtColaborador";
            this.txtColaborador.SelectedColor = System.Drawing.SystemColors.Info;
            this.txtColaborador.Size = new System.Drawing.Size(120, 20);
            this.txtColaborador.TabIndex = 7;
            this.txtColaborador.UnSelectedColor = System.Drawing.SystemColors.Window;
            // 
            // chkAtivo
            // 
            this.chkAtivo.Location = new System.Drawing.Point(9, 185);
            this.chkAtivo.Name = "chkAtivo";
            this.chkAtivo.Size = new System.Drawing.Size(254, 20);
            this.chkAtivo.TabIndex = 10;
            this.chkAtivo.Text = "Ativo";
            // 
            // chkAdministrador
            // 
            this.chkAdministrador.Location = new System.Drawing.Point(9, 210);
            this.chkAdministrador.Name = "chkAdministrador";
            this.chkAdministrador.Size = new System.Drawing.Size(254, 20);
            this.chkAdministrador.TabIndex = 11;
            this.chkAdministrador.Text = "Administrador";
            // 
            // chkAltSenhaOnLogin
            // 
            this.chkAltSenhaOnLogin.Location = new System.Drawing.Point(9, 235);
            this.chkAltSenhaOnLogin.Name = "chkAltSenhaOnLogin";
            this.chkAltSenhaOnLogin.Size = new System.Drawing.Size(254, 20);
            this.chkAltSenhaOnLogin.TabIndex = 12;
            this.chkAltSenhaOnLogin.Text = "Alterar senha no login";
            // 
            // frmCadUsuarios
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(290, 347);
            this.Name = "frmCadUsuarios";
            this.Text = "Usuário";
            this.Load += new System.EventHandler(this.frmCadUsuarios_Load);
            this.tbGeneral.ResumeLayout(false);
            this.tbGeneral.PerformLayout();
            this.tcEdit.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
