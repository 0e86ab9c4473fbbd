using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace DRATAVIO.Catalog
{
    /// <summary>
    /// Drives Revit's decal dialogs by keystrokes, pausing so that Revit keeps up.
    /// </summary>
    public class RevitMenuDriver
    {
        public int KeyboardPauseMs { get; set; }
        public int DecalWindowPauseMs { get; set; }
        public uint WaitForWindowMs { get; set; }
        public string WallWidthString { get; set; }
        public string WallHeightString { get; set; }

        public void CreateDecal(string material_name, string image_file)
        {
            //insert tab, decal types: a new decal named after the material, with the image as its source
            this.Type("{ESC}{ESC}", "%I", "DT");
            Thread.Sleep((int)this.WaitForWindowMs);
            this.Type("%N", Literal(material_name), "{ENTER}");
            Thread.Sleep(this.DecalWindowPauseMs);
            this.Type("%S", Literal(image_file), "{ENTER}", "{ENTER}");

            //place the decal at the wall's size
            this.Type("%I", "DP");
            Thread.Sleep(this.DecalWindowPauseMs);
            this.Type(Literal(this.WallWidthString), "{TAB}", Literal(this.WallHeightString), "{ENTER}");
        }

        private void Type(params string[] keys)
        {
            foreach (string key in keys)
            {
                SendKeys.SendWait(key);
                Thread.Sleep(this.KeyboardPauseMs);
            }
        }

        //text typed as it is, not read as key codes
        private static string Literal(string text)
        {
            return Regex.Replace(text, @"[+^%~(){}\[\]]", "{$0}");
        }
    }
}
