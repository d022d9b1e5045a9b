using System.Linq;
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
            Sql("INSERT INTO USR_PERMISSIONS VALUES (1, 1, 1), (2, 2, 1), (3, 4, 2)");
            form = new frmConfig { DB = Global.db };
            form.Show();
            Application.DoEvents();
            users = Find<TreeView>(form, "trvUser");
            permissions = Find<TreeView>(form, "trvPermission");
        }

        private string Ticked()
        {
            return string.Join(",", All(permissions.Nodes).Where(n => n.Checked).Select(n => n.Tag));
        }

        private static TreeNode[] All(TreeNodeCollection nodes)
        {
            return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(All(n.Nodes))).ToArray();
        }

        [Fact]
        public void OpenShowsProfilesUsersFunctionsAndFirstProfilePermissions()
        {
            Assert.Equal(new[] { "ADMIN", "VENDAS" }, users.Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.Equal(new object[] { "P1", "P2" }, users.Nodes.Cast<TreeNode>().Select(n => n.Tag));
            Assert.Equal(new[] { "BRUNO", "CARLA" }, users.Nodes[1].Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.Equal("U2", users.Nodes[1].Nodes[0].Tag);
            Assert.Equal("Incluir Cliente", permissions.Nodes[0].Nodes[0].Nodes[0].Text);
            Assert.Equal(4, permissions.Nodes[1].Tag);
            Assert.Same(users.Nodes[0], users.SelectedNode);
            Assert.Equal("1,2", Ticked());
            Assert.Equal("Permissoes de acesso do perfil \"ADMIN\"", Find<Label>(form, "lblPermissoes").Text);
        }
    }
}
