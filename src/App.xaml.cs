using System.Windows;

namespace Valmevo;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
}
