/*
 * A Windows Forms dialog for setting a temporary password on an active user. The constructor loads
 * active users from USR_USERS into dsPesqUsuarios, and the Load event then fills lstUsuarios from
 * that dataset. Clicking the list clears both password boxes. The reset button checks, in order,
 * for a selected user, a non-empty password, a non-empty confirmation and a match between the two.
 * It then updates that user's row through the shared Global.sa builder. Escape and the Sair button
 * both close the form.
 */
namespace SGU.Cadastro
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using System.ComponentModel;
	using System.Data;

	using Kcms.Dialog;
	using Kcms.Class;
	using Kcms.Security;
	using Kcms.Forms;
	using Kcms.Models;
	using Kcms.Controls;
	using Kcms.Database;
	using Kcms.Functions;

public class DefinicoesSenhas : System.Windows.Forms.Form
{
	private System.ComponentModel.IContainer components;

	/// <summary>
	/// Filled once in the constructor, and AtualizaListview reads only its first table, so showing
	/// fresh data needs a new query before the list is rebuilt.
	/// </summary>
	public System.Data.DataSet dsPesqUsuarios	= new DataSet();

    private Panel pnSair;
	private Panel pnCliente;
	private Button btnSair;
	private ListView lstUsuarios;
	private ContextMenu MenuDireito;
    private Panel pnSenha;
    private Label label2;
    private kcmTextBox txtSenha;
    private Label label1;
    private Label label3;
    private Button btnRedefinirSenha;
    private kcmTextBox txtConfirmeSenha;

	#region Construtores

	/// <summary>
	/// Construtor da Classe DefinicoesSenhas
	/// </summary>
	/// 
	public DefinicoesSenhas()
	{
		InitializeComponent();

		// Runs after InitializeComponent but before the Load event, so the dataset is ready when
		// DefinicoesSenhas_Load fills the list.
		dsPesqUsuarios = Global.db.AsDataset("SELECT IDUSER, USER_NAME FROM USR_USERS WHERE ISACTIVE = 'S' ", "USR_USERS");
	}
	#endregion

	#region Destrutores

	/// <summary>
	/// Destrutor da Classe DefinicoesSenhas
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (components != null) 
			{
				components.Dispose();
			}
		}
		base.Dispose(disposing);
	}
	#endregion

	#region Eventos
	protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
	{
		// Checks WParam against the Escape key code and routes it to the same handler as the Sair
		// button, returning true so the key is treated as handled.
		if (msg.WParam.ToInt32() == (int) Keys.Escape)
		{
			btnSair_Click(this, new EventArgs());
			return(true);
		}

		return base.ProcessCmdKey(ref msg, keyData);
	}

	#endregion

	#region Metodos
		
	/// <summary>
	/// Atualiza um ListView com o resultado de um DataSet
	/// </summary>
	private void AtualizaListview(System.Windows.Forms.ListView lv)
	{
		AtualizaListview(lv, true); 
	}

	/// <summary>
	/// Clears items and columns on every call, so calling it twice leaves no duplicate rows or
	/// columns.
	/// </summary>
	private void AtualizaListview(System.Windows.Forms.ListView lv, bool UsaCheckBox)
	{ 
		if(lv.View == View.LargeIcon)  
		{ 
			lv.View = System.Windows.Forms.View.Details; 
		} 

		lv.Items.Clear(); 
		lv.Columns.Clear(); 

		lv.CheckBoxes = UsaCheckBox;

		System.Windows.Forms.ListViewItem item; 

		// The zero-width column keeps IDUSER as each item's Text, out of view, and
		// btnRedefinirSenha_Click reads the user id back from it.
		lv.Columns.Add("Código",  0, HorizontalAlignment.Right); 
		lv.Columns.Add("Usuário", 196, HorizontalAlignment.Left);
		
		// Contador is incremented before the parity test, so the first row gets 2 (even,
		// blue-grey), the second gets 3 (light grey), and so on alternately.
		int Contador = 1; 

		if(dsPesqUsuarios.Tables.Count > 0)
		{
			if(dsPesqUsuarios.Tables[0].Rows.Count > 0)
			{
				for(int i = 0; i <= dsPesqUsuarios.Tables[0].Rows.Count - 1; i++)
				{

					string Nome = "";
					Nome = dsPesqUsuarios.Tables[0].Rows[i]["USER_NAME"].ToString();
					
					item = new System.Windows.Forms.ListViewItem(dsPesqUsuarios.Tables[0].Rows[i]["IDUSER"].ToString());

					item.SubItems.Add(Nome);
	
					if(item != null)
					{
						Contador ++; 
						double Par = Contador % 2;

						if(Par < 0)
						{
							Par = Par *(-1);
						}

						if(Par == 0)
						{ 		
							for(int j = 0; j <= item.SubItems.Count - 1; j++) 
							{ 
								item.SubItems[j].BackColor = Color.FromArgb(190, 205, 213); 
							} 
						} 
						else 
						{ 
							for(int j = 0; j <= item.SubItems.Count - 1; j++) 
							{        
								item.SubItems[j].BackColor = Color.FromArgb(232, 232, 232); 
							} 
						} 

						lv.Items.Add(item);
					}
				}
			}
		}
	}

	#endregion

	#region Componentes

	/// <summary>
	/// Método obrigatório para suporte do Designer - não modifique 
	/// o conteúdo deste método com o editor de código.
	/// </summary>
	private void InitializeComponent()
	{
		this.components = new System.ComponentModel.Container();
		this.pnSair = new System.Windows.Forms.Panel();
		this.btnSair = new System.Windows.Forms.Button();
		this.pnCliente = new System.Windows.Forms.Panel();
		this.pnSenha = new System.Windows.Forms.Panel();
		this.btnRedefinirSenha = new System.Windows.Forms.Button();
		this.label3 = new System.Windows.Forms.Label();
		this.txtConfirmeSenha = new kcmTextBox(this.components);
		this.MenuDireito = new System.Windows.Forms.ContextMenu();
		this.label2 = new System.Windows.Forms.Label();
		this.txtSenha = new kcmTextBox(this.components);
		this.label1 = new System.Windows.Forms.Label();
		this.lstUsuarios = new System.Windows.Forms.ListView();
		this.pnSair.SuspendLayout();
		this.pnCliente.SuspendLayout();
		this.pnSenha.SuspendLayout();
		this.SuspendLayout();
		// 
		// pnSair
		// 
		this.pnSair.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
		this.pnSair.Controls.Add(this.btnSair);
		this.pnSair.Dock = System.Windows.Forms.DockStyle.Bottom;
		this.pnSair.Location = new System.Drawing.Point(0, 225);
		this.pnSair.Name = "pnSair";
		this.pnSair.Size = new System.Drawing.Size(480, 40);
		this.pnSair.TabIndex = 0;
		// 
		// btnSair
		// 
		this.btnSair.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Right));
		this.btnSair.Cursor = System.Windows.Forms.Cursors.Hand;
		this.btnSair.Location = new System.Drawing.Point(397, 8);
		this.btnSair.Name = "btnSair";
		this.btnSair.Size = new System.Drawing.Size(75, 23);
		this.btnSair.TabIndex = 0;
		this.btnSair.Text = "Sair   Esc";
		this.btnSair.Click += new System.EventHandler(this.btnSair_Click);
		// 
		// pnCliente
		// 
		this.pnCliente.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
		this.pnCliente.Controls.Add(this.pnSenha);
		this.pnCliente.Controls.Add(this.lstUsuarios);
		this.pnCliente.Dock = System.Windows.Forms.DockStyle.Fill;
		this.pnCliente.Location = new System.Drawing.Point(0, 0);
		this.pnCliente.Name = "pnCliente";
		this.pnCliente.Size = new System.Drawing.Size(480, 225);
		this.pnCliente.TabIndex = 1;
		// 
		// pnSenha
		// 
		this.pnSenha.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
		this.pnSenha.Controls.Add(this.btnRedefinirSenha);
		this.pnSenha.Controls.Add(this.label3);
		this.pnSenha.Controls.Add(this.txtConfirmeSenha);
		this.pnSenha.Controls.Add(this.label2);
		this.pnSenha.Controls.Add(this.txtSenha);
		this.pnSenha.Controls.Add(this.label1);
		this.pnSenha.Dock = System.Windows.Forms.DockStyle.Fill;
		this.pnSenha.Location = new System.Drawing.Point(200, 0);
		this.pnSenha.Name = "pnSenha";
		this.pnSenha.Size = new System.Drawing.Size(276, 221);
		this.pnSenha.TabIndex = 1;
		// 
		// btnRedefinirSenha
		// 
		this.btnRedefinirSenha.Cursor = System.Windows.Forms.Cursors.Hand;
		this.btnRedefinirSenha.Location = new System.Drawing.Point(74, 182);
		this.btnRedefinirSenha.Name = "btnRedefinirSenha";
		this.btnRedefinirSenha.Size = new System.Drawing.Size(104, 23);
		this.btnRedefinirSenha.TabIndex = 4;
		this.btnRedefinirSenha.Text = "Redefinir Senha";
		this.btnRedefinirSenha.Click += new System.EventHandler(this.btnRedefinirSenha_Click);
		// 
		// label3
		// 
		this.label3.Dock = System.Windows.Forms.DockStyle.Top;
		this.label3.Location = new System.Drawing.Point(0, 0);
		this.label3.Name = "label3";
		this.label3.Size = new System.Drawing.Size(272, 64);
		this.label3.TabIndex = 9;
		this.label3.Text = "Nesta tela você poderá atribuir uma senha temporária aos usuários do sistema. Toda" +
			" senha alterada nesta tela deverá ser confirmada ou alterada quando o usuário fi" +
			"zer login.";
		// 
		// txtConfirmeSenha
		// 
		this.txtConfirmeSenha.AsDateTime = new System.DateTime(2007, 6, 18, 16, 25, 4, 281);
		this.txtConfirmeSenha.AsDecimal = new decimal(new int[] {
																	0,
																	0,
																	0,
																	0});
		this.txtConfirmeSenha.AsInt = 0;
		this.txtConfirmeSenha.ContextMenu = this.MenuDireito;
		this.txtConfirmeSenha.Location = new System.Drawing.Point(81, 139);
		this.txtConfirmeSenha.Name = "txtConfirmeSenha";
		this.txtConfirmeSenha.PasswordChar = '*';
		this.txtConfirmeSenha.SelectedColor = System.Drawing.SystemColors.Info;
		this.txtConfirmeSenha.Size = new System.Drawing.Size(88, 20);
		this.txtConfirmeSenha.TabIndex = 3;
		this.txtConfirmeSenha.UnSelectedColor = System.Drawing.SystemColors.Window;
		// 
		// label2
		// 
		this.label2.AutoSize = true;
		this.label2.Location = new System.Drawing.Point(57, 122);
		this.label2.Name = "label2";
		this.label2.Size = new System.Drawing.Size(141, 13);
		this.label2.TabIndex = 7;
		this.label2.Text = "Confirme a senha temporária";
		// 
		// txtSenha
		// 
		this.txtSenha.AsDateTime = new System.DateTime(2007, 6, 18, 16, 25, 4, 328);
		this.txtSenha.AsDecimal = new decimal(new int[] {
															0,
															0,
															0,
															0});
		this.txtSenha.AsInt = 0;
		this.txtSenha.ContextMenu = this.MenuDireito;
		this.txtSenha.Location = new System.Drawing.Point(81, 90);
		this.txtSenha.Name = "txtSenha";
		this.txtSenha.PasswordChar = '*';
		this.txtSenha.SelectedColor = System.Drawing.SystemColors.Info;
		this.txtSenha.Size = new System.Drawing.Size(88, 20);
		this.txtSenha.TabIndex = 2;
		this.txtSenha.UnSelectedColor = System.Drawing.SystemColors.Window;
		// 
		// label1
		// 
		this.label1.AutoSize = true;
		this.label1.Location = new System.Drawing.Point(57, 74);
		this.label1.Name = "label1";
		this.label1.Size = new System.Drawing.Size(148, 13);
		this.label1.TabIndex = 5;
		this.label1.Text = "Entre com a senha temporária";
		// 
		// lstUsuarios
		// 
		this.lstUsuarios.BackColor = System.Drawing.SystemColors.Control;
		this.lstUsuarios.Dock = System.Windows.Forms.DockStyle.Left;
		this.lstUsuarios.FullRowSelect = true;
		this.lstUsuarios.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
		this.lstUsuarios.HideSelection = false;
		this.lstUsuarios.Location = new System.Drawing.Point(0, 0);
		this.lstUsuarios.MultiSelect = false;
		this.lstUsuarios.Name = "lstUsuarios";
		this.lstUsuarios.Size = new System.Drawing.Size(200, 221);
		this.lstUsuarios.TabIndex = 0;
		this.lstUsuarios.UseCompatibleStateImageBehavior = false;
		this.lstUsuarios.View = System.Windows.Forms.View.Details;
		this.lstUsuarios.Click += new System.EventHandler(this.lstUsuarios_Click);
		// 
		// DefinicoesSenhas
		// 
		this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
		this.ClientSize = new System.Drawing.Size(480, 265);
		this.Controls.Add(this.pnCliente);
		this.Controls.Add(this.pnSair);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "DefinicoesSenhas";
		this.ShowInTaskbar = false;
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		this.Text = "Definições de Senhas";
		this.Load += new System.EventHandler(this.DefinicoesSenhas_Load);
		this.pnSair.ResumeLayout(false);
		this.pnCliente.ResumeLayout(false);
		this.pnSenha.ResumeLayout(false);
		this.pnSenha.PerformLayout();
		this.ResumeLayout(false);

	}
	#endregion

	private void DefinicoesSenhas_Load(object sender, System.EventArgs e)
	{
		// Passing false turns off checkboxes, so the list acts as a single-row picker with
		// MultiSelect off.
		AtualizaListview(lstUsuarios, false);
	}

	private void btnSair_Click(object sender, System.EventArgs e)
	{
		this.Close();
	}

	private void lstUsuarios_Click(object sender, System.EventArgs e)
	{
		// Wiping both boxes whenever the list is clicked stops a password typed for one user from
		// being carried over to another.
		txtSenha.Text = "";
		txtConfirmeSenha.Text = "";
		txtSenha.Select();
	}

	private void btnRedefinirSenha_Click(object sender, System.EventArgs e)
	{
		int iUser = 0;

		if (lstUsuarios.SelectedItems.Count > 0)
		{
			try
			{
				// If the text cannot be converted, the catch sets iUser to 0, and a zero id leaves
				// the method without any message.
				iUser = ConvertValue.ToInt(lstUsuarios.SelectedItems[0].Text);
			}
			catch
			{
				iUser = 0;
			}

			if (iUser != 0)
			{
				if (!txtSenha.Text.Equals(""))
				{
					if (!txtConfirmeSenha.Text.Equals(""))
					{
						if (txtSenha.Text.Equals(txtConfirmeSenha.Text))
						{
							// Uses the database server's clock, and the same value is split into
							// DTALTER (date part) and HRALTER (time part).
							DateTime hoje = Global.db.DateTimeServer();

							// Global.sa is shared, so Clear must drop fields from any earlier
							// statement before this update is built.
							Global.sa.Clear();
							Global.sa.Table = "USR_USERS"; 
                            // Stores what Criptografy.Crypto returns for the typed password, not
                            // the raw text.
                            Global.sa.AddField("USER_PWD", Criptografy.Crypto(txtSenha.Text));
							Global.sa.AddField("DEF_PWD_ONLOGIN", "S");
							Global.sa.AddField("DTALTER", Kcms.Database.enmTypeDateField.Date, hoje);
							Global.sa.AddField("HRALTER", Kcms.Database.enmTypeDateField.Time, hoje);
							Global.sa.AddField("ENVIADO", "N");

							// Limits the update to the selected user by appending the numeric id
							// to the WHERE clause, and a false result shows the error message.
							bool Retorno = Global.sa.Update("where IDUSER=" + iUser.ToString());

							if(!Retorno)
							{
								Kcms.Dialog.Msg.Error("Ocorreu um erro enquanto o sistema tentava gravar no banco");
							}
							else
							{
								Kcms.Dialog.Msg.Information("Senha alterada com sucesso! Da próxima vez que este usuário executar o login no sistema será pedido uma confirmação ou alteração da senha.");
							}

							// Both boxes are cleared whether or not the update succeeded.
							txtSenha.Text = "";
							txtConfirmeSenha.Text = "";
							txtSenha.Select();
						}
						else
						{
							Kcms.Dialog.Msg.Information("A senha digitada e sua confirmação devem ser iguais. Favor verificar erros na digitação!");
							txtSenha.Select();
						}
					}
					else
					{
						Kcms.Dialog.Msg.Information("Digite novamente a mesma senha temporária digitada acima para verificar se não houve erros de digitação!");
						txtConfirmeSenha.Select();
					}
				}
				else
				{
					Kcms.Dialog.Msg.Information("Digite uma senha temporária!");
					txtSenha.Select();
				}
			}
		}
		else
		{
			Kcms.Dialog.Msg.Information("Selecione primeiro um usuário antes de redefinir sua senha!");
		}
	}
}	
}
