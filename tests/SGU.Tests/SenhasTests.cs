/*
 * Tests the password window and the program start against sgu_test, which each constructor seeds
 * before the test runs. SenhasTests adds a profile and three users and shows the window. It then
 * drives the list, text boxes and reset button, answering each message box through the inherited
 * timer queue, and compares USR_USERS before and after. StartTests runs Program.Main with an idle
 * handler that closes the first visible window and returns it, so its type and title can be
 * checked.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Kcms.Class;
using Kcms.Security;
using SGU.Cadastro;
using Xunit;

namespace SGU.Tests
{
    public class SenhasTests : FormTest
    {
        /// <summary>
        /// Packs every user, ordered by id, as id|password|DEF_PWD_ONLOGIN|ENVIADO joined by
        /// commas, e.g. "1|a|N|S,2|b|N|S,3|c|N|S" after seeding, so a change to any row shows in
        /// one string comparison.
        /// </summary>
        private const string Rows = "SELECT GROUP_CONCAT(CONCAT_WS('|', IDUSER, USER_PWD, DEF_PWD_ONLOGIN, ENVIADO) ORDER BY IDUSER) FROM USR_USERS";
        private readonly DefinicoesSenhas form;
        private readonly ListView list;

        public SenhasTests()
        {
            Sql("INSERT INTO USR_PROFILE VALUES (1, 'ADMIN')");
            // BRUNO has ISACTIVE 'N', so only ANA and CARLA are listed; all three start with 'N'
            // and 'S' in the last two columns so that a reset's changes to them are visible.
            Sql("INSERT INTO USR_USERS (IDUSER, USER_NAME, USER_PWD, IDPROFILE, ISADMIN, ISACTIVE, DEF_PWD_ONLOGIN, ENVIADO) VALUES " +
                "(1, 'ANA', 'a', 1, 'S', 'S', 'N', 'S'), (2, 'BRUNO', 'b', 1, 'N', 'N', 'N', 'S'), (3, 'CARLA', 'c', 1, 'N', 'S', 'N', 'S')");
            form = new DefinicoesSenhas();
            form.Show();
            // Lets the new window process its pending messages before its controls are searched.
            Application.DoEvents();
            list = Find<ListView>(form, "lstUsuarios");
        }

        private void Type(string password, string confirmation)
        {
            Find<TextBox>(form, "txtSenha").Text = password;
            Find<TextBox>(form, "txtConfirmeSenha").Text = confirmation;
        }

        [Fact]
        public void ListsActiveUsersOnly()
        {
            Assert.Equal(new[] { "1 ANA", "3 CARLA" }, list.Items.Cast<ListViewItem>().Select(i => i.Text + " " + i.SubItems[1].Text));
        }

        [Fact]
        public void RedefinirSenhaStoresDigestForSelectedUser()
        {
            Type("velha", "velha");
            ListViewItem carla = list.Items[1];
            // The click goes to the ListView's inner item control, read by reflection, so the
            // item's list coordinates are shifted by that control's offset; Items[1] is CARLA.
            Control items = (Control)typeof(ListView).GetField("item_control", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(list);
            ClickAt(items, carla.Bounds.X + 20 - items.Left, carla.Bounds.Y + 2 - items.Top);
            Assert.True(carla.Selected);
            // Selecting a user clears the password typed before, here "velha".
            Assert.Equal("", Find<TextBox>(form, "txtSenha").Text);
            Type("temp123", "temp123");
            Expect(Press("OK"));
            Find<Button>(form, "btnRedefinirSenha").PerformClick();
            Assert.StartsWith("Senha alterada com sucesso!", Messages.Single());
            // Only row 3 changes: it stores the digest of temp123, DEF_PWD_ONLOGIN becomes S and
            // ENVIADO becomes N.
            Assert.Equal("1|a|N|S,2|b|N|S,3|" + Criptografy.Crypto("temp123") + "|S|N", Value(Rows));
            // DTALTER plus HRALTER must fall within the last minute, so this reset wrote them.
            Assert.Equal("1", Value("SELECT COUNT(*) FROM USR_USERS WHERE IDUSER = 3 AND TIMESTAMP(DTALTER, HRALTER) BETWEEN NOW() - INTERVAL 1 MINUTE AND NOW()"));
            Assert.Equal("", Find<TextBox>(form, "txtSenha").Text + Find<TextBox>(form, "txtConfirmeSenha").Text);
            // Escape reaches the form's command-key handling first, and the window must end up
            // disposed.
            Key(form, Keys.Escape);
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void EachCheckShowsItsMessageAndChangesNothing()
        {
            string before = Value(Rows);
            Button redefinir = Find<Button>(form, "btnRedefinirSenha");
            Type("x", "x");
            // One answer per expected message box; an extra box would be noted as "inesperado" and
            // break the comparison below.
            for (int i = 0; i < 4; i++)
                Expect(Press("OK"));
            // No user is selected yet, so this click triggers the first message.
            redefinir.PerformClick();
            list.Items[0].Selected = true;
            Type("", "x");
            redefinir.PerformClick();
            Type("x", "");
            redefinir.PerformClick();
            Type("x", "y");
            redefinir.PerformClick();
            Assert.Equal(new[]
            {
                "Selecione primeiro um usuário antes de redefinir sua senha!",
                "Digite uma senha temporária!",
                "Digite novamente a mesma senha temporária digitada acima para verificar se não houve erros de digitação!",
                "A senha digitada e sua confirmação devem ser iguais. Favor verificar erros na digitação!"
            }, Messages);
            // None of the four refused attempts may touch any row.
            Assert.Equal(before, Value(Rows));
        }
    }

    public class StartTests : FormTest
    {
        /// <summary>Runs Program.Main and closes the window it opens once its loop is idle, giving that window.</summary>
        private static Form Start(params string[] args)
        {
            Form shown = null;
            EventHandler idle = (s, e) =>
            {
                Form open = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible);
                if (open != null)
                {
                    shown = open;
                    open.Close();
                }
            };
            // Removed after Main returns, so the handler cannot close windows opened by later
            // tests.
            Application.Idle += idle;
            Program.Main(args);
            Application.Idle -= idle;
            return shown;
        }

        [Fact]
        public void StartOpensControleDeAcessoOnTheProgramConnection()
        {
            Sql("INSERT INTO USR_PROFILE VALUES (1, 'ADMIN')");
            Sql("INSERT INTO USR_USERS (IDUSER, USER_NAME, IDPROFILE, ISADMIN, ISACTIVE) VALUES (1, 'ANA', 1, 'S', 'S')");
            frmConfig form = Assert.IsType<frmConfig>(Start());
            Assert.Equal("Controle de Acesso", form.Text);
            // The window must reuse the connection that Program.Connect opened in the base
            // constructor.
            Assert.Same(Global.db, form.DB);
        }

        [Fact]
        public void SenhasOpensDefinicoesDeSenhas()
        {
            Assert.Equal("Definições de Senhas", Assert.IsType<DefinicoesSenhas>(Start("senhas")).Text);
        }
    }
}
