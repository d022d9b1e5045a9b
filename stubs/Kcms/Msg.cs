// Stand-in for the maker's Kcms library, which can't be had: message boxes.
using System.Windows.Forms;

namespace Kcms.Dialog
{
    public static class Msg
    {
        public static void Information(string text)
        {
            MessageBox.Show(text, "Informação", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static void Warning(string text)
        {
            MessageBox.Show(text, "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public static void Error(string text)
        {
            MessageBox.Show(text, "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static bool Question(string text)
        {
            return MessageBox.Show(text, "Pergunta", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }
    }
}
