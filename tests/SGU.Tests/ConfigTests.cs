/*
 * Tests frmConfig against a seeded database. The constructor inserts access functions chained
 * 1→2→3 plus a root 4, profiles ADMIN (1) and VENDAS (2), ANA in profile 1 and BRUNO and CARLA in
 * profile 2, and permissions that give profile 1 accesses 1 and 2 and profile 2 access 4. Each
 * test drives the form as a user would, through clicks at node bounds, check-box clicks,
 * context-menu items, keys and a raised drop. It then checks rows through Value and the trees
 * through node tags and ticks. Answers for dialogs and message boxes are handed to Expect before
 * the action that opens them.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Kcms.Class;
using Xunit;

namespace SGU.Tests
{
    public class ConfigTests : FormTest
    {
        private readonly frmConfig form;
        private readonly TreeView users;
        private readonly TreeView permissions;

        public ConfigTests()
        {
            Sql("INSERT INTO USR_ACCESS (IDACCESS, IDMASTER, ACCESS_TITLE) VALUES (1, 0, 'Cadastros'), (2, 1, 'Clientes'), (3, 2, 'Incluir Cliente'), (4, 0, 'Relatorios')");
            Sql("INSERT INTO USR_PROFILE VALUES (1, 'ADMIN'), (2, 'VENDAS')");
            Sql("INSERT INTO USR_USERS (IDUSER, USER_NAME, IDPROFILE, ISADMIN, ISACTIVE) VALUES (1, 'ANA', 1, 'S', 'S'), (2, 'BRUNO', 2, 'N', 'S'), (3, 'CARLA', 2, 'N', 'S')");
            // The second column is the access and the third is the profile. Saved(1) and the later
            // asserts therefore read profile 1 as "1,2" and profile 2 as "4".
            Sql("INSERT INTO USR_PERMISSIONS VALUES (1, 1, 1), (2, 2, 1), (3, 4, 2)");
            form = new frmConfig { DB = Global.db };
            form.Show();
            // Show runs the form's Load, and DoEvents handles pending window messages before the
            // trees are read.
            Application.DoEvents();
            users = Find<TreeView>(form, "trvUser");
            permissions = Find<TreeView>(form, "trvPermission");
            // Expanding makes every node visible, so the Bounds that Select, Tick and Drop click
            // at are real on-screen rectangles.
            users.ExpandAll();
            permissions.ExpandAll();
        }

        private string Ticked()
        {
            // Tags are joined in pre-order tree order, not sorted. With everything ticked the
            // result is "1,2,3,4", because 1 holds 2, 2 holds 3, and 4 comes last.
            return string.Join(",", All(permissions.Nodes).Where(n => n.Checked).Select(n => n.Tag));
        }

        private static TreeNode[] All(TreeNodeCollection nodes)
        {
            // Flattens depth-first: each node comes first, then all of its descendants.
            return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(All(n.Nodes))).ToArray();
        }

        private static TreeNode Node(TreeView tree, object tag)
        {
            // Tags are strings such as "U2" in the user tree and ints in the permission tree, so
            // the argument must have the matching type for Equals. First throws when no node
            // matches.
            return All(tree.Nodes).First(n => n.Tag.Equals(tag));
        }

        private static void Select(TreeNode node)
        {
            // Selects the node through a real mouse click 2 pixels inside its bounds, so the
            // form's click handling runs. This differs from setting SelectedNode directly, which
            // some tests do on purpose.
            ClickAt(node.TreeView, node.Bounds.X + 2, node.Bounds.Y + 2);
        }

        /// <summary>Clicks the node's check box, as a user does.</summary>
        private static void Tick(TreeNode node)
        {
            // Reads the x of the node's check box through a non-public TreeView method. The click
            // 4 pixels further in lands inside the box.
            int x = (int)typeof(TreeView).GetMethod("CheckBoxLeft", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(node.TreeView, new object[] { node });
            ClickAt(node.TreeView, x + 4, node.Bounds.Y + 4);
        }

        private static void Menu(TreeView tree, string text)
        {
            // Matches the item by its exact text. First throws if the menu has no such item.
            tree.ContextMenu.MenuItems.Cast<MenuItem>().First(m => m.Text == text).PerformClick();
        }

        private static void Raise(Control control, string method, EventArgs e)
        {
            // Invokes a protected On... method by reflection. The call dispatches virtually, so
            // the event's handlers run as if Windows had raised the event.
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
        }

        private static string Saved(int profile)
        {
            // GROUP_CONCAT ordered by IDACCESS gives the profile's accesses as text, for example
            // "1,2", which can be compared with Ticked.
            return Value("SELECT GROUP_CONCAT(IDACCESS ORDER BY IDACCESS) FROM USR_PERMISSIONS WHERE IDPROFILE = " + profile);
        }

        private string Shown()
        {
            return Find<Label>(form, "lblPermissoes").Text;
        }

        private void Drop(TreeNode user, TreeNode target)
        {
            Select(user);
            // DragEventArgs takes screen coordinates, so the target's client point is converted
            // first. Selecting the user beforehand makes the dragged node the selected one.
            Point p = users.PointToScreen(new Point(target.Bounds.X + 2, target.Bounds.Y + 2));
            Raise(users, "OnDragDrop", new DragEventArgs(new DataObject(user), 0, p.X, p.Y, DragDropEffects.Move, DragDropEffects.Move));
        }

        private void Profile(string name)
        {
            // Steps for the profile dialog. They fill txtProfile and confirm when the next action
            // opens the dialog.
            Expect(f => { Find<TextBox>(f, "txtProfile").Text = name; Click(f, "Confirmar"); });
        }

        [Fact]
        public void OpenShowsProfilesUsersFunctionsAndFirstProfilePermissions()
        {
            // Profiles are the root nodes, tagged "P" plus their id, and their users hang below
            // them, tagged "U" plus their id.
            Assert.Equal(new[] { "ADMIN", "VENDAS" }, users.Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.Equal(new object[] { "P1", "P2" }, users.Nodes.Cast<TreeNode>().Select(n => n.Tag));
            Assert.Equal(new[] { "BRUNO", "CARLA" }, users.Nodes[1].Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.Equal("U2", users.Nodes[1].Nodes[0].Tag);
            // IDMASTER builds the nesting: access 3 sits three levels deep under 1 and 2, and
            // access 4 is a second root.
            Assert.Equal("Incluir Cliente", permissions.Nodes[0].Nodes[0].Nodes[0].Text);
            Assert.Equal(4, permissions.Nodes[1].Tag);
            // The first profile is selected on open without any click, and its saved permissions
            // are ticked.
            Assert.Same(users.Nodes[0], users.SelectedNode);
            Assert.Equal("1,2", Ticked());
            Assert.Equal("Permissoes de acesso do perfil \"ADMIN\"", Shown());
        }

        [Fact]
        public void InserirPerfilAddsRowAndNode()
        {
            Profile("COMPRAS");
            Menu(users, "Inserir Perfil");
            // The new profile gets id 3, one more than the highest existing id, 2.
            Assert.Equal("COMPRAS", Value("SELECT PROFILE_NAME FROM USR_PROFILE WHERE IDPROFILE = 3"));
            Assert.Equal("COMPRAS", Node(users, "P3").Text);
        }

        [Fact]
        public void InserirUsuarioAddsRowInSelectedProfile()
        {
            Select(Node(users, "U2"));
            Expect(f =>
            {
                // The selected user's profile, VENDAS (2), is offered as the default in the
                // new-user dialog.
                Assert.Equal(2, Find<ComboBox>(f, "cboPerfil").SelectedValue);
                Find<TextBox>(f, "txtNome").Text = "DANI";
                Find<TextBox>(f, "txtSenha").Text = "segredo";
                Find<TextBox>(f, "txtColaborador").Text = "9";
                Click(f, "Confirmar");
            });
            Menu(users, "Inserir Usuário");
            // The test never touches the check boxes, so active 'S', admin 'N' and
            // change-password-on-login 'S' are what a new user gets by default. The password is
            // stored as Crypto's digest, never as the typed text. DTALTER = CURDATE() requires
            // today's date on the row.
            Assert.Equal("DANI|2|S|N|S|9|N|" + Kcms.Security.Criptografy.Crypto("segredo"),
                Value("SELECT CONCAT_WS('|', USER_NAME, IDPROFILE, ISACTIVE, ISADMIN, DEF_PWD_ONLOGIN, IDCDCOLABORADORES, ENVIADO, USER_PWD) FROM USR_USERS WHERE IDUSER = 4 AND DTALTER = CURDATE()"));
            Assert.Same(users.Nodes[1], Node(users, "U4").Parent);
        }

        [Fact]
        public void InserirUsuarioWithNothingSelectedOnlyWarns()
        {
            users.SelectedNode = null;
            Expect(Press("OK"));
            Menu(users, "Inserir Usuário");
            // With no node selected, only the warning appears and the user count stays at 3.
            Assert.Equal(new[] { "Adicione primeiro um perfil antes de adicionar um usuário!" }, Messages);
            Assert.Equal("3", Value("SELECT COUNT(*) FROM USR_USERS"));
        }

        [Fact]
        public void AlterarPerfilByMenuDoubleClickAndEnter()
        {
            Select(users.Nodes[1]);
            // Each Profile call sets up the dialog for the next opening only. ATACADO is used by
            // the double-click and LOJA by Enter, so the final LOJA proves that the Enter path
            // saved.
            Profile("VAREJO");
            Menu(users, "Alterar");
            Assert.Equal("VAREJO", Value("SELECT PROFILE_NAME FROM USR_PROFILE WHERE IDPROFILE = 2"));
            Assert.Equal("VAREJO", users.Nodes[1].Text);
            Profile("ATACADO");
            Raise(users, "OnDoubleClick", EventArgs.Empty);
            Profile("LOJA");
            Key(users, Keys.Return);
            Assert.Equal("LOJA", Value("SELECT PROFILE_NAME FROM USR_PROFILE WHERE IDPROFILE = 2"));
            Assert.Equal("LOJA", users.Nodes[1].Text);
        }

        [Fact]
        public void AlterarUsuarioChangesOrKeepsPasswordAndMovesToNewProfile()
        {
            Select(Node(users, "U2"));
            Expect(f =>
            {
                Find<TextBox>(f, "txtNome").Text = "BRUNO LIMA";
                Find<TextBox>(f, "txtSenha").Text = "nova";
                Click(f, "Confirmar");
            });
            Menu(users, "Alterar");
            // A typed password is stored as its digest.
            Assert.Equal("BRUNO LIMA|" + Kcms.Security.Criptografy.Crypto("nova"), Value("SELECT CONCAT_WS('|', USER_NAME, USER_PWD) FROM USR_USERS WHERE IDUSER = 2"));

            // A raw marker stands in for the stored password. Because CARLA's password box is left
            // untouched, the marker must survive unchanged rather than being hashed again.
            Sql("UPDATE USR_USERS SET USER_PWD = 'guardada' WHERE IDUSER = 3");
            Select(Node(users, "U3"));
            Expect(f =>
            {
                Find<TextBox>(f, "txtNome").Text = "CARLA SILVA";
                Find<ComboBox>(f, "cboPerfil").SelectedValue = 1;
                Find<TextBox>(f, "txtColaborador").Text = "7";
                Find<CheckBox>(f, "chkAdministrador").Checked = true;
                Click(f, "Confirmar");
            });
            Menu(users, "Alterar");
            Assert.Equal("CARLA SILVA|1|S|7|guardada", Value("SELECT CONCAT_WS('|', USER_NAME, IDPROFILE, ISADMIN, IDCDCOLABORADORES, USER_PWD) FROM USR_USERS WHERE IDUSER = 3"));
            Assert.Equal("CARLA SILVA", Node(users, "U3").Text);
            // Changing the profile in the dialog also moves the node under ADMIN and leaves VENDAS
            // with one user.
            Assert.Same(users.Nodes[0], Node(users, "U3").Parent);
            Assert.Single(users.Nodes[1].Nodes);
        }

        [Fact]
        public void ExcluirUsuarioAfterYes()
        {
            Select(Node(users, "U3"));
            Expect(Press("Yes"));
            Menu(users, "Excluir");
            Assert.Equal(new[] { "Tem certesa que deseja excluir este usuario?" }, Messages);
            // A missing row reads as "", which shows the user row was deleted.
            Assert.Equal("", Value("SELECT USER_NAME FROM USR_USERS WHERE IDUSER = 3"));
            Assert.Single(users.Nodes[1].Nodes);
        }

        [Fact]
        public void ExcluirAnsweredNoDeletesNothing()
        {
            Select(users.Nodes[1]);
            Expect(Press("No"));
            // The Delete key on a profile node asks the profile question. Answering No keeps both
            // its users and both profile nodes.
            Key(users, Keys.Delete);
            Assert.Equal(new[] { "Tem certesa que deseja excluir este perfil?" }, Messages);
            Assert.Equal("2", Value("SELECT COUNT(*) FROM USR_USERS WHERE IDPROFILE = 2"));
            Assert.Equal(2, users.Nodes.Count);
        }

        [Fact]
        public void ExcluirPerfilDeletesItsUsersAndPermissions()
        {
            Select(users.Nodes[1]);
            Expect(Press("Yes"));
            Menu(users, "Excluir");
            // Deleting a profile removes its profile row, its users and its permission rows, while
            // profile 1's permissions stay as they were.
            Assert.Equal("0|0|0", Value("SELECT CONCAT_WS('|', (SELECT COUNT(*) FROM USR_PROFILE WHERE IDPROFILE = 2), (SELECT COUNT(*) FROM USR_USERS WHERE IDPROFILE = 2), (SELECT COUNT(*) FROM USR_PERMISSIONS WHERE IDPROFILE = 2))"));
            Assert.Equal("1,2", Saved(1));
            Assert.Equal(new[] { "ADMIN" }, users.Nodes.Cast<TreeNode>().Select(n => n.Text));
        }

        [Fact]
        public void DragUserOntoAnotherProfilesUserMovesItAndShowsThatProfile()
        {
            // Dropping onto another profile's user moves the dragged user into that user's
            // profile, here 1. The dragged user stays selected, and ADMIN's permissions are shown.
            Drop(Node(users, "U2"), Node(users, "U1"));
            Assert.Equal("1", Value("SELECT IDPROFILE FROM USR_USERS WHERE IDUSER = 2"));
            Assert.Same(users.Nodes[0], Node(users, "U2").Parent);
            Assert.Equal("U2", users.SelectedNode.Tag);
            Assert.Equal("1,2", Ticked());
            Assert.Equal("Permissoes de acesso do perfil \"ADMIN\"", Shown());
        }

        [Fact]
        public void DropOnOwnProfileChangesNothing()
        {
            // Dropping onto the user's own profile node leaves both the row and the node order U2,
            // U3 unchanged.
            Drop(Node(users, "U2"), users.Nodes[1]);
            Assert.Equal("2", Value("SELECT IDPROFILE FROM USR_USERS WHERE IDUSER = 2"));
            Assert.Equal(new object[] { "U2", "U3" }, users.Nodes[1].Nodes.Cast<TreeNode>().Select(n => n.Tag));
        }

        [Fact]
        public void TickingAndSalvarWritesOneRowPerTickedNode()
        {
            Select(users.Nodes[1]);
            // On VENDAS, where only 4 is ticked, ticking 3 also ticks its ancestors 2 and 1, which
            // gives "1,2,3,4". Saving then writes one row per ticked node for profile 2 only.
            Tick(Node(permissions, 3));
            Assert.Equal("1,2,3,4", Ticked());
            Menu(permissions, "Salvar Alterações");
            Assert.Equal("1,2,3,4", Saved(2));
            Assert.Equal("1,2", Saved(1));
        }

        [Fact]
        public void TickRulesAndMarkMenus()
        {
            // On ADMIN, where 1 and 2 are ticked, unticking 1 also unticks its descendant 2, which
            // leaves "".
            Tick(Node(permissions, 1));
            Assert.Equal("", Ticked());
            Menu(permissions, "Marcar Todos");
            Assert.Equal("1,2,3,4", Ticked());
            Select(Node(permissions, 2));
            // Desmarcar SubItens on node 2 clears 2 and its child 3, which leaves "1,4".
            Menu(permissions, "Desmarcar SubItens");
            Assert.Equal("1,4", Ticked());
            Menu(permissions, "Desmarcar Todos");
            Menu(permissions, "Marcar SubItens");
            // Marcar SubItens ticks node 2 and its child 3 but not the ancestor 1, so the menu
            // does not follow the click rule that ticks ancestors.
            Assert.Equal("2,3", Ticked());
            permissions.SelectedNode = null;
            // With no node selected, Marcar SubItens ticks the whole tree.
            Menu(permissions, "Marcar SubItens");
            Assert.Equal("1,2,3,4", Ticked());
        }

        [Fact]
        public void SwitchingProfileOffersToSaveTicks()
        {
            Select(users.Nodes[1]);
            Menu(permissions, "Marcar Todos");
            Expect(Press("Yes"));
            // Leaving a profile whose ticks changed asks to save. Yes saves the ticks for the
            // profile being left, 2, and then ADMIN's saved "1,2" is shown.
            Select(users.Nodes[0]);
            Assert.Equal(new[] { "Deseja salvar as alterações?" }, Messages);
            Assert.Equal("1,2,3,4", Saved(2));
            Assert.Equal("1,2", Ticked());
            Menu(permissions, "Desmarcar Todos");
            Expect(Press("No"));
            // Answering No discards the untick, so ADMIN still shows "1,2" when it is selected
            // again.
            Select(users.Nodes[1]);
            Assert.Equal("1,2", Saved(1));
            Select(users.Nodes[0]);
            Assert.Equal("1,2", Ticked());
        }

        [Fact]
        public void ClosingRightAfterOpenOffersToSaveTicks()
        {
            Menu(permissions, "Marcar Todos");
            Expect(Press("Yes"));
            // A change made right after opening, with no profile clicked, is still offered for
            // saving on close and is saved for profile 1.
            form.Close();
            Assert.Equal(new[] { "Deseja salvar as alterações?" }, Messages);
            Assert.Equal("1,2,3,4", Saved(1));
        }

        [Fact]
        public void OwnToggleIsOfferedForSaving()
        {
            Select(users.Nodes[1]);
            // Ticking root 1 does not tick its children, so VENDAS saves "1,4".
            Tick(Node(permissions, 1));
            Expect(Press("Yes"));
            Select(users.Nodes[0]);
            Assert.Equal("1,4", Saved(2));
        }

        [Fact]
        public void AtualizarShowsDatabaseAndFirstProfile()
        {
            Select(users.Nodes[1]);
            Sql("INSERT INTO USR_PROFILE VALUES (3, 'COMPRAS')");
            // Atualizar reloads the profiles from the database and selects the first profile
            // again, even though VENDAS was selected.
            Menu(users, "Atualizar");
            Assert.Equal(new[] { "ADMIN", "VENDAS", "COMPRAS" }, users.Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.Equal("1,2", Ticked());
            Select(users.Nodes[1]);
            Assert.Equal("4", Ticked());
        }

        [Fact]
        public void ClickAfterExcluirShowsClickedProfile()
        {
            Select(Node(users, "U3"));
            Expect(Press("Yes"));
            Key(users, Keys.Delete);
            // After a user is deleted, clicking a profile still shows that profile's ticks and
            // label.
            Select(users.Nodes[0]);
            Assert.Equal("1,2", Ticked());
            Assert.Equal("Permissoes de acesso do perfil \"ADMIN\"", Shown());
        }

        [Fact]
        public void LastPermissionsUntickedStayUnticked()
        {
            Sql("DELETE FROM USR_PERMISSIONS WHERE IDPROFILE = 2");
            // Saving with nothing ticked clears profile 1's rows. Profile 2 has none either, so
            // ADMIN shows no ticks when selected again.
            Menu(permissions, "Desmarcar Todos");
            Menu(permissions, "Salvar Alterações");
            Select(users.Nodes[1]);
            Select(users.Nodes[0]);
            Assert.Equal("", Ticked());
        }

        [Fact]
        public void ClosingNeedsAnActiveAdministrator()
        {
            // With every user inactive there is no active administrator. Closing is refused with
            // the warning, and the form stays visible.
            Sql("UPDATE USR_USERS SET ISACTIVE = 'N'");
            Expect(Press("OK"));
            form.Close();
            Assert.Equal(new[] { "Não há usuários administradores cadastrados no sistema. Favor verificar!" }, Messages);
            Assert.True(form.Visible);
            Sql("UPDATE USR_USERS SET ISACTIVE = 'S'");
            // Once users are active again the close goes through, and WinForms disposes a form
            // that was opened with Show when it is closed.
            form.Close();
            Assert.True(form.IsDisposed);
        }
    }
}
