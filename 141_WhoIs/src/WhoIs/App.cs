using System.Windows;

namespace WhoIs{
    public partial class App : System.Windows.Application
    {
    }
}
