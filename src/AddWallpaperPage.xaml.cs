/*
 * Keeps a gallery of still images the user picks and shows them as clickable tiles. Clicking a
 * tile sets it as the desktop wallpaper through the Win32 SystemParametersInfo call. The path list
 * lives in the wallpapers field and is mirrored to wallpapers.json in the user's roaming ValmeVo
 * folder. The constructor reads that file back and builds a tile for each listed file still on
 * disk; adding files appends to the list and saves it, and each tile's delete button removes its
 * path and saves again. Every tile holds closures over its own path, so neither click needs a
 * lookup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Win32;

namespace ValmeVo
{
    public partial class AddWallpaperPage : Page
    {
        /// <summary>
        /// Full path of wallpapers.json. It is set in the constructor before LoadSavedWallpapers
        /// runs, since both loading and saving read it.
        /// </summary>
        private string saveFile;

        [DllImport("user32.dll", SetLastError = true)]
        static extern bool SystemParametersInfo(
            int uAction,
            int uParam,
            string lpvParam,
            int fuWinIni
        );

        const int SPI_SETDESKWALLPAPER = 20;
        /// <summary>
        /// The two SPIF flags write the change to the user profile and broadcast it, so the new
        /// wallpaper persists and other windows are notified.
        /// </summary>
        const int UPDATE = 0x01 | 0x02;

        public AddWallpaperPage()
        {
            InitializeComponent();

            string appFolder = Path.Combine(
                Environment.GetFolderPath(
                    Environment.SpecialFolder.ApplicationData
                ),
                "ValmeVo"
            );

            // CreateDirectory does nothing when the folder already exists, so later WriteAllText
            // calls always have a folder to write into.
            Directory.CreateDirectory(appFolder);

            saveFile = Path.Combine(
                appFolder,
                "wallpapers.json"
            );

            Loaded += Page_Loaded;
            // Runs after InitializeComponent so ImageContainer exists when tiles are added.
            LoadSavedWallpapers();
        }

        // 🔥 LISTE des wallpapers
        List<string> wallpapers = new List<string>();

        // ➕ Ajouter wallpapers
        private void AddWallpaper_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new();

            ofd.Multiselect = true;
            ofd.Filter = "Images (*.jpg;*.png)|*.jpg;*.png";

            if (ofd.ShowDialog() == true)
            {
                foreach (string file in ofd.FileNames)
                {
                    // Contains compares exact strings, so a path picked again, even in a later
                    // dialog, gets no second tile. A path differing only in letter case counts as
                    // new.
                    if (!wallpapers.Contains(file))
                    {
                        wallpapers.Add(file);
                        AddImageToUI(file);
                    }
                }

                // Saves once per dialog, after the loop, even when every pick was a duplicate.
                SaveWallpapers();
            }
        }

        private void AddImageToUI(string file)
        {
            // BitmapImage needs an absolute URI; the dialog returns full paths, so new Uri(file)
            // yields a file URI.
            Image img = new()
            {
                Source = new BitmapImage(new Uri(file)),
                Stretch = System.Windows.Media.Stretch.UniformToFill
            };
            Button deleteBtn = new()
            {
                Content = "🗑",
                Width = 28,
                Height = 28,

                Background = new SolidColorBrush(
                    System.Windows.Media.Color.FromArgb(
                        180,
                        0,
                        0,
                        0)),
                Foreground = System.Windows.Media.Brushes.White,

                BorderThickness = new Thickness(0),

                Cursor = System.Windows.Input.Cursors.Hand
            };

            Grid imageGrid = new();

            // The image is added before the button so the Grid draws the button on top, where the
            // alignment below pins it to the top-right corner.
            imageGrid.Children.Add(img);
            imageGrid.Children.Add(deleteBtn);

            deleteBtn.HorizontalAlignment =
                System.Windows.HorizontalAlignment.Right;

            deleteBtn.VerticalAlignment =
                System.Windows.VerticalAlignment.Top;

            deleteBtn.Margin = new Thickness(5);


            Border container = new()
            {
                Width = 180,
                Height = 100,
                CornerRadius = new CornerRadius(12),
                Margin = new Thickness(8),
                Child = imageGrid,

                ClipToBounds = true,
                Cursor = System.Windows.Input.Cursors.Hand
            };

            // Each handler captures this call's file and container, so a tile always acts on its
            // own path and its own border.
            container.MouseLeftButtonUp += (s, e) =>
            {
                SetWallpaper(file);
            };
            deleteBtn.Click += (s, e) =>
            {
                // The path is removed and saved before the tile is detached, so wallpapers.json no
                // longer lists it when the page is rebuilt.
                wallpapers.Remove(file);

                SaveWallpapers();

                ImageContainer.Children.Remove(
                    container);
            };

            ImageContainer.Children.Add(container);
        }

        private void SaveWallpapers()
        {
            // Writes the whole list as a JSON array of strings, replacing the file's previous
            // content.
            string json =
                JsonSerializer.Serialize(wallpapers);

            File.WriteAllText(saveFile, json);
        }

        private void LoadSavedWallpapers()
        {
            if (!File.Exists(saveFile))
                return;

            string json =
                File.ReadAllText(saveFile);

            // A file holding the JSON literal null yields a fresh empty list instead of null.
            wallpapers =
                JsonSerializer.Deserialize<
                    List<string>
                >(json) ?? new List<string>();

            // Paths whose files are gone get no tile but stay in the list, so they are written
            // back on the next save.
            foreach (string file in wallpapers)
            {
                if (File.Exists(file))
                {
                    AddImageToUI(file);
                }
            }
        }

        // 🖥️ Appliquer wallpaper
        private void SetWallpaper(string path)
        {
            try
            {
                // The bool result is discarded. Only exceptions thrown by the call itself reach
                // the message box.
                SystemParametersInfo(
                    SPI_SETDESKWALLPAPER,
                    0,
                    path,
                    UPDATE
                );
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Starts invisible so the fade from 0 to 1 over 350 ms and the 15-pixel upward slide
            // over 400 ms play together. Loaded fires each time the page enters the visual tree,
            // so the effect replays.
            Opacity = 0;

            var transform = new TranslateTransform(0, 15);
            RenderTransform = transform;

            var slideAnim = new DoubleAnimation
            {
                From = 15,
                To = 0,
                Duration = TimeSpan.FromMilliseconds(400),
                EasingFunction = new CubicEase
                { EasingMode = EasingMode.EaseOut }
            };

            var fadeAnim = new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = TimeSpan.FromMilliseconds(350),
            };

            transform.BeginAnimation(TranslateTransform.YProperty, slideAnim);
            BeginAnimation(OpacityProperty, fadeAnim);
        }
    }
}
