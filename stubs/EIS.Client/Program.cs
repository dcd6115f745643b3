// Stand-in for EIS.Client.exe, the client that the launcher starts; the real one isn't in this
// repository. It shows a message box that names it, and exits. Its App.config becomes the
// EIS.Client.exe.config that the launcher reads.
using System.Windows.Forms;

namespace EIS.Client
{
    static class Program
    {
        static void Main()
        {
            MessageBox.Show("EIS.Client stand-in started.", "EIS.Client");
        }
    }
}
