/*
 * Code-behind for the main window; the constructor only builds the XAML-defined content.
 */
using System.Windows;

namespace 增值税电子普通发票软件
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
