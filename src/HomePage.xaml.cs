/*
 * Start page that fades and slides itself in when loaded. Its buttons swap the main window's frame
 * to the live or still wallpaper page, or open one of two wallpaper websites in the default
 * browser.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ValmeVo
{
    public partial class HomePage : Page
    {
        public HomePage()
        {
            InitializeComponent();

            this.Loaded += Page_Loaded;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Begins 20 pixels low and eases up to 0 over 350 ms while opacity goes from 0 to 1 in
            // 300 ms. No Opacity reset is needed because the fade starts from its From value.
            var transform = new TranslateTransform(0, 20);
            this.RenderTransform = transform;

            var slideAnim = new DoubleAnimation
            {
                From = 20,
                To = 0,
                Duration = TimeSpan.FromMilliseconds(350),
                EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut }
            };

            var fadeAnim = new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = TimeSpan.FromMilliseconds(300),
            };

            transform.BeginAnimation(TranslateTransform.YProperty, slideAnim);
            this.BeginAnimation(OpacityProperty, fadeAnim);
        }

        // 🎬 LIVE
        private void GoLive_Click(object sender, RoutedEventArgs e)
        {
            // Relies on Application.Current.MainWindow being a MainWindow, since the cast throws
            // otherwise. Each click builds a new page, so its constructor reloads the saved state.
            MainWindow main =
                (MainWindow)Application.Current.MainWindow;

            main.MainFrame.Content =
                new LiveWallpaperPage();
        }

        private void GoAdd_Click(object sender, RoutedEventArgs e)
        {
            MainWindow main =
                (MainWindow)Application.Current.MainWindow;

            main.MainFrame.Content =
                new AddWallpaperPage();
        }

        // 🌍 WEBSITES
        private void OpenLiveSite_Click(object sender, RoutedEventArgs e)
        {
            OpenUrl("https://wallpapers.example/en/categorie/desktop-wallpapers/live-wallpapers/");
        }

        private void OpenStaticSite_Click(object sender, RoutedEventArgs e)
        {
            OpenUrl("https://wallpapers.example/en/categorie/desktop-wallpapers/");
        }

        private void OpenUrl(string url)
        {
            // UseShellExecute lets the shell open the URL with the default browser rather than
            // treating it as a program path.
            Process.Start(new ProcessStartInfo
            {
                FileName = url,
                UseShellExecute = true
            });
        }
    }
}
