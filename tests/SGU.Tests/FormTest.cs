using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Kcms.Class;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SGU.Tests
{
    /// <summary>
    /// Joins the program to sgu_test as Program does, and answers the modal windows a test expects from a timer.
    /// </summary>
    public abstract class FormTest : IDisposable
    {
        protected readonly List<string> Messages = new List<string>();
        private readonly Queue<Action<Form>> answers = new Queue<Action<Form>>();
        private readonly Timer timer = new Timer { Interval = 50 };
        private Form answered;

        protected FormTest()
        {
            Program.Connect("Server=127.0.0.1;Database=sgu_test;User ID=sgu;Password=sgu;SslMode=None");
            Global.db.ToModify("DELETE FROM USR_PERMISSIONS; DELETE FROM USR_USERS; DELETE FROM USR_PROFILE; DELETE FROM USR_ACCESS");
            timer.Tick += Answer;
            timer.Start();
        }

        public void Dispose()
        {
            timer.Dispose();
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                f.Dispose();
        }

        protected static void Sql(string sql)
        {
            Global.db.ToModify(sql);
        }

        protected static string Value(string sql)
        {
            return Global.db.SQL(sql).ToString();
        }

        /// <summary>The next modal window gets this answer; a window nobody expects is closed and noted.</summary>
        protected void Expect(Action<Form> answer)
        {
            answers.Enqueue(answer);
        }

        /// <summary>Notes the message of a message box and presses one of its buttons.</summary>
        protected Action<Form> Press(string button)
        {
            return f =>
            {
                Messages.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f));
                Click(f, button);
            };
        }

        private void Answer(object sender, EventArgs e)
        {
            Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
            if (dialog == null || dialog == answered)
                return;
            answered = dialog;
            if (answers.Count > 0)
                answers.Dequeue()(dialog);
            else
            {
                Messages.Add("inesperado: " + dialog.Text);
                dialog.Close();
            }
        }

        protected static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        protected static void Click(Control parent, string button)
        {
            parent.Controls.OfType<Button>().First(b => b.Text == button).PerformClick();
        }

        /// <summary>Sends a left click at (x, y) through the control's own message handling.</summary>
        protected static void ClickAt(Control c, int x, int y)
        {
            Send(c, 0x0201, 1, (y << 16) | x);
            Send(c, 0x0202, 0, (y << 16) | x);
        }

        /// <summary>Sends a key press (down and up) as the message loop does: the form's command keys first.</summary>
        protected static void Key(Control c, Keys key)
        {
            Message down = Message.Create(c.Handle, 0x0100, (IntPtr)key, (IntPtr)1);
            if (!c.PreProcessMessage(ref down))
                Send(c, 0x0100, (int)key, 1);
            Send(c, 0x0101, (int)key, 1);
        }

        private static void Send(Control c, int msg, int wParam, int lParam)
        {
            if (c.IsDisposed)
                return;
            Message m = Message.Create(c.Handle, msg, (IntPtr)wParam, (IntPtr)lParam);
            typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { m });
            Application.DoEvents();
        }
    }
}
