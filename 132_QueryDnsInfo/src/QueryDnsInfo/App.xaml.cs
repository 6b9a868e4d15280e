using System.Windows;

namespace QueryDnsInfo
{
    public partial class App : System.Windows.Application 
    {
    }
}
