/*
 * Reads the current user's wallpaper path through the Win32 SystemParametersInfo call, then reads
 * two registry values under Control Panel\Desktop to decide how it is laid out.
 * GetCurrentDesktopWallpaper gives null unless the call succeeds with a non-empty path to a file
 * that exists. Otherwise it returns a new object holding that path and the style mapped from the
 * registry strings.
 */
using Microsoft.Win32;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Zaltefen.Reflector
{
    /// <summary>
    /// The current user's desktop wallpaper: its image file and how Windows lays it out.
    /// </summary>
    public class DesktopWallpaper
    {
        public enum WallpaperStyle
        {
            Centered,
            Tiled,
            Stretched,
            Fit,
            Fill,
            Span
        }

        /// <summary>
        /// This is the SystemParametersInfo action that copies the wallpaper path into the
        /// StringBuilder; MAX_PATH (260) sizes that buffer.
        /// </summary>
        private const uint SPI_GETDESKWALLPAPER = 0x0073;
        private const int MAX_PATH = 260;

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool SystemParametersInfo(uint uiAction, uint uiParam, StringBuilder pvParam, uint fWinIni);

        public string ImageFileLocation { get; set; }

        public WallpaperStyle Style { get; set; }

        /// <summary>
        /// Null when no wallpaper is set (a solid colour) or its file no longer exists.
        /// </summary>
        public static DesktopWallpaper GetCurrentDesktopWallpaper()
        {
            // The capacity is passed as uiParam, so the call knows how many characters the buffer
            // can take.
            StringBuilder imageFileLocation = new StringBuilder(MAX_PATH);
            if (!SystemParametersInfo(SPI_GETDESKWALLPAPER, (uint)imageFileLocation.Capacity, imageFileLocation, 0) ||
                imageFileLocation.Length == 0 || !File.Exists(imageFileLocation.ToString()))
            {
                return null;
            }

            string style = null;
            string tile = null;
            // If the key is missing, or either value is not a string, style or tile stays null;
            // both then fall to the default case.
            using (RegistryKey desktopKey = Registry.CurrentUser.OpenSubKey(@"Control Panel\Desktop"))
            {
                if (desktopKey != null)
                {
                    style = desktopKey.GetValue("WallpaperStyle") as string;
                    tile = desktopKey.GetValue("TileWallpaper") as string;
                }
            }

            DesktopWallpaper wallpaper = new DesktopWallpaper();
            wallpaper.ImageFileLocation = imageFileLocation.ToString();
            // WallpaperStyle 0 is centred, or tiled when TileWallpaper is 1.
            switch (style)
            {
                case "2":
                    wallpaper.Style = WallpaperStyle.Stretched;
                    break;
                case "6":
                    wallpaper.Style = WallpaperStyle.Fit;
                    break;
                case "10":
                    wallpaper.Style = WallpaperStyle.Fill;
                    break;
                case "22":
                    wallpaper.Style = WallpaperStyle.Span;
                    break;
                // Any value not listed lands here, null included. For example, a null style with
                // tile "1" gives Tiled, and a null style with a null tile gives Centered.
                default:
                    wallpaper.Style = tile == "1" ? WallpaperStyle.Tiled : WallpaperStyle.Centered;
                    break;
            }

            return wallpaper;
        }
    }
}
