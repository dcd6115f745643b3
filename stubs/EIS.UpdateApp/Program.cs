// Stand-in for EIS.UpdateApp.exe, the updater that the launcher starts when the user accepts an
// update; the real one isn't in this repository. It shows a message box that names it, and exits.
using System.Windows.Forms;

namespace EIS.UpdateApp
{
    static class Program
    {
        static void Main()
        {
            MessageBox.Show("EIS.UpdateApp stand-in started.", "EIS.UpdateApp");
        }
    }
}
