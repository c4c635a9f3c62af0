/*
 * Hosts the app's pages in MainFrame behind four navigation buttons. The chosen button is marked
 * by clearing all four Tags and setting its own to "Active". On construction the window shows the
 * home page and asks DWM for a dark title bar once the window handle exists. It also relaunches
 * the live wallpaper engine with the video path saved in wallpaper.txt, provided both files exist.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace ValmeVo;


public partial class MainWindow : Window
{
    [DllImport("dwmapi.dll")]
    private static extern int DwmSetWindowAttribute(
        IntPtr hwnd,
        int attr,
        ref int attrValue,
        int attrSize);

    public MainWindow()
    {
        InitializeComponent();

        // The window handle only exists once the window is shown, so the title bar call waits for
        // Loaded; in the constructor the handle would be zero.
        Loaded += (s, e) => EnableDarkTitleBar();

        MainFrame.Content =
            new HomePage();

        HomeBtn.Tag = "Active";

        AutoStartWallpaper();
    }

    private void Home_Click(object sender, RoutedEventArgs e)
    {
        ResetNav();

        HomeBtn.Tag = "Active";

        // Builds a new page each time, so its constructor and load animation run again.
        MainFrame.Content =
            new HomePage();
    }

    private void Live_Click(object sender, RoutedEventArgs e)
    {
        ResetNav();

        LiveBtn.Tag = "Active";

        MainFrame.Content =
            new LiveWallpaperPage();
    }

    private void Add_Click(object sender, RoutedEventArgs e)
    {
        ResetNav();

        AddBtn.Tag = "Active";

        MainFrame.Content =
            new AddWallpaperPage();
    }

    private void Settings_Click(
    object sender,
    RoutedEventArgs e)
    {
        ResetNav();

        SettingsBtn.Tag = "Active";

        MainFrame.Content =
            new SettingsPage();
    }

    void ResetNav()
    {
        HomeBtn.Tag = null;
        LiveBtn.Tag = null;
        AddBtn.Tag = null;
        SettingsBtn.Tag = null;
    }
    private void EnableDarkTitleBar()
    {
        IntPtr hwnd =
            new WindowInteropHelper(this).Handle;

        int value = 1;

        // Return codes are ignored, so a system that rejects attribute 20 still gets the second
        // call.
        DwmSetWindowAttribute(hwnd, 20, ref value, sizeof(int));

        // Win10
        DwmSetWindowAttribute(hwnd, 19, ref value, sizeof(int));
    }
    private void AutoStartWallpaper()
    {
        // The same path LiveWallpaperPage writes, so every app launch restarts the engine while a
        // live wallpaper is saved.
        string saveFile = Path.Combine(
            Environment.GetFolderPath(
                Environment.SpecialFolder.ApplicationData
            ),
            "ValmeVo",
            "wallpaper.txt"
        );

        if (!File.Exists(saveFile))
            return;

        string savedPath =
            File.ReadAllText(saveFile);

        if (!File.Exists(savedPath))
            return;

        string enginePath =
            Path.Combine(
                AppDomain.CurrentDomain.BaseDirectory,
                "SelvetoEngine.exe"
            );

        if (!File.Exists(enginePath))
            return;

        // Starts the engine without checking whether one is already running.
        Process.Start(
            new ProcessStartInfo
            {
                FileName = enginePath,
                Arguments =
                    "\"" + savedPath + "\"",
                UseShellExecute = true,
                CreateNoWindow = true
            }
        );
    }
}
