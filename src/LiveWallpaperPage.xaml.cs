/*
 * Lets the user preview an MP4 video and run it as a live wallpaper through a separate
 * SelvetoEngine.exe in the application's folder. Applying copies the video into the ValmeVo
 * wallpapers folder, records the copy's path in wallpaper.txt, and starts the engine with that
 * path as its one argument. It also adds a per-user Run registry value so the engine starts at
 * logon. Removing kills every process named SelvetoEngine, clears the preview, the text file and
 * the Run value, then re-applies the static wallpaper. A process with that name is the only sign
 * that a wallpaper is running, and the Apply button's label and color follow that check.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ValmeVo
{
    public partial class LiveWallpaperPage : Page
    {
        /// <summary>
        /// Path of the video in the preview. Null or empty means none, which both the Loaded
        /// handler and the Apply button check.
        /// </summary>
        private string currentVideoPath;

        /// <summary>
        /// Full path of wallpaper.txt, which holds one path and no other text. MainWindow reads the
        /// same file at startup.
        /// </summary>
        private string saveFile;

        [DllImport("user32.dll", SetLastError = true)]
        static extern bool SystemParametersInfo(
        int uAction,
        int uParam,
        string lpvParam,
        int fuWinIni);

        public LiveWallpaperPage()
        {
            InitializeComponent();

            string appFolder = Path.Combine(
                Environment.GetFolderPath(
                    Environment.SpecialFolder.ApplicationData
                ),
                "ValmeVo"
            );

            Directory.CreateDirectory(appFolder);

            saveFile = Path.Combine(
                appFolder,
                "wallpaper.txt"
            );

            Loaded += LiveWallpaperPage_Loaded;

            // Refreshes the button whenever the page becomes visible again, since the engine may
            // have started or stopped while the page was hidden.
            IsVisibleChanged += (s, e) =>
            {
                if (IsVisible)
                {
                    UpdateButtonState();
                }
            };

            // May set currentVideoPath and start playback of the saved copy; the Loaded handler
            // then sets the placeholder text from that field.
            LoadSavedWallpaper();

            NoVideoText.Visibility = Visibility.Visible;
        }

        private void LiveWallpaperPage_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateButtonState();
            // The placeholder shows only while no video is chosen.
            if (string.IsNullOrEmpty(currentVideoPath))
            {
                NoVideoText.Visibility = Visibility.Visible;
            }
            else
            {
                NoVideoText.Visibility = Visibility.Hidden;
            }
            Opacity = 0;

            var transform = new TranslateTransform(0, 15);

            RenderTransform = transform;

            var slideAnim = new DoubleAnimation
            {
                From = 15,
                To = 0,
                Duration = TimeSpan.FromMilliseconds(400),
                EasingFunction = new CubicEase
                {
                    EasingMode = EasingMode.EaseOut
                }
            };

            var fadeAnim = new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = TimeSpan.FromMilliseconds(350)
            };

            transform.BeginAnimation(
                TranslateTransform.YProperty,
                slideAnim
            );

            BeginAnimation(
                OpacityProperty,
                fadeAnim
            );
        }

        private void AddVideo_Click(
            object sender,
            RoutedEventArgs e)
        {
            var dialog =
                new OpenFileDialog();

            dialog.Filter =
                "MP4 Video (*.mp4)|*.mp4";

            MessageBox.Show(currentVideoPath);

            if (dialog.ShowDialog() == true)
            {
                // A pick replaces the preview at once, but nothing is copied, saved or started
                // until Apply.
                currentVideoPath =
                    dialog.FileName;

                video.Source =
                    new Uri(currentVideoPath);

                // Volume 0 keeps the preview silent.
                video.Volume = 0;

                video.Play();
                NoVideoText.Visibility = Visibility.Hidden;
            }
        }

        private void Play_Click(
            object sender,
            RoutedEventArgs e)
        {
            video.Play();
        }

        private void Pause_Click(
            object sender,
            RoutedEventArgs e)
        {
            video.Pause();
        }

        private void SpeedChanged(
            object sender,
            RoutedPropertyChangedEventArgs<double> e)
        {
            // SpeedRatio scales the playback rate, so 2 plays twice as fast and 0.5 at half speed.
            video.SpeedRatio =
                speedSlider.Value;
        }

        private void ApplyWallpaper_Click(
                object sender,
                RoutedEventArgs e)
        {
            // 🔥 STOP
            if (IsWallpaperRunning())
            {
                // The button toggles: while any engine process exists, a click removes the
                // wallpaper instead of applying one, whatever video is selected.
                RemoveWallpaper();
                return;
            }

            // 🔥 START
            if (string.IsNullOrEmpty(currentVideoPath)
                || !File.Exists(currentVideoPath))
            {
                MessageBox.Show(
                    "Choisis une vidéo !"
                );

                return;
            }

            // Ends any engine process found by name before the new one starts. Unlike
            // RemoveWallpaper, it does not wait for those processes to exit.
            KillAllWallpapers();

            string wallpaperFolder =
                Path.Combine(
                    Path.Combine(
                        Environment.GetFolderPath(
                            Environment.SpecialFolder.ApplicationData
                        ),
                        "ValmeVo"
                    ),
                    "wallpapers"
                );

            Directory.CreateDirectory(
                wallpaperFolder
            );

            // The copy keeps the source file name, so C:\Videos\sea.mp4 becomes
            // ...\ValmeVo\wallpapers\sea.mp4, and a different sea.mp4 picked later overwrites it.
            string tempPath =
                Path.Combine(
                    wallpaperFolder,
                    Path.GetFileName(
                        currentVideoPath
                    )
                );

            // Skips the copy when the chosen video already is that file, as after
            // LoadSavedWallpaper restores the saved copy, because copying a file onto itself
            // throws.
            if (!string.Equals(
                    Path.GetFullPath(currentVideoPath),
                    Path.GetFullPath(tempPath),
                    StringComparison.OrdinalIgnoreCase))
            {
                File.Copy(
                    currentVideoPath,
                    tempPath,
                    true
                );
            }

            string enginePath =
                Path.Combine(
                    AppDomain.CurrentDomain.BaseDirectory,
                    "SelvetoEngine.exe"
                );

            if (!File.Exists(enginePath))
            {
                MessageBox.Show(
                    "Engine introuvable !"
                );

                return;
            }

            // Saved before launch so wallpaper.txt points at the copy, which MainWindow passes to
            // the engine on the next start.
            SaveWallpaper(
                tempPath
            );

            // The path is wrapped in quotes so that a path with spaces reaches the engine as one
            // argument.
            Process.Start(
                new ProcessStartInfo
                {
                    FileName = enginePath,
                    Arguments =
                        "\"" + tempPath + "\"",
                    UseShellExecute = true
                }
            );

            // Values under this HKEY_CURRENT_USER Run key are launched at user logon, and writing
            // there needs no administrator rights.
            Microsoft.Win32.RegistryKey key =
                Microsoft.Win32.Registry.CurrentUser.OpenSubKey(
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run",
                    true
                );

            // Quoting both the program and its argument keeps paths with spaces intact. The key is
            // null when the subkey cannot be opened, and then nothing is written.
            key?.SetValue(
                "SelvetoEngine",
                $"\"{enginePath}\" \"{tempPath}\""
            );

            // Process.Start has returned, so the new engine is already found by name and the
            // button switches to Remove.
            UpdateButtonState();
        }

        // 🔥 REMOVE
        private void RemoveWallpaper()
        {
            foreach (
                Process p in
                Process.GetProcessesByName(
                    "SelvetoEngine"
                )
            )
            {
                try
                {
                    p.Kill();
                    // Waits for each process to end before the desktop is refreshed; errors from a
                    // process that already exited or cannot be killed are swallowed.
                    p.WaitForExit();
                }
                catch { }
            }

            video.Stop();
            video.Source = null;

            NoVideoText.Visibility =
                Visibility.Visible;

            // Deleting wallpaper.txt keeps MainWindow from relaunching the engine at the next
            // start.
            if (File.Exists(saveFile))
            {
                File.Delete(saveFile);
            }

            currentVideoPath = null;

            Microsoft.Win32.RegistryKey key =
                Microsoft.Win32.Registry.CurrentUser.OpenSubKey(
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run",
                    true
                );

            // Passing false makes a missing value no error.
            key?.DeleteValue(
                "SelvetoEngine",
                false
            );

            // Re-applies the stored static wallpaper path so the desktop redraws without the
            // video.
            RefreshDesktop();

            UpdateButtonState();
        }
        // 🔥 CHECK STATUS
        private bool IsWallpaperRunning()
        {
            // Matches any process with that name, including one started at logon or from outside
            // this page.
            return Process.GetProcessesByName(
                "SelvetoEngine"
            ).Any();
        }

        // 🔥 KILL ALL
        private void KillAllWallpapers()
        {
            foreach (
                Process p in
                Process.GetProcessesByName(
                    "SelvetoEngine"
                )
            )
            {
                try
                {
                    p.Kill();
                }
                catch { }
            }
        }

        private void UpdateButtonState()
        {
            if (IsWallpaperRunning())
            {
                // Red while an engine runs, green otherwise, alongside the matching Remove or
                // Apply label.
                ApplyButton.Content =
                    "🗑️ Remove Live Wallpaper";

                ApplyButton.Background =
                    new SolidColorBrush(
                        System.Windows.Media.Color.FromRgb(
                            220,
                            38,
                            38
                        )
                    );
            }
            else
            {
                ApplyButton.Content =
                    "🖥️ Apply Live Wallpaper";

                ApplyButton.Background =
                    new SolidColorBrush(
                        System.Windows.Media.Color.FromRgb(
                            34,
                            197,
                            94
                        )
                    );
            }
        }

        private void SaveWallpaper(string path)
        {
            File.WriteAllText(
                saveFile,
                path
            );
        }

        private void LoadSavedWallpaper()
        {
            if (!File.Exists(saveFile))
                return;

            string savedPath =
                File.ReadAllText(saveFile);

            // A saved copy that was deleted leaves the page empty, though wallpaper.txt is kept.
            if (!File.Exists(savedPath))
                return;

            currentVideoPath = savedPath;

            video.Source =
                new Uri(savedPath);

            video.Volume = 0;

            video.Play();

            NoVideoText.Visibility =
                Visibility.Hidden;
        }
        private void RefreshDesktop()
        {
            // Uses action 20, the same SPI_SETDESKWALLPAPER value AddWallpaperPage names, with the
            // update-and-broadcast flags.
            SystemParametersInfo(
                20,
                0,
                (string)Microsoft.Win32.Registry.GetValue(
                    @"HKEY_CURRENT_USER\Control Panel\Desktop",
                    "Wallpaper",
                    string.Empty
                ),
                0x01 | 0x02
            );
        }
    }
}
