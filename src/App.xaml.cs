using System.Windows;

namespace T4MMapPad
{
    // The application; it starts on MainWindow.xaml
    public partial class App : Application
    {
    }
}
