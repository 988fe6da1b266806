// Stand-in for the phone's System.Windows.Application: the app object. Nothing on it is called.
namespace System.Windows
{
    public class Application
    {
    }
}
