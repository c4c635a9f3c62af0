/*
 * Code-behind for a settings page that only loads its XAML-defined controls.
 */
using System.Windows.Controls;

namespace ValmeVo
{
    public partial class SettingsPage : Page
    {
        public SettingsPage()
        {
            InitializeComponent();
        }
    }
}
