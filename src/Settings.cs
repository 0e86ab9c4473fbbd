/*
 * Holds the add-in's configuration, read from Settings.json in the add-in assembly's folder on the
 * first GetSettings call. ZeroDep fills the properties by name, and the result is kept for the
 * rest of the process.
 */
using System.IO;
using System.Reflection;
using ZeroDep;

namespace DRATAVIO.Catalog
{
    public class Settings
    {
        /// <summary>
        /// Assigned only by GetSettings while it is null, so changes to the file are not seen until
        /// a new process reads it.
        /// </summary>
        static Settings _settings = null;

        public string WebsiteURL { get; set; }
        public string MixerInstallURL { get; set; }
        public string MixerInstallDir { get; set; }
        public string Company { get; set; }
        public string MaterialType { get; set; }
        public double UnitWidth { get; set; }
        public double UnitHeight { get; set; }
        public int Scale { get; set; }
        public int UnitsPerTile { get; set; }
        public int UnitsPerTileHeight { get; set; }
        public int KeyboardDelay { get; set; }
        public int DecalWindowDelay { get; set; }
        public uint WaitForWindowDelay { get; set; }

        /// <summary>
        /// Read once from Settings.json beside the add-in assembly.
        /// </summary>
        public static Settings GetSettings()
        {
            if (_settings == null)
            {
                string settings_file = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Settings.json");
                // A missing file makes ReadAllText throw before the assignment, so _settings stays
                // null and the next call tries the file again.
                _settings = Json.Deserialize<Settings>(File.ReadAllText(settings_file));
            }
            return _settings;
        }
    }
}
