/*
 * Edits access control: the left tree lists profiles from USR_PROFILE, each with its USR_USERS
 * users as children, and the right checkbox tree lists the USR_ACCESS items nested through
 * IDMASTER. Profile and user nodes carry string tags "P" or "U" followed by the id, while access
 * nodes carry the int IDACCESS. Selecting in the left tree runs VerificaPermissoes, which compares
 * the profile with UltimoSelectProfile, lets SalvarPermissoes offer to store pending edits, then
 * ticks the right tree from the ListaPermissao cache. Tick handlers set PermissaoAlterada, and a
 * save replaces all rows of a profile. Closing is refused while no active administrator exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Drawing;
using Kcms.Class;
using Kcms.Database;
using System.Windows.Forms;
using Kcms.Models;
using Kcms.Functions;
using Kcms.Dialog;
using Kcms.Forms;
using Kcms.LogEvents;
using Kcms.Security;
using Kcms.Sql_Assistant;

namespace SGU
{
    /// <summary>
    /// Summary description for frmConfig.
    /// </summary>
    public class frmConfig : System.Windows.Forms.Form
    {
        #region Windows Form Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ContextMenu ccConfig;
        public System.Windows.Forms.ContextMenu ccMarcar;
        private System.Windows.Forms.ImageList imgAccess;
        private System.Windows.Forms.MenuItem mnAtualizar;
        private System.Windows.Forms.MenuItem mnSalvar;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Panel panel5;
        /// <summary>
        /// Checkbox tree of access items; every node's Tag is the int IDACCESS set by
        /// ApplyPermissionsItem, read back with Convert.ToInt32 by VerificaPermissoes and
        /// SalvarPermissoes.
        /// </summary>
        private System.Windows.Forms.TreeView trvPermission;
        private System.Windows.Forms.Label lblPermissoes;
        private System.Windows.Forms.MenuItem mnMarcar;
        private System.Windows.Forms.MenuItem mnDesmarcar;
        private System.Windows.Forms.MenuItem mnMarcarSub;
        private System.Windows.Forms.MenuItem mnDesmarcarSub;
        private System.Windows.Forms.Panel panel6;
        private System.Windows.Forms.Panel panel7;
        /// <summary>
        /// Profile and user tree: root nodes are profiles tagged "P"+IDPROFILE and their children
        /// are users tagged "U"+IDUSER; its drag events move users between profiles.
        /// </summary>
        private TreeViewDragDrop trvUser;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.MenuItem mnAlterar;
        private System.Windows.Forms.MenuItem mnExcluir;
        private System.Windows.Forms.MenuItem mnInserirUsuario;
        private System.Windows.Forms.MenuItem mnInserirPerfil;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer's components are released, and only when called with disposing
            // true, not from a finalizer.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Perfil e Usuario");
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmConfig));
            System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("Permissoes");
            this.panel3 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel7 = new System.Windows.Forms.Panel();
            this.trvUser = new TreeViewDragDrop();
            this.ccConfig = new System.Windows.Forms.ContextMenu();
            this.mnInserirPerfil = new System.Windows.Forms.MenuItem();
            this.mnInserirUsuario = new System.Windows.Forms.MenuItem();
            this.mnAlterar = new System.Windows.Forms.MenuItem();
            this.mnExcluir = new System.Windows.Forms.MenuItem();
            this.mnAtualizar = new System.Windows.Forms.MenuItem();
            this.imgAccess = new System.Windows.Forms.ImageList(this.components);
            this.panel6 = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel5 = new System.Windows.Forms.Panel();
            this.trvPermission = new System.Windows.Forms.TreeView();
            this.ccMarcar = new System.Windows.Forms.ContextMenu();
            this.mnMarcar = new System.Windows.Forms.MenuItem();
            this.mnDesmarcar = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.mnMarcarSub = new System.Windows.Forms.MenuItem();
            this.mnDesmarcarSub = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.mnSalvar = new System.Windows.Forms.MenuItem();
            this.panel4 = new System.Windows.Forms.Panel();
            this.lblPermissoes = new System.Windows.Forms.Label();
            this.panel3.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel7.SuspendLayout();
            this.panel6.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel5.SuspendLayout();
            this.panel4.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.label1);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel3.Location = new System.Drawing.Point(0, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(688, 24);
            this.panel3.TabIndex = 4;
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(688, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Clique com o botão direito do mouse para editar o controle de acesso";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.panel7);
            this.panel1.Controls.Add(this.panel6);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel1.Location = new System.Drawing.Point(0, 24);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(200, 518);
            this.panel1.TabIndex = 5;
            // 
            // panel7
            // 
            this.panel7.Controls.Add(this.trvUser);
            this.panel7.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel7.Location = new System.Drawing.Point(0, 16);
            this.panel7.Name = "panel7";
            this.panel7.Size = new System.Drawing.Size(200, 502);
            this.panel7.TabIndex = 1;
            // 
            // trvUser
            // 
            this.trvUser.AllowDrop = true;
            this.trvUser.BackColor = System.Drawing.SystemColors.Window;
            this.trvUser.ContextMenu = this.ccConfig;
            this.trvUser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.trvUser.HideSelection = false;
            this.trvUser.ImageIndex = 0;
            this.trvUser.ImageList = this.imgAccess;
            this.trvUser.Location = new System.Drawing.Point(0, 0);
            this.trvUser.Name = "trvUser";
            treeNode1.Name = "";
            treeNode1.Text = "Perfil e Usuario";
            this.trvUser.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode1});
            this.trvUser.SelectedImageIndex = 0;
            this.trvUser.Size = new System.Drawing.Size(200, 502);
            this.trvUser.TabIndex = 1;
            this.trvUser.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.trvUser_ItemDrag);
            this.trvUser.DragDrop += new System.Windows.Forms.DragEventHandler(this.trvUser_DragDrop);
            this.trvUser.DragEnter += new System.Windows.Forms.DragEventHandler(this.trvUser_DragEnter);
            this.trvUser.DragOver += new System.Windows.Forms.DragEventHandler(this.trvUser_DragOver);
            this.trvUser.DoubleClick += new System.EventHandler(this.trvUser_DoubleClick_1);
            this.trvUser.KeyDown += new System.Windows.Forms.KeyEventHandler(this.trvUser_KeyDown);
            this.trvUser.KeyUp += new System.Windows.Forms.KeyEventHandler(this.trvUser_KeyUp);
            this.trvUser.MouseDown += new System.Windows.Forms.MouseEventHandler(this.trv_MouseDown);
            // 
            // ccConfig
            // 
            this.ccConfig.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnInserirPerfil,
            this.mnInserirUsuario,
            this.mnAlterar,
            this.mnExcluir,
            this.mnAtualizar});
            // 
            // mnInserirPerfil
            // 
            this.mnInserirPerfil.Index = 0;
            this.mnInserirPerfil.Text = "Inserir Perfil";
            this.mnInserirPerfil.Click += new System.EventHandler(this.mnInserirPerfil_Click);
            // 
            // mnInserirUsuario
            // 
            this.mnInserirUsuario.Index = 1;
            this.mnInserirUsuario.Text = "Inserir Usuário";
            this.mnInserirUsuario.Click += new System.EventHandler(this.mnInserirUsuario_Click);
            // 
            // mnAlterar
            // 
            this.mnAlterar.Index = 2;
            this.mnAlterar.Text = "Alterar";
            this.mnAlterar.Click += new System.EventHandler(this.mnAlterar_Click);
            // 
            // mnExcluir
            // 
            this.mnExcluir.Index = 3;
            this.mnExcluir.Text = "Excluir";
            this.mnExcluir.Click += new System.EventHandler(this.mnExcluir_Click);
            // 
            // mnAtualizar
            // 
            this.mnAtualizar.Index = 4;
            this.mnAtualizar.Text = "Atualizar";
            this.mnAtualizar.Click += new System.EventHandler(this.Atualizar);
            // 
            // imgAccess
            // 
            this.imgAccess.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgAccess.ImageStream")));
            this.imgAccess.TransparentColor = System.Drawing.Color.Transparent;
            this.imgAccess.Images.SetKeyName(0, "");
            this.imgAccess.Images.SetKeyName(1, "");
            this.imgAccess.Images.SetKeyName(2, "");
            this.imgAccess.Images.SetKeyName(3, "");
            // 
            // panel6
            // 
            this.panel6.Controls.Add(this.label2);
            this.panel6.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel6.Location = new System.Drawing.Point(0, 0);
            this.panel6.Name = "panel6";
            this.panel6.Size = new System.Drawing.Size(200, 16);
            this.panel6.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.Dock = System.Windows.Forms.DockStyle.Top;
            this.label2.Location = new System.Drawing.Point(0, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(200, 23);
            this.label2.TabIndex = 0;
            this.label2.Text = "Perfil e Usuários";
            this.label2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.panel5);
            this.panel2.Controls.Add(this.panel4);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(200, 24);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(488, 518);
            this.panel2.TabIndex = 6;
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this.trvPermission);
            this.panel5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel5.Location = new System.Drawing.Point(0, 16);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(488, 502);
            this.panel5.TabIndex = 1;
            // 
            // trvPermission
            // 
            this.trvPermission.CheckBoxes = true;
            this.trvPermission.ContextMenu = this.ccMarcar;
            this.trvPermission.Dock = System.Windows.Forms.DockStyle.Fill;
            this.trvPermission.Location = new System.Drawing.Point(0, 0);
            this.trvPermission.Name = "trvPermission";
            treeNode2.Name = "";
            treeNode2.Text = "Permissoes";
            this.trvPermission.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode2});
            this.trvPermission.Size = new System.Drawing.Size(488, 502);
            this.trvPermission.TabIndex = 1;
            this.trvPermission.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.trvPermission_AfterCheck);
            this.trvPermission.Click += new System.EventHandler(this.trvPermission_Click);
            this.trvPermission.KeyDown += new System.Windows.Forms.KeyEventHandler(this.trvPermission_KeyDown);
            this.trvPermission.KeyUp += new System.Windows.Forms.KeyEventHandler(this.trvPermission_KeyUp);
            this.trvPermission.MouseDown += new System.Windows.Forms.MouseEventHandler(this.trvPermission_MouseDown);
            this.trvPermission.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trvPermission_MouseUp);
            // 
            // ccMarcar
            // 
            this.ccMarcar.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnMarcar,
            this.mnDesmarcar,
            this.menuItem1,
            this.mnMarcarSub,
            this.mnDesmarcarSub,
            this.menuItem4,
            this.mnSalvar});
            // 
            // mnMarcar
            // 
            this.mnMarcar.Index = 0;
            this.mnMarcar.Text = "Marcar Todos";
            this.mnMarcar.Click += new System.EventHandler(this.mnMarcar_Click);
            // 
            // mnDesmarcar
            // 
            this.mnDesmarcar.Index = 1;
            this.mnDesmarcar.Text = "Desmarcar Todos";
            this.mnDesmarcar.Click += new System.EventHandler(this.mnDesmarcar_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 2;
            this.menuItem1.Text = "-";
            // 
            // mnMarcarSub
            // 
            this.mnMarcarSub.Index = 3;
            this.mnMarcarSub.Text = "Marcar SubItens";
            this.mnMarcarSub.Click += new System.EventHandler(this.mnMarcarSub_Click);
            // 
            // mnDesmarcarSub
            // 
            this.mnDesmarcarSub.Index = 4;
            this.mnDesmarcarSub.Text = "Desmarcar SubItens";
            this.mnDesmarcarSub.Click += new System.EventHandler(this.mnDesmarcarSub_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 5;
            this.menuItem4.Text = "-";
            // 
            // mnSalvar
            // 
            this.mnSalvar.Index = 6;
            this.mnSalvar.Text = "Salvar Alterações";
            this.mnSalvar.Click += new System.EventHandler(this.mnSalvar_Click);
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.lblPermissoes);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel4.Location = new System.Drawing.Point(0, 0);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(488, 16);
            this.panel4.TabIndex = 0;
            // 
            // lblPermissoes
            // 
            this.lblPermissoes.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblPermissoes.Location = new System.Drawing.Point(0, 0);
            this.lblPermissoes.Name = "lblPermissoes";
            this.lblPermissoes.Size = new System.Drawing.Size(488, 23);
            this.lblPermissoes.TabIndex = 0;
            this.lblPermissoes.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // frmConfig
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(688, 542);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel3);
            this.MinimizeBox = false;
            this.Name = "frmConfig";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Controle de Acesso";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frmConfig_Closing);
            this.Load += new System.EventHandler(this.frmConfig_Load);
            this.panel3.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel7.ResumeLayout(false);
            this.panel6.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// True once the ticks on screen differ from what was last loaded for UltimoSelectProfile;
        /// SalvarPermissoes asks to save only when it is set, and CarregaPermissao and
        /// DeletaPermissaoBanco clear it.
        /// </summary>
        private bool PermissaoAlterada = false;
        /// <summary>
        /// Checked state of the selected permission node captured on mouse or key down, compared on
        /// the matching up event to detect a toggle of that node.
        /// </summary>
        private bool chkDown = false;
        /// <summary>
        /// Profile id whose permissions are on screen; 0 means none yet, which also keeps
        /// SalvarPermissoes from prompting.
        /// </summary>
        private int UltimoSelectProfile = 0;
        /// <summary>
        /// Connection for the reads and deletes of this form; it must be set through DB before the
        /// form loads, since Load queries through it at once and a null connection makes every
        /// query throw and only be logged. Inserts and updates go through Global.sa and the admin
        /// count through Global.db instead.
        /// </summary>
        private DatabaseConnection _DB = null;

        /// <summary>
        /// Builds the controls only; all data loading happens in frmConfig_Load.
        /// </summary>
        public frmConfig()
        {
            InitializeComponent();
        }

        public DatabaseConnection DB
        {
            get { return _DB; }
            set { _DB = value; }
        }

        /// <summary>
        /// Rebuilds trvUser from the database: one root per USR_PROFILE row, tagged "P"+IDPROFILE,
        /// and under it one child per USR_USERS row of that profile, tagged "U"+IDUSER. Image
        /// indexes 0 and 2 are the normal and selected icons of profiles, 1 and 3 those of users.
        /// </summary>
        public void ApplyProfiles()
        {
            try
            {
                // Clearing also drops the designer's placeholder root and the current selection,
                // so callers reselect a node afterwards.
                trvUser.Nodes.Clear();
                // Repainting is held until EndUpdate in the finally block, which runs even when a
                // query throws.
                trvUser.BeginUpdate();
                DataSet dsProfiles = DB.AsDataset(@"SELECT IDPROFILE,PROFILE_NAME FROM USR_PROFILE");
                if ((dsProfiles != null) && (dsProfiles.Tables.Count > 0))
                {
                    if (dsProfiles.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < dsProfiles.Tables[0].Rows.Count; i++)
                        {
                            TreeNode nodeMaster = new TreeNode(ConvertValue.ToString("PROFILE_NAME", i, dsProfiles));
                            nodeMaster.ImageIndex = 0;
                            nodeMaster.SelectedImageIndex = 2;
                            nodeMaster.Tag = "P" + ConvertValue.ToInt("IDPROFILE", i, dsProfiles).ToString();
                            trvUser.Nodes.Add(nodeMaster);

                            // One query per profile, so with 3 profiles the rebuild costs 4
                            // queries in all.
                            DataSet dsUsers = DB.AsDataset(@"SELECT IDUSER,USER_NAME FROM USR_USERS WHERE IDPROFILE = " + ConvertValue.ToInt("IDPROFILE", i, dsProfiles).ToString());
                            if ((dsUsers != null) && (dsUsers.Tables.Count > 0))
                            {
                                if (dsUsers.Tables[0].Rows.Count > 0)
                                {
                                    for (int j = 0; j < dsUsers.Tables[0].Rows.Count; j++)
                                    {
                                        TreeNode nodeUser = new TreeNode(ConvertValue.ToString("USER_NAME", j, dsUsers));
                                        nodeUser.ImageIndex = 1;
                                        nodeUser.SelectedImageIndex = 3;
                                        nodeUser.Tag = "U" + ConvertValue.ToString("IDUSER", j, dsUsers);
                                        // Nodes[i] is the profile just added, because the tree was
                                        // cleared and profiles are appended in the same order as
                                        // i.
                                        trvUser.Nodes[i].Nodes.Add(nodeUser);
                                    }
                                }
                            }
                            if (dsUsers != null)
                                dsUsers.Dispose();
                        }
                    }
                }
                if (dsProfiles != null)
                    dsProfiles.Dispose();
            }
            catch (Exception ex)
            {
                // Errors are only logged; the tree keeps whatever nodes were added before the
                // failure.
                Global.le.Save("Erro: frmConfig.cs, method: ApplyProfiles, original_msg: " + ex.Message);
            }
            finally
            {
                trvUser.EndUpdate();
            }
        }

        /// <summary>
        /// Builds the node for one access item and, recursively, its children, the USR_ACCESS rows
        /// whose IDMASTER equals CodAccess, then attaches it to Itm. Because Itm.Add comes last, a
        /// failure at any level is logged there and leaves out only that node and its subtree,
        /// while its siblings are still added.
        /// </summary>
        public void ApplyPermissionsItem(TreeNodeCollection Itm, int CodAccess, string Title)
        {
            try
            {
                TreeNode Node = new TreeNode(Title);
                Node.Tag = CodAccess;
                // The data must form a tree: recursion only ends at an item that no row names as
                // its IDMASTER.
                DataSet dsPermissions = DB.AsDataset(@"SELECT IDACCESS,ACCESS_TITLE FROM USR_ACCESS WHERE IDMASTER = " + CodAccess.ToString());

                if ((dsPermissions != null) && (dsPermissions.Tables.Count > 0))
                {
                    if (dsPermissions.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < dsPermissions.Tables[0].Rows.Count; i++)
                        {
                            ApplyPermissionsItem(Node.Nodes, ConvertValue.ToInt("IDACCESS", i, dsPermissions), dsPermissions.Tables[0].Rows[i]["ACCESS_TITLE"].ToString());
                        }
                    }
                }
                Itm.Add(Node);
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: ApplyPermissions 1, original_msg: " + ex.Message);
            }

        }

        /// <summary>
        /// Fills trvPermission with the top-level access items, those with IDMASTER = 0, and
        /// through ApplyPermissionsItem all their descendants. The ticks are not set here; callers
        /// run VerificaPermissoes afterwards.
        /// </summary>
        public void ApplyPermissions()
        {
            try
            {
                // Clearing removes the designer's "Permissoes" placeholder as well as every tick.
                trvPermission.Nodes.Clear();
                trvPermission.BeginUpdate();
                DataSet dsPermissions = DB.AsDataset(@"SELECT IDACCESS,ACCESS_TITLE FROM USR_ACCESS WHERE IDMASTER = 0");
                if ((dsPermissions != null) && (dsPermissions.Tables.Count > 0))
                {
                    if (dsPermissions.Tables[0].Rows.Count > 0)
                    {
                        // Progress is created with the root count and Show is called once per
                        // root, so for example 5 top-level items give 5 calls before Close.
                        Progress p = new Progress(dsPermissions.Tables[0].Rows.Count, "Aguarde por favor", "Carregando");
                        for (int i = 0; i < dsPermissions.Tables[0].Rows.Count; i++)
                        {
                            p.Show();
                            ApplyPermissionsItem(trvPermission.Nodes, ConvertValue.ToInt("IDACCESS", i, dsPermissions), dsPermissions.Tables[0].Rows[i]["ACCESS_TITLE"].ToString());
                        }
                        p.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: ApplyPermissions 2, original_msg: " + ex.Message);
            }
            finally
            {
                trvPermission.EndUpdate();
            }
        }

        /// <summary>
        /// Reloads ListaPermissao with every (IDACCESS, IDPROFILE) pair in USR_PERMISSIONS for all
        /// profiles and marks the screen as unchanged. PermissaoExiste reads only this cache, so
        /// ticks reflect the database as of the last call.
        /// </summary>
        private void CarregaPermissao()
        {
            try
            {
                // Reset first, so even a failed query leaves PermissaoAlterada false and an empty
                // or partial cache.
                PermissaoAlterada = false;
                ListaPermissao.Clear();
                DataSet dsPermissions = DB.AsDataset(@"SELECT * FROM USR_PERMISSIONS");
                if ((dsPermissions != null) && (dsPermissions.Tables.Count > 0))
                {
                    if (dsPermissions.Tables[0].Rows.Count > 0)
                    {
                        _Permissoes P;

                        for (int i = 0; i < dsPermissions.Tables[0].Rows.Count; i++)
                        {
                            P = new _Permissoes();

                            P.IDAccess = ConvertValue.ToInt("IDACCESS", i, dsPermissions);
                            P.IDProfile = ConvertValue.ToInt("IDPROFILE", i, dsPermissions);

                            ListaPermissao.Add(P);
                        }
                    }
                }
                if (dsPermissions != null)
                    dsPermissions.Dispose();
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: CarregaPermissao, original_msg: " + ex.Message);
            }

        }

        /// <summary>
        /// Linear search of the cache; with P cached rows and N access nodes one full
        /// VerificaPermissoes pass makes about N×P comparisons. Duplicate rows do no harm, since
        /// the first match returns.
        /// </summary>
        private bool PermissaoExiste(int IDAccess, int IDProfile)
        {
            try
            {
                for (int i = 0; i < ListaPermissao.Count; i++)
                {
                    if ((IDAccess == ((_Permissoes)ListaPermissao[i]).IDAccess) && (IDProfile == ((_Permissoes)ListaPermissao[i]).IDProfile))
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: PermissaoExiste, original_msg: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Shows the permissions of the profile owning the selected trvUser node; for a user node
        /// NodeToIDProfile looks the profile up in USR_USERS.
        /// </summary>
        private void VerificaPermissoes()
        {
            try
            {
                VerificaPermissoes(NodeToIDProfile());
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: VerificaPermissoes 1, original_msg: " + ex.Message);
            }
        }

        /// <summary>
        /// Does nothing when IDProfile is already on screen; otherwise SalvarPermissoes first
        /// offers to store the edits of the previous profile, then the tree is ticked for the new
        /// one. SalvarPermissoes compares NodeToIDProfile with UltimoSelectProfile, so it must run
        /// before UltimoSelectProfile is updated below.
        /// </summary>
        private void VerificaPermissoes(int IDProfile)
        {
            try
            {
                if ((UltimoSelectProfile != IDProfile))
                {
                    //Verifica se algo foi alterado antes de carregar as informações
                    SalvarPermissoes();

                    lblPermissoes.Text = "Permissoes de acesso do perfil \"" + NodeToTextProfile() + "\"";
                    VerificaPermissoes(IDProfile, trvPermission.Nodes);
                }

                // Set after the redraw, so the next call sees this profile as the one on screen.
                UltimoSelectProfile = IDProfile;

            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: VerificaPermissoes 2, original_msg: " + ex.Message);
            }
        }

        /// <summary>
        /// Recursively sets every node's tick from the cache. These ticks are set by code, so
        /// trvPermission_AfterCheck does not count them and loading a profile leaves
        /// PermissaoAlterada as it was.
        /// </summary>
        private void VerificaPermissoes(int IDProfile, TreeNodeCollection Tree)
        {
            try
            {

                for (int i = 0; i < Tree.Count; i++)
                {
                    // An exception here ends the loop at this level, since the catch sits outside
                    // it, and the remaining siblings keep their old ticks.
                    int IDAccess = Convert.ToInt32(Tree[i].Tag);

                    Tree[i].Checked = PermissaoExiste(IDAccess, IDProfile);

                    VerificaPermissoes(IDProfile, Tree[i].Nodes);
                }
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: VerificaPermissoes 3, original_msg: " + ex.Message);
            }
        }

        /// <summary>
        /// Runs on closing. Clearing the selection makes NodeToIDProfile throw, log and return 0,
        /// which differs from any shown profile, so SalvarPermissoes can prompt for pending edits.
        /// Then it counts active administrators through Global.db and returns true only if there is
        /// at least one; any failure returns false and keeps the form open.
        /// </summary>
        private bool VerificaAdministradores()
        {
            try
            {
                trvUser.SelectedNode = null;
                SalvarPermissoes();
                bool possuiAdminstrador = false;

                try
                {
                    // ISACTIVE and ISADMIN hold 'S' or 'N', as InserirUsuario and AlterarUsuario
                    // write them.
                    possuiAdminstrador = (Global.db.SQL("SELECT COUNT(IDUSER) FROM USR_USERS WHERE ISACTIVE = 'S' AND ISADMIN = 'S'").ToInt() > 0);
                }
                catch (Exception exSql)
                {
                    Global.le.Save("Erro: frmConfig.cs, method: VerificaAdministradores, Possivel erro: ConvertValue do DatabaseConnection, original_msg: " + exSql.Message);
                }

                if (!possuiAdminstrador)
                    Msg.Information("Não há usuários administradores cadastrados no sistema. Favor verificar!");

                return possuiAdminstrador;
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: VerificaAdministradores, original_msg: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Sets every node in Nodes and all their descendants to Marcar, flagging PermissaoAlterada
        /// only when some node actually changes; unticking a subtree that is already clear leaves
        /// the flag as it was.
        /// </summary>
        private void MarcarPermissao(TreeNodeCollection Nodes, bool Marcar)
        {
            try
            {
                for (int i = 0; i < Nodes.Count; i++)
                {
                    if (Nodes[i].Checked != Marcar)
                        PermissaoAlterada = true;
                    Nodes[i].Checked = Marcar;
                    MarcarPermissao(Nodes[i].Nodes, Marcar);
                }
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: MarcarPermissao, original_msg: " + ex.Message);
            }
        }

        /// <summary>
        /// Acts on the whole permission tree, not on the selection.
        /// </summary>
        private void mnMarcar_Click(object sender, EventArgs e)
        {
            try
            {
                MarcarPermissao(trvPermission.Nodes, true);
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: mnMarcar_Click, original_msg: " + ex.Message);
            }
        }

        /// <summary>
        /// Clears every tick in the permission tree, regardless of the selection.
        /// </summary>
        private void mnDesmarcar_Click(object sender, EventArgs e)
        {
            try
            {
                MarcarPermissao(trvPermission.Nodes, false);
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: mnDesmarcar_Click, original_msg: " + ex.Message);
            }
        }

        /// <summary>
        /// Ticks the selected node and its whole subtree; its ancestors are not ticked here. With
        /// no selection the first line throws and the catch ticks the entire tree instead.
        /// </summary>
        private void mnMarcarSub_Click(object sender, EventArgs e)
        {
            try
            {
                trvPermission.SelectedNode.Checked = true;
                MarcarPermissao(trvPermission.SelectedNode.Nodes, true);
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: mnMarcarSub_Click, original_msg: " + ex.Message);
                MarcarPermissao(trvPermission.Nodes, true);
            }
        }

        /// <summary>
        /// Clears the selected node and its subtree; with no selection the catch clears the entire
        /// tree.
        /// </summary>
        private void mnDesmarcarSub_Click(object sender, EventArgs e)
        {
            try
            {
                trvPermission.SelectedNode.Checked = false;
                MarcarPermissao(trvPermission.SelectedNode.Nodes, false);
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: mnDesmarcarSub_Click, original_msg: " + ex.Message);
                MarcarPermissao(trvPermission.Nodes, false);
            }
        }

        /// <summary>
        /// Selects the node under the pointer, falling back to the first root when clicking empty
        /// space, and stores its tick in chkDown before the click can toggle it. This selection is
        /// what trvPermission_Click and the SubItens menu items act on, since a right-click also
        /// passes through here before the menu opens.
        /// </summary>
        private void trvPermission_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                ((TreeView)sender).SelectedNode = ((TreeView)sender).GetNodeAt(e.X, e.Y);
                if (((TreeView)sender).SelectedNode == null)
                {
                    if (((TreeView)sender).Nodes.Count != 0)
                        ((TreeView)sender).SelectedNode = ((TreeView)sender).Nodes[0];
                }
                if (trvPermission.SelectedNode != null)
                    chkDown = trvPermission.SelectedNode.Checked;

            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: trvPermission_MouseDown, original_msg: " + ex.Message);
                if (((TreeView)sender).Nodes.Count != 0)
                    ((TreeView)sender).SelectedNode = ((TreeView)sender).Nodes[0];
            }
        }

        /// <summary>
        /// Ticks every ancestor up to the root, so a ticked item has all its ancestors ticked, and
        /// flags a change for each ancestor that was clear.
        /// </summary>
        private void MarcarPais(TreeNode T)
        {
            try
            {
                if (T.Parent != null)
                {
                    //Marca os pais
                    if (!T.Parent.Checked)
                    {
                        PermissaoAlterada = true;
                        T.Parent.Checked = true;

                    }
                    // Recurses even when the parent was already ticked, since a higher ancestor
                    // may still be clear.
                    MarcarPais(T.Parent);
                }
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: MarcarPais, original_msg: " + ex.Message);
            }
        }

        /// <summary>
        /// Counterpart of MarcarPais: clears every descendant so an unticked item has nothing
        /// ticked below it, flagging a change for each one that was ticked.
        /// </summary>
        private void DesmarcarFilhos(TreeNodeCollection T)
        {
            try
            {
                for (int i = 0; i < T.Count; i++)
                {
                    //Desmarca os filhos
                    if (T[i].Checked)
                    {

                        PermissaoAlterada = true;
                        T[i].Checked = false;

                    }
                    // Descends even into children that were already clear, since their own
                    // children may still be ticked.
                    DesmarcarFilhos(T[i].Nodes);
                }
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: DesmarcarFilhos, original_msg: " + ex.Message);
            }
        }

        /// <summary>
        /// Reads the selected node's current tick after a click, or after Space through
        /// trvPermission_KeyUp, and propagates it up when ticked and down when cleared. Example:
        /// ticking a leaf three levels deep ticks its two ancestors; unticking a root clears its
        /// whole subtree.
        /// </summary>
        private void trvPermission_Click(object sender, EventArgs e)
        {
            try
            {
                if (trvPermission.SelectedNode.Checked)
                    MarcarPais(trvPermission.SelectedNode);
                else DesmarcarFilhos(trvPermission.SelectedNode.Nodes);
            }

            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: trvPermission_Click, original_msg: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns 0 with no selection, because the null node throws inside the overload and is
        /// logged there.
        /// </summary>
        private int NodeToIDUser()
        {
            try
            {
                return NodeToIDUser(trvUser.SelectedNode);
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: NodeToIDUser 1, original_msg: " + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// For a user node converts the text after the "U" prefix. For a profile node it takes the
        /// first child user instead, so a profile with children "U7" and "U9" passes "7"; a profile
        /// with no users shows a message and returns 0. Callers treat 0 as nothing to do.
        /// </summary>
        private int NodeToIDUser(TreeNode Node)
        {
            try
            {
                string Cod = "";
                if (Node.Tag.ToString().ToUpper()[0] == 'P')
                {
                    if (Node.Nodes.Count != 0)
                    {
                        // Remove(0, 1) drops the one-letter prefix from the tag.
                        Cod = Node.Nodes[0].Tag.ToString().Remove(0, 1);
                        return ConvertValue.ToInt(Cod);
                    }
                    else Msg.Information("Você precisa escolher um usuario");
                }
                else
                {
                    Cod = Node.Tag.ToString().Remove(0, 1);
                    return ConvertValue.ToInt(Cod);
                }
                return 0;
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: NodeToIDUser 2, original_msg: " + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Returns 0 with no selection, since the overload throws on the null node and logs.
        /// </summary>
        private int NodeToIDProfile()
        {
            try
            {
                return NodeToIDProfile(trvUser.SelectedNode);
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: NodeToIDProfile 1, original_msg: " + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// For a profile node parses the id after "P". For a user node it does not use the parent
        /// node but queries IDPROFILE from USR_USERS, so the result follows the database. A null
        /// node ends in the catch and yields 0.
        /// </summary>
        private int NodeToIDProfile(TreeNode Node)
        {
            try
            {
                string Cod = Node.Tag.ToString();
                if (Node.Tag.ToString().ToUpper()[0] == 'P')
                {
                    Cod = Cod.Remove(0, 1);
                    return ConvertValue.ToInt(Cod);
                }
                else
                {
                    Cod = Cod.Remove(0, 1);
                    return DB.SQL("SELECT IDPROFILE FROM USR_USERS WHERE IDUSER = " + ConvertValue.ToInt(Cod).ToString()).ToInt();
                }
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: NodeToIDProfile 2, original_msg: " + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Profile name of the selection: its own text for a profile, the parent's text for a user,
        /// and empty text when nothing is selected.
        /// </summary>
        private string NodeToTextProfile()
        {
            try
            {
                if (trvUser.SelectedNode.Tag.ToString().ToUpper()[0] == 'P')
                    return trvUser.SelectedNode.Text;
                else return trvUser.SelectedNode.Parent.Text;
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: NodeToTextProfile, original_msg: " + ex.Message);
                return "";
            }
        }

        private bool NodeIsProfile()
        {
            return NodeIsProfile(trvUser.SelectedNode);
        }

        /// <summary>
        /// Compares the first letter of the tag case-insensitively; a null node or a tag that
        /// cannot be read gives false.
        /// </summary>
        private bool NodeIsProfile(TreeNode Node)
        {
            try
            {
                if (Node != null)
                    return (Node.Tag.ToString().ToUpper()[0] == 'P');
                else return false;
            }
            catch
            {
                return false;
            }
        }

        private bool NodeIsUser()
        {
            return NodeIsUser(trvUser.SelectedNode);
        }

        /// <summary>
        /// Same test as NodeIsProfile with 'U'; a node with no readable tag counts as neither kind.
        /// </summary>
        private bool NodeIsUser(TreeNode Node)
        {
            try
            {
                if (Node != null)
                    return (Node.Tag.ToString().ToUpper()[0] == 'U');
                else return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Opens the user form preset for the given profile as active, not administrator and
        /// required to change the password on login. On confirmation with a non-blank name and
        /// password it inserts a USR_USERS row through Global.sa and adds the node under the
        /// selected profile. IDProfile 0 does nothing.
        /// </summary>
        private void InserirUsuario(int IDProfile)
        {
            try
            {
                if (IDProfile != 0)
                {
                    Cadastro.frmCadUsuarios FormUser = new Cadastro.frmCadUsuarios();
                    Cadastro.frmCadUsuarios._stcUser Cfg = new Cadastro.frmCadUsuarios._stcUser();

                    // This generated id only fills the form; the tree node uses the id returned by
                    // Insert.
                    Cfg.Cod = Global.dbu.GeneratorID("USR_USERS", "IDUSER");
                    Cfg.Nome = "";
                    Cfg.Senha = "";
                    Cfg.Profile = IDProfile;
                    Cfg.Atv = true;
                    Cfg.Adm = false;

                    Cfg.AltSenhaOnLogin = true;

                    Cfg.IdColaborador = 0;

                    FormUser.StatusForm = enmStatusForm.Inserindo;
                    FormUser.User = Cfg;
                    FormUser.AtualizaControles();
                    if (FormUser.Confirmed())
                    {
                        Cfg = FormUser.User;
                        if (Cfg.Nome.Trim() != "" && Cfg.Senha.Trim() != "")
                        {
                            // Server time stamps DTALTER and HRALTER as separate date and time
                            // fields.
                            DateTime HS = Global.db.DateTimeServer();
                            // Each statement starts with Clear on the shared Global.sa, as every
                            // writer in this form does, before setting Table and the fields.
                            Global.sa.Clear();
                            Global.sa.Table = "USR_USERS";
                            Global.sa.AddField("USER_NAME", Cfg.Nome);
                            // The password goes through Criptografy.Crypto before storage, as in
                            // AlterarUsuario.
                            Global.sa.AddField("USER_PWD", Criptografy.Crypto(Cfg.Senha));
                            Global.sa.AddField("IDPROFILE", Cfg.Profile);
                            Global.sa.AddField("ISADMIN", Cfg.Adm ? "S" : "N");
                            Global.sa.AddField("ISACTIVE", Cfg.Atv ? "S" : "N");

                            Global.sa.AddField("DEF_PWD_ONLOGIN", Cfg.AltSenhaOnLogin ? "S" : "N");

                            Global.sa.AddField("IDCDCOLABORADORES", Cfg.IdColaborador);

                            Global.sa.AddField("DTALTER", enmTypeDateField.Date, HS);
                            Global.sa.AddField("HRALTER", enmTypeDateField.Time, HS);

                            // ENVIADO is written as 'N' on this insert and on every edit in
                            // AlterarUsuario.
                            Global.sa.AddField("ENVIADO", "N");

                            int IDUSER;
                            bool Exec = Global.sa.Insert(out IDUSER, "IDUSER");

                            if (Exec)
                            {
                                TreeNode Node = new TreeNode(Cfg.Nome);
                                Node.ImageIndex = 1;
                                Node.SelectedImageIndex = 3;
                                Node.Tag = "U" + IDUSER.ToString();

                                // When a user is selected the new user is added as its sibling,
                                // under the same profile.
                                if (trvUser.SelectedNode.Tag.ToString().ToUpper()[0] == 'P')
                                    trvUser.SelectedNode.Nodes.Add(Node);
                                else trvUser.SelectedNode.Parent.Nodes.Add(Node);
                            }
                            else Msg.Warning("Erro ao inserir o novo Usuário.");
                        }
                    }
                    // The form is disposed whether or not the dialog was confirmed.
                    FormUser.Dispose();
                }
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: InserirUsuario, original_msg: " + ex.Message);
            }
        }

        /// <summary>
        /// Generates the next IDPROFILE for the form, and after confirmation with a non-empty name
        /// inserts the USR_PROFILE row and appends a root node. The node tag uses Cod from
        /// GeneratorID, not a value returned by Insert.
        /// </summary>
        private void InserirPerfil()
        {
            try
            {
                Config.frmCadPerfil FormProfile = new SGU.Config.frmCadPerfil();
                int Cod = Global.dbu.GeneratorID("USR_PROFILE", "IDPROFILE");
                FormProfile.CodProfile = Cod;
                FormProfile.Profile = "";
                FormProfile.AtualizaControles();
                if (FormProfile.Confirmed())
                {
                    if (FormProfile.Profile != "")
                    {
                        Global.sa.Clear();
                        Global.sa.Table = "USR_PROFILE";
                        Global.sa.AddField("PROFILE_NAME", FormProfile.Profile);
                        bool Exec = Global.sa.Insert("IDPROFILE");
                        if (Exec)
                        {
                            TreeNode Node = new TreeNode(FormProfile.Profile);
                            Node.ImageIndex = 0;
                            Node.SelectedImageIndex = 2;
                            Node.Tag = "P" + Cod.ToString();
                            trvUser.Nodes.Add(Node);
                        }
                        else Msg.Warning("Erro ao inserir o novo Perfil.");
                    }
                }
                FormProfile.Dispose();
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: InserirPerfil, original_msg: " + ex.Message);
            }
        }

        /// <summary>
        /// Loads the user row into the form with ten asterisks in place of the password, and after
        /// confirmation rewrites the row. If the profile changed, the whole tree is reloaded and
        /// the new profile is selected and expanded, with its last user selected.
        /// </summary>
        private void AlterarUsuario(int IDUser)
        {
            try
            {
                if (IDUser != 0)
                {


                    int OldProfile = 0;
                    Cadastro.frmCadUsuarios._stcUser Cfg = new Cadastro.frmCadUsuarios._stcUser();
                    Cadastro.frmCadUsuarios FormUser = new Cadastro.frmCadUsuarios();

                    DataSet dsUser = DB.AsDataset(@"SELECT * FROM USR_USERS WHERE IDUSER = " + IDUser.ToString());
                    if ((dsUser != null) && (dsUser.Tables.Count > 0) && (dsUser.Tables[0].Rows.Count > 0))
                    {
                        Cfg.Cod = ConvertValue.ToInt("IDUSER", dsUser);
                        Cfg.Nome = ConvertValue.ToString("USER_NAME", dsUser);
                        Cfg.Senha = "**********";
                        Cfg.Profile = ConvertValue.ToInt("IDPROFILE", dsUser);
                        Cfg.Adm = ConvertValue.ToBool("ISADMIN", dsUser);
                        Cfg.Atv = ConvertValue.ToBool("ISACTIVE", dsUser);
                        Cfg.AltSenhaOnLogin = ConvertValue.ToBool("DEF_PWD_ONLOGIN", dsUser);

                        Cfg.IdColaborador = ConvertValue.ToInt("IDCDCOLABORADORES", dsUser);

                        FormUser.StatusForm = enmStatusForm.Editando;
                        FormUser.User = Cfg;
                        FormUser.AtualizaControles();
                    }
                    dsUser.Dispose();

                    // OldProfile is the profile read from the database, or 0 if no row was found,
                    // for comparison after the edit.
                    OldProfile = Cfg.Profile;

                    if (FormUser.Confirmed())
                    {
                        Cfg = FormUser.User;
                        // A blank name or password leaves the row unchanged.
                        if (Cfg.Nome.Trim() != "" && Cfg.Senha.Trim() != "")
                        {
                            DateTime HS = Global.db.DateTimeServer();
                            Global.sa.Clear();
                            Global.sa.Table = "USR_USERS";
                            Global.sa.AddField("USER_NAME", Cfg.Nome);
                            // A password typed over the placeholder replaces the stored one;
                            // otherwise USER_PWD is not among the fields and is kept.
                            if (Cfg.Senha.Trim() != "**********")
                                Global.sa.AddField("USER_PWD", Criptografy.Crypto(Cfg.Senha));
                            Global.sa.AddField("ISADMIN", Cfg.Adm ? "S" : "N");
                            Global.sa.AddField("ISACTIVE", Cfg.Atv ? "S" : "N");
                            Global.sa.AddField("DEF_PWD_ONLOGIN", Cfg.AltSenhaOnLogin ? "S" : "N");
                            Global.sa.AddField("DTALTER", enmTypeDateField.Date, HS);
                            Global.sa.AddField("HRALTER", enmTypeDateField.Time, HS);

                            Global.sa.AddField("ENVIADO", "N");

                            Global.sa.AddField("IDPROFILE", Cfg.Profile);


                            Global.sa.AddField("IDCDCOLABORADORES", Cfg.IdColaborador);

                            bool Exec = Global.sa.Update("where IDUSER=" + Cfg.Cod.ToString());
                            // With a profile selected, NodeToIDUser used its first child, so that
                            // child is the node renamed.
                            if (trvUser.SelectedNode.Tag.ToString().ToUpper()[0] == 'P')
                                trvUser.SelectedNode.Nodes[0].Text = Cfg.Nome;
                            else trvUser.SelectedNode.Text = Cfg.Nome;

                            if (Cfg.Profile != OldProfile)
                            {
                                // Atualizar reloads the tree and selects the first profile, which
                                // may offer to save pending ticks before the search below.
                                Atualizar(this, new EventArgs());
                                // Each root is selected in turn so NodeToIDProfile can read its
                                // tag, until the new profile is found.
                                for (int i = 0; i < trvUser.Nodes.Count; i++)
                                {
                                    trvUser.SelectedNode = trvUser.Nodes[i];
                                    if (NodeToIDProfile() == Cfg.Profile)
                                    {
                                        trvUser.SelectedNode.Expand();
                                        if (trvUser.SelectedNode.Nodes.Count > 0)
                                            trvUser.SelectedNode = trvUser.SelectedNode.Nodes[trvUser.SelectedNode.Nodes.Count - 1];
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    FormUser.Dispose();
                }
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: AlterarUsuario, original_msg: " + ex.Message);
            }
        }

        /// <summary>
        /// Reads the current name with DB.SQL, lets the form edit it, and for a non-blank result
        /// updates USR_PROFILE and renames the profile node, or the parent of a selected user.
        /// </summary>
        private void AlterarPerfil(int IDProfile)
        {
            try
            {
                if (IDProfile != 0)
                {
                    Config.frmCadPerfil FormProfile = new SGU.Config.frmCadPerfil();
                    FormProfile.CodProfile = IDProfile;
                    FormProfile.Profile = DB.SQL("SELECT PROFILE_NAME FROM USR_PROFILE WHERE IDPROFILE = " + IDProfile.ToString()).ToString();
                    FormProfile.AtualizaControles();
                    if (FormProfile.Confirmed())
                    {
                        if (FormProfile.Profile.Trim() != "")
                        {
                            Global.sa.Clear();
                            Global.sa.Table = "USR_PROFILE";
                            Global.sa.AddField("PROFILE_NAME", FormProfile.Profile);
                            bool Exec = Global.sa.Update("where IDPROFILE=" + IDProfile.ToString());
                            if (Exec)
                            {
                                if (trvUser.SelectedNode.Tag.ToString().ToUpper()[0] == 'P')
                                    trvUser.SelectedNode.Text = FormProfile.Profile;
                                else trvUser.SelectedNode.Parent.Text = FormProfile.Profile;
                            }
                            else Msg.Warning("Erro ao alterar o Perfil.");
                        }
                    }

                    FormProfile.Dispose();
                }
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: AlterarPerfil, original_msg: " + ex.Message);
            }
        }

        /// <summary>
        /// After confirmation deletes the USR_USERS row and removes its node; when a profile was
        /// selected the id came from its first child, so that first child node is removed.
        /// </summary>
        private void ExcluirUsuario(int IDUser)
        {
            try
            {
                if (IDUser != 0)
                {
                    if (Msg.Question("Tem certesa que deseja excluir este usuario?"))
                    {
                        DB.ToModify("DELETE FROM USR_USERS WHERE IDUSER = " + IDUser.ToString());
                        if (trvUser.SelectedNode.Tag.ToString().ToUpper()[0] == 'P')
                            trvUser.SelectedNode.Nodes[0].Remove();
                        else trvUser.SelectedNode.Remove();
                    }
                }
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: ExcluirUsuario, original_msg: " + ex.Message);
            }
        }

        /// <summary>
        /// Deletes permissions, then users, then the profile, so no USR_PERMISSIONS or USR_USERS
        /// row is left naming the removed IDPROFILE; the profile node then goes with all its user
        /// children.
        /// </summary>
        private void ExcluirPerfil(int IDProfile)
        {
            try
            {
                if (IDProfile != 0)
                {
                    if (Msg.Question("Tem certesa que deseja excluir este perfil?"))
                    {
                        //Deletar as permissões 
                        DB.ToModify("DELETE FROM USR_PERMISSIONS WHERE IDPROFILE = " + IDProfile.ToString());
                        DB.ToModify("DELETE FROM USR_USERS WHERE IDPROFILE = " + IDProfile.ToString());
                        DB.ToModify("DELETE FROM USR_PROFILE WHERE IDPROFILE = " + IDProfile.ToString());
                        if (trvUser.SelectedNode.Tag.ToString().ToUpper()[0] == 'P')
                            trvUser.SelectedNode.Remove();
                        else trvUser.SelectedNode.Parent.Remove();
                    }
                }
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: ExcluirPerfil, original_msg: " + ex.Message);
            }
        }

        /// <summary>
        /// Rewrites only IDPROFILE of the user row; trvUser_DragDrop moves the node itself.
        /// </summary>
        private void TransfereUsuario(int IDUser, int IDProfile)
        {
            try
            {
                Global.sa.Clear();
                Global.sa.Table = "USR_USERS";
                Global.sa.AddField("IDPROFILE", IDProfile);
                bool Exec = Global.sa.Update("where IDUSER=" + IDUser.ToString());
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: TransfereUsuario, original_msg: " + ex.Message);
            }
        }

        /// <summary>
        /// First half of a save: removes every permission row of the profile and clears
        /// PermissaoAlterada. SalvarPermissoes with a tree then re-inserts the ticked items, so a
        /// save replaces the profile's rows in full rather than applying a difference.
        /// </summary>
        private void DeletaPermissaoBanco(int IDProfile)
        {
            try
            {
                PermissaoAlterada = false;
                DB.ToModify("DELETE FROM USR_PERMISSIONS WHERE IDPROFILE = " + IDProfile.ToString());
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: DeletaPermissaoBanco, original_msg: " + ex.Message);
            }
        }

        /// <summary>
        /// Inserts one (IDACCESS, IDPROFILE) row; a failure is logged and the walk goes on with the
        /// next node.
        /// </summary>
        private void InserePermissaoBanco(int IDAccess, int IDProfile)
        {
            try
            {
                Global.sa.Clear();
                Global.sa.Table = "USR_PERMISSIONS";
                Global.sa.AddField("IDACCESS", IDAccess);
                Global.sa.AddField("IDPROFILE", IDProfile);
                bool Exec = Global.sa.Insert("IDPERMISSION");
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: InserePermissaoBanco, original_msg: " + ex.Message);
            }
        }

        /// <summary>
        /// Prompts only when the selection now resolves to a profile other than the one on screen,
        /// edits are pending and a profile was shown. Yes replaces that profile's rows and reloads
        /// the cache; No reloads the cache, which drops the edits. Example: editing profile 2 then
        /// clicking a user of profile 5 gives 5 ≠ 2, so profile 2 is offered for saving.
        /// </summary>
        private void SalvarPermissoes()
        {
            try
            {
                if (NodeToIDProfile() != UltimoSelectProfile)
                    if ((PermissaoAlterada) && (UltimoSelectProfile != 0))
                    {
                        if (Msg.Question("Deseja salvar as alterações?"))
                        {
                            // Progress is sized as the root count plus 2; Show is called once per
                            // root during the walk.
                            Progress p = new Progress(trvPermission.Nodes.Count + 2, "Aguarde por favor", "Salvando");
                            DeletaPermissaoBanco(UltimoSelectProfile);
                            SalvarPermissoes(UltimoSelectProfile, trvPermission.Nodes, p);
                            CarregaPermissao();
                            p.Close();

                        }
                        else CarregaPermissao();

                    }
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: SalvarPermissoes, original_msg: " + ex.Message);
            }
        }

        /// <summary>
        /// Walks the whole tree depth first, inserting a row under IDProfile for each ticked node.
        /// Unticked nodes are still descended into, so a ticked child below an unticked parent is
        /// saved too.
        /// </summary>
        private void SalvarPermissoes(int IDProfile, TreeNodeCollection Nodes, Progress P)
        {
            for (int i = 0; i < Nodes.Count; i++)
            {
                // Only root-level nodes call Show, matching the root count the Progress was
                // created with.
                if (Nodes[i].Level == 0)
                    P.Show();

                // Visited nodes stay blue for the life of the form, as the permission tree is
                // built only on Load.
                Nodes[i].ForeColor = Color.Blue;
                if (Nodes[i].Checked)
                {
                    // The tag is the int IDACCESS set by ApplyPermissionsItem.
                    InserePermissaoBanco(Convert.ToInt32(Nodes[i].Tag), IDProfile);
                }
                SalvarPermissoes(IDProfile, Nodes[i].Nodes, P);

            }
        }

        /// <summary>
        /// Escape closes the form from any control in it, which runs frmConfig_Closing and its
        /// administrator check; returning true consumes the key.
        /// </summary>
        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData)
        {
            //Trap the escape key.
            if ((int)msg.WParam == (int)System.Windows.Forms.Keys.Escape)
            {
                this.Close();
                return true;
            }
            //Pass other keys to the base class.
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// One cached USR_PERMISSIONS row: an access item granted to a profile.
        /// </summary>
        private class _Permissoes
        {
            public int IDAccess = 0;
            public int IDProfile = 0;

            public _Permissoes()
            {
            }
        }

        /// <summary>
        /// Cache of the permission rows of every profile, filled by CarregaPermissao and searched
        /// by PermissaoExiste; being an ArrayList, its entries are cast back to _Permissoes.
        /// </summary>
        private ArrayList ListaPermissao = new ArrayList();


        /// <summary>
        /// Fills both trees, caches the permissions, then selects the first profile and ticks its
        /// permissions directly, setting UltimoSelectProfile without passing through the save
        /// prompt.
        /// </summary>
        private void frmConfig_Load(object sender, System.EventArgs e)
        {
            try
            {
                ApplyProfiles();
                // Update and DoEvents paint the profile tree before the slower recursive load of
                // the permission tree.
                this.Update();
                Application.DoEvents();
                ApplyPermissions();
                CarregaPermissao();
                if (trvUser.Nodes.Count != 0)
                {
                    trvUser.SelectedNode = trvUser.Nodes[0];
                    lblPermissoes.Text = "Permissoes de acesso do perfil \"" + NodeToTextProfile() + "\"";
                    int IDProfile = NodeToIDProfile();
                    VerificaPermissoes(IDProfile, trvPermission.Nodes);
                    UltimoSelectProfile = IDProfile;
                }
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: Load, original_msg: " + ex.Message);
            }

        }

        /// <summary>
        /// Accepts the drag only while a user node is selected; trv_MouseDown selects the node
        /// under the pointer before ItemDrag starts the drag.
        /// </summary>
        private void trvUser_DragEnter(object sender, DragEventArgs e)
        {
            try
            {
                //Permitir somente usuarios mover
                if (NodeIsUser())
                    e.Effect = DragDropEffects.Move;
                else e.Effect = DragDropEffects.None;
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: trvUser_DragEnter, original_msg: " + ex.Message);
            }

        }

        private void trvUser_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                //Contando com que os nós serão movidos, e não copiados   
                if (e.Data.GetDataPresent("System.Windows.Forms.TreeNode", false))
                {

                    // The dragged node as put there by trvUser_ItemDrag.
                    TreeNode TN_Origem = (TreeNode)e.Data.GetData("System.Windows.Forms.TreeNode");

                    //Nó, na TreeView, abaixo do ponteiro do mouse
                    Point PT_Target = ((TreeView)sender).PointToClient(new Point(e.X, e.Y));
                    // A drop on a user counts as a drop on its profile. On empty space GetNodeAt
                    // returns null, the FullPath access below throws and is logged, and nothing
                    // moves.
                    TreeNode TN_Target = ((TreeView)sender).GetNodeAt(PT_Target);

                    if (NodeIsUser(TN_Target))
                        TN_Target = TN_Target.Parent;

                    //Não permite TN_Origem posterior a TN_Target na hierarquia de Nós
                    if ((TN_Target != TN_Origem) && (!TN_Target.FullPath.StartsWith(TN_Origem.FullPath)))
                    {
                        // Dropping a user on its current profile does nothing.
                        if (TN_Origem.Parent != TN_Target)
                        {
                            //Clona o Nó de origem
                            TreeNode TN_Novo = (TreeNode)TN_Origem.Clone();

                            //Adiciona na TreeView no nó de destino
                            TN_Target.Nodes.Add(TN_Novo);

                            //Expande o Nó de destino, para mostrar o Nó de origem inserido
                            TN_Target.Expand();

                            // NodeToIDUser reads the origin's own "U" tag and NodeToIDProfile the
                            // target's "P" tag, so the update needs no lookup query.
                            TransfereUsuario(NodeToIDUser(TN_Origem), NodeToIDProfile(TN_Target));

                            //Remove o Nó de origem da TreeView
                            TN_Origem.Remove();
                            //Seleciona o Nó movido
                            ((TreeView)sender).SelectedNode = TN_Novo;

                            // With the moved node selected, this offers to save pending ticks and
                            // shows the target profile's permissions.
                            VerificaPermissoes(NodeToIDProfile(TN_Target));
                        }                        
                    }
                }
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: trvUser_DragDrop, original_msg: " + ex.Message);
            }
        }

        private void trvUser_DragOver(object sender, DragEventArgs e)
        {
            try
            {
                Point PT = ((TreeView)sender).PointToClient(new Point(e.X, e.Y));
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: trvUser_DragOver, original_msg: " + ex.Message);
            }

        }

        /// <summary>
        /// Starts a move drag carrying the TreeNode, which trvUser_DragDrop reads back under the
        /// TreeNode type name.
        /// </summary>
        private void trvUser_ItemDrag(object sender, ItemDragEventArgs e)
        {
            try
            {
                DoDragDrop(e.Item, DragDropEffects.Move);
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: trvUser_ItemDrag, original_msg: " + ex.Message);
            }

        }

        private void trvUser_DoubleClick(object sender, EventArgs e)
        {
            try
            {
                if (NodeIsProfile())
                    AlterarPerfil(NodeToIDProfile());
                if (NodeIsUser())
                    AlterarUsuario(NodeToIDUser());
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: trvUser_DoubleClick, original_msg: " + ex.Message);
            }
        }

        private void trv_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                // With nothing selected, after a removal or after the close check cleared the
                // selection, the first root is selected. UltimoSelectProfile keeps the profile
                // whose permissions are on screen.
                if (((TreeView)sender).SelectedNode == null)
                {
                    if (((TreeView)sender).Nodes.Count != 0)
                        ((TreeView)sender).SelectedNode = ((TreeView)sender).Nodes[0];
                }
                ((TreeView)sender).SelectedNode = ((TreeView)sender).GetNodeAt(e.X, e.Y);
                if (((TreeView)sender).SelectedNode == null)
                {
                    if (((TreeView)sender).Nodes.Count != 0)
                        ((TreeView)sender).SelectedNode = ((TreeView)sender).Nodes[0];
                }

                // Every click, a right-click before the context menu included, switches the
                // permission view, so the menu acts on the profile under the pointer.
                int IDProfile = NodeToIDProfile();
                VerificaPermissoes(IDProfile);
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: trv_MouseDown, original_msg: " + ex.Message);
                // On failure the first root is selected so later handlers have a node to read.
                if (((TreeView)sender).Nodes.Count != 0)
                    ((TreeView)sender).SelectedNode = ((TreeView)sender).Nodes[0];

            }

        }

        /// <summary>
        /// Bound to the Atualizar menu item and also called by AlterarUsuario after a profile
        /// change; only the profile tree is reloaded, while the permission tree and its cache are
        /// kept.
        /// </summary>
        private void Atualizar(object sender, EventArgs e)
        {
            try
            {
                ApplyProfiles();
                // As on Load, the first profile is selected and shown, after pending ticks are
                // offered for saving.
                if (trvUser.Nodes.Count != 0)
                    trvUser.SelectedNode = trvUser.Nodes[0];
                VerificaPermissoes();
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: Atualizar, original_msg: " + ex.Message);
            }
        }

        private void mnInserirPerfil_Click(object sender, EventArgs e)
        {
            InserirPerfil();
        }

        /// <summary>
        /// The new user goes to the selected profile, or to the profile of the selected user; with
        /// nothing selected a message asks for a profile first.
        /// </summary>
        private void mnInserirUsuario_Click(object sender, EventArgs e)
        {
            try
            {
                if (trvUser.SelectedNode != null)
                {
                    InserirUsuario(NodeToIDProfile());
                }
                else Msg.Information("Adicione primeiro um perfil antes de adicionar um usuário!");
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: mnInserirUsuario_Click, original_msg: " + ex.Message);
            }

        }

        /// <summary>
        /// Opens the profile form for a profile node or the user form for a user node.
        /// </summary>
        private void mnAlterar_Click(object sender, EventArgs e)
        {
            try
            {
                if (NodeIsProfile())
                    AlterarPerfil(NodeToIDProfile());
                if (NodeIsUser())
                    AlterarUsuario(NodeToIDUser());
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: mnAlterar_Click, original_msg: " + ex.Message);
            }
        }

        /// <summary>
        /// Deletes the selected profile, with its users and permissions, or the selected user, each
        /// after a confirmation.
        /// </summary>
        private void mnExcluir_Click(object sender, EventArgs e)
        {
            try
            {
                if (NodeIsProfile())
                    ExcluirPerfil(NodeToIDProfile());
                if (NodeIsUser())
                    ExcluirUsuario(NodeToIDUser());
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: mnExcluir_Click, original_msg: " + ex.Message);
            }
        }

        /// <summary>
        /// Saves at once, without a prompt, for the profile of the current selection, through the
        /// same delete-then-insert pair as SalvarPermissoes; reloading the cache afterwards clears
        /// PermissaoAlterada.
        /// </summary>
        private void mnSalvar_Click(object sender, EventArgs e)
        {
            try
            {
                int IDProfile = NodeToIDProfile();
                if (IDProfile != 0)
                {
                    DeletaPermissaoBanco(IDProfile);
                    Progress p = new Progress(trvPermission.Nodes.Count + 2, "Aguarde por favor", "Salvando");
                    p.Show();
                    SalvarPermissoes(IDProfile, trvPermission.Nodes, p);
                    CarregaPermissao();
                    p.Close();
                }
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: mnSalvar_Click, original_msg: " + ex.Message);
            }

        }

        /// <summary>
        /// Edits the selected profile or user; trvUser_KeyDown also calls it for Enter.
        /// </summary>
        private void trvUser_DoubleClick_1(object sender, System.EventArgs e)
        {
            try
            {
                if (NodeIsProfile())
                    AlterarPerfil(NodeToIDProfile());
                if (NodeIsUser())
                    AlterarUsuario(NodeToIDUser());
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: trvUser_DoubleClick_1, original_msg: " + ex.Message);
            }

        }

        /// <summary>
        /// Enter edits and Delete removes the selection; Handled stops the tree from handling these
        /// keys itself.
        /// </summary>
        private void trvUser_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Return)
                {
                    e.Handled = true;
                    trvUser_DoubleClick_1(sender, new EventArgs());
                }
                if (e.KeyCode == Keys.Delete)
                {
                    e.Handled = true;
                    if (NodeIsProfile())
                        ExcluirPerfil(NodeToIDProfile());
                    if (NodeIsUser())
                        ExcluirUsuario(NodeToIDUser());
                }
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: trvUser_KeyDown, original_msg: " + ex.Message);
            }


        }

        /// <summary>
        /// Space toggles the checkbox of the selected node; this then applies the ancestor and
        /// descendant rule through trvPermission_Click and compares the result with chkDown from
        /// trvPermission_KeyDown.
        /// </summary>
        private void trvPermission_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Space)
                    trvPermission_Click(sender, new EventArgs());
                if (trvPermission.SelectedNode != null)
                {
                    if (chkDown != trvPermission.SelectedNode.Checked)
                        PermissaoAlterada = true;
                }
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: trvPermission_KeyUp, original_msg: " + ex.Message);
            }

        }

        /// <summary>
        /// Cancels closing while no active administrator exists; VerificaAdministradores first
        /// offers to save pending permission edits.
        /// </summary>
        private void frmConfig_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = !VerificaAdministradores();
        }

        /// <summary>
        /// Arrow keys change the selection without a mouse down, so after every key release the
        /// permission view follows the selection.
        /// </summary>
        private void trvUser_KeyUp(object sender, KeyEventArgs e)
        {
            VerificaPermissoes();
        }

        /// <summary>
        /// Captures the tick before Space toggles it, for trvPermission_KeyUp to compare.
        /// </summary>
        private void trvPermission_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (trvPermission.SelectedNode != null)
                    chkDown = trvPermission.SelectedNode.Checked;
            }

            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: trvPermission_KeyDown, original_msg: " + ex.Message);
            }

        }

        /// <summary>
        /// A user's own toggle (by mouse or keyboard) is a change to save, even when MarcarPais and
        /// DesmarcarFilhos change no other node. Ticks set by the code come with Action Unknown.
        /// </summary>
        private void trvPermission_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (e.Action != TreeViewAction.Unknown)
                PermissaoAlterada = true;
        }

        private void trvPermission_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                if (trvPermission.SelectedNode != null)
                {
                    // chkDown was captured in trvPermission_MouseDown. Comparing it here catches a
                    // direct toggle where the box changes after MouseDown; on Mono it changes
                    // before, and trvPermission_AfterCheck flags it.
                    if (chkDown != trvPermission.SelectedNode.Checked)
                        PermissaoAlterada = true;

                }
            }
            catch (Exception ex)
            {
                Global.le.Save("Erro: frmConfig.cs, method: trvPermission_MouseUp, original_msg: " + ex.Message);
            }
        }


    }
}
