/*
 * Revit command that sends the selected wall to the standalone Masonry Designer program and then
 * imports the materials it lists. Execute checks in turn that the program is installed and not
 * running, that the project is saved and that a wall is selected, then derives image size
 * arguments, runs the program and waits for it to exit. Afterwards it reads a tab-separated list
 * sitting beside the generated image and creates each entry as a material, either from a catalog
 * product id or from a bare name. It ends by handing the image to the menu driver as a decal or by
 * reporting the tile file. The command data is cached in a static field that Execute must assign
 * before the document helpers read it.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.IO;
using System.Collections.Generic;
using System.Net;
using System.Runtime.InteropServices;
using ZeroDep;
using System.Windows.Forms;
using System.Threading;

namespace DRATAVIO.Catalog
{
    /// <summary>
    /// Manual transactions: each material helper below opens and commits its own.
    /// </summary>
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class CommandMixer : IExternalCommand
    {
        /// <summary>
        /// Separate from the catalog command's cache; the properties below and the material helpers
        /// throw NullReferenceException until Execute assigns it.
        /// </summary>
        static ExternalCommandData _cachedCmdData = null;

        public static UIApplication CachedUiApp
        {
            get { return _cachedCmdData.Application; }
        }

        public static Autodesk.Revit.ApplicationServices.Application CachedApp
        {
            get { return CachedUiApp.Application; }
        }

        public static Document CachedDoc
        {
            get { return CachedUiApp.ActiveUIDocument.Document; }
        }

        /// <summary>
        /// Full path to mixer.exe, filled in by FindMixer during Execute.
        /// </summary>
        private string md_program;
        /// <summary>
        /// Divisors for the wall length and unconnected height when unit counts are derived; copied
        /// from settings once, when the instance is built.
        /// </summary>
        private double unit_length;
        private double unit_height;
        private string company_name;

        /// <summary>
        /// Carries the pause and window-wait times from settings; it is used only when a decal, not
        /// a tile, is produced.
        /// </summary>
        private RevitMenuDriver driver;

        public CommandMixer()
        {
            this.unit_length = Settings.GetSettings().UnitWidth;
            this.unit_height = Settings.GetSettings().UnitHeight;
            this.company_name = Settings.GetSettings().Company;

            this.driver = new RevitMenuDriver();
            this.driver.KeyboardPauseMs = Settings.GetSettings().KeyboardDelay;
            this.driver.DecalWindowPauseMs = Settings.GetSettings().DecalWindowDelay;
            this.driver.WaitForWindowMs = Settings.GetSettings().WaitForWindowDelay;
        }

        
        public Autodesk.Revit.UI.Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elemSet)
        {
            // Stored first, because CachedDoc and the helpers below read it.
            _cachedCmdData = cmdData;

            try
            {
                //find Masonry Designer program in target location
                if (this.FindMixer(out this.md_program) == false)
                {
                    // Yes opens MixerInstallURL through the shell and ends as Succeeded without
                    // running anything; No ends as Failed.
                    DialogResult result = MessageBox.Show("Masonry Designer was not found on your system. would you like to download it now?",
                        "Masonry Designer not found", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                    if (result == DialogResult.Yes)
                    {
                        System.Diagnostics.Process.Start(Settings.GetSettings().MixerInstallURL);
                        return Result.Succeeded;
                    }
                    else
                    {
                        msg = "Masonry Designer is required for this command. It was not found on this system.";
                        return Result.Failed;
                    }
                }

                //stop if the standalone Masonry Designer is currently open
                if (this.IsMixerRunning())
                {
                    msg = "Masonry Designer program is currently running. Please close all Masonry Designer applications and try again.";
                    return Result.Failed;
                }

                //Revit file must be saved before program runs
                if (String.IsNullOrEmpty(CommandMixer.CachedDoc.PathName))
                {
                    // Output files are written beside the project file, which an unsaved document
                    // does not have.
                    msg = "Please save your project before using this plugin.";
                    return Result.Failed;
                }

                //find a wall
                Wall selected_wall = null;
                // Only the first wall found in the selection is used.
                if (this.GetSelectedWall(out selected_wall) == false)
                {
                    msg = "Please select a wall to apply the decal to.";
                    return Result.Failed;
                }

                //get wall dims
                double wall_width_feet = 0;
                string wall_width_str = String.Empty;
                double wall_height_feet = 0;
                string wall_height_str = String.Empty;
                double decal_width = 0;
                double decal_height = 0;
                // Fails for walls of 0.1 ft or less in length or unconnected height.
                if (this.GetWallDimensions(selected_wall, out wall_width_feet, out wall_height_feet) == false)
                {
                    msg = "The selected wall is not suitable for a decal.";
                    return Result.Failed;
                }

                //get wall dims (strings) for auto input into window
                this.GetWallDimensionsStrings(selected_wall, out wall_width_str, out wall_height_str);

                //construct program arguments
                int resolution = Settings.GetSettings().Scale;
                // Counts the whole units needed to cover the wall, minus one: a 10.2 ft wall with
                // unit_length 0.5 gives Ceiling(20.4) - 1 = 20, and an exact 10 ft wall gives 20 -
                // 1 = 19.
                decal_width = Math.Ceiling(wall_width_feet / this.unit_length) - 1;
                decal_height = Math.Ceiling(wall_height_feet / this.unit_height) - 1;
              
                // With tile_only set, the wall-derived counts above are replaced by the per-tile
                // counts from settings, -T is passed, and the run ends with a message instead of
                // the decal step.
                bool tile_only = true; 
                int tile_width = Settings.GetSettings().UnitsPerTile;

                //should this be a tiled decal
                if (tile_only)
                {
                    decal_width = tile_width;
                    decal_height = Settings.GetSettings().UnitsPerTileHeight;
                }

                //create random filenames
                // the temp file only lends its name, so it is deleted at once
                string temp_file = Path.GetTempFileName();
                File.Delete(temp_file);
                // GetTempFileName yields names such as tmp1A2B.tmp, so the id becomes TILE1A2B (or
                // DECAL1A2B), and the image, the list file and the material are all named
                // company_name-TILE1A2B.
                string file_id = Path.GetFileNameWithoutExtension(temp_file).ToUpper().Replace("TMP", tile_only ? "TILE" : "DECAL");
                string file_name = Path.Combine(Path.GetDirectoryName(CommandMixer.CachedDoc.PathName), String.Format("{1}-{0}.jpg", file_id, this.company_name));
                string material_info = Path.Combine(Path.GetDirectoryName(CommandMixer.CachedDoc.PathName), String.Format("{1}-{0}.txt", file_id, this.company_name));
                string material_name = String.Format("{1}-{0}", file_id, this.company_name);
                // For a tile at resolution 100 with 4 by 6 units and image C:\Proj\X.jpg this
                // gives  -T -IOUTPUT:100:4:6 1 1 1 1 0 "C:\Proj\X.jpg"; the quotes keep a path
                // with spaces as one argument.
                string arguments = String.Format("{4} -IOUTPUT:{0}:{1}:{2} 1 1 1 1 0 \"{3}\"", resolution, decal_width, decal_height, file_name, tile_only ? " -T" : "");

                //then run program with new arguments
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                process.EnableRaisingEvents = false;
                process.StartInfo.FileName = this.md_program;
                // Runs the program from its own folder.
                process.StartInfo.WorkingDirectory = Path.GetDirectoryName(this.md_program);
                process.StartInfo.Arguments = arguments;
                process.Start();
                // Blocks Revit until the designer exits, so the material list below is read only
                // after the program has finished.
                process.WaitForExit();

                //read material into dictionary
                Dictionary<string, string> materials = this.ReadMDMaterialFile(material_info);

                //create any materials that dont already exist
                foreach(var m in materials)
                {
                    // An empty value means the key is a plain material name; otherwise the value
                    // is a catalog product id. Each material is committed in its own transaction,
                    // so an exception here ends the command as Failed with the earlier materials
                    // kept.
                    if (String.IsNullOrEmpty(m.Value))
                    {
                        this.CreateMaterialFromName(m.Key);
                    }
                    else
                    {
                        this.CreateMaterialFromCatalog(m.Value);
                    }                    
                }

                if (tile_only == false)
                {
                    //copy in wall dims and start the decal process
                    this.driver.WallWidthString = wall_width_str;
                    this.driver.WallHeightString = wall_height_str;
                    this.driver.CreateDecal(material_name, file_name);
                }
                else
                {
                    // In tile mode the image is only reported; it is not attached to any material
                    // here.
                    new TaskDialog("finished")
                        {
                            MainInstruction = String.Format("Tile image has been created in the project folder. It was saved as \"{0}\".", file_name)
                        }.Show();
                }
                
                return Autodesk.Revit.UI.Result.Succeeded;

            } catch (Exception e)
            {
                // The full exception text, stack included, is returned to Revit.
                msg = e.ToString();
                return Autodesk.Revit.UI.Result.Failed;
            }
        }

        //get ths user to select the Mixer image scale
        private bool GetMDMode(bool decal_allowed, out bool tile, out int tile_width)
        {
            // These defaults mean a cancelled or unmatched choice reports no tile and width 0
            // along with the false result.
            tile = false;
            tile_width = 0;
            TaskDialog dialog = new TaskDialog("graphics mode");
            
            dialog.MainInstruction = "Masonry Designer can create product images of different sizes. Select image size for this wall.";

            dialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, "Material Tile");

            if (decal_allowed) {
                dialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink4, "Decal Image");
            }
                        
            dialog.AllowCancellation = true;

            TaskDialogResult result = dialog.Show();

            // Material Tile returns CommandLink2 and takes UnitsPerTile from settings; Decal Image
            // returns CommandLink4 with tile false; CommandLink1 and CommandLink3 fix widths of 3
            // and 10 units.
            switch(result)
            {
                case TaskDialogResult.CommandLink1:
                    tile = true;
                    tile_width = 3;
                    break;
                case TaskDialogResult.CommandLink2:
                    tile = true;
                    tile_width = Settings.GetSettings().UnitsPerTile;
                    break;
                case TaskDialogResult.CommandLink3:
                    tile = true;
                    tile_width = 10;
                    break;
                case TaskDialogResult.CommandLink4:
                    tile = false;
                    tile_width = 0;
                    break;
                default:
                    return false;
            }

            return true;
        }

        //Where is the Mixer standalone program installed
        private bool FindMixer(out string program_path)
        {
            //try native arch first on a 64bit environment. this should be the default install
            program_path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), Settings.GetSettings().MixerInstallDir, "mixer.exe");
            if(File.Exists(program_path))
            {
                return true;
            }

            //try alt arch, just in case the above fails
            program_path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), Settings.GetSettings().MixerInstallDir, "mixer.exe");
            if (File.Exists(program_path))
            {
                return true;
            }
            // Both folders are tried with the same install subfolder from settings; when neither
            // holds mixer.exe, the out value is reset to empty.
            program_path = string.Empty;
            return false;
        }

        //is a wall selected in the active Revit document
        private bool GetSelectedWall(out Wall wall)
        {
            wall = null;
            // Walks the selection in order and stops at the first element that is a Wall; other
            // element types are passed over, and an empty selection returns false.
            foreach (ElementId eid in CommandMixer.CachedUiApp.ActiveUIDocument.Selection.GetElementIds())
            {
                wall = CommandMixer.CachedUiApp.ActiveUIDocument.Document.GetElement(eid) as Wall;
                if (wall != null)
                {
                    return true;
                }
            }

            return false;
        }

        //get wall dimensions, in base units (usually Feet)
        private bool GetWallDimensions(Wall wall, out double width, out double height)
        {
            width = 0;
            height = 0;

            if (wall != null)
            {
                // AsDouble gives Revit internal units, which for lengths are feet.
                width = wall.LookupParameter("Length").AsDouble();
                height = wall.LookupParameter("Unconnected Height").AsDouble();

                return width > 0.1 && height > 0.1;
            }
            return false;
        }


        //get wall dimensions, as strings
        private bool GetWallDimensionsStrings(Wall wall, out string width, out string height)
        {
            width = String.Empty;
            height = String.Empty;

            if (wall != null)
            {
                // AsValueString formats with the project's display units, so these strings can
                // differ from the raw feet values above.
                width = wall.LookupParameter("Length").AsValueString();
                height = wall.LookupParameter("Unconnected Height").AsValueString();

                return true;
            }
            return false;
        }


        //read a Mixer file that details what materials should be created
        private Dictionary<string, string> ReadMDMaterialFile(string material_file)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();

            // A missing file gives an empty dictionary, so no materials are created and Execute
            // carries on.
            if (File.Exists(material_file))
            {
                using (FileStream fs = new FileStream(material_file, FileMode.Open))
                {
                    using (StreamReader sr = new StreamReader(fs))
                    {
                        string line = null;
                        while ((line = sr.ReadLine()) != null)
                        {
                            // Splits at the first tab only, so a value may itself contain tabs; a
                            // line with no tab throws IndexOutOfRangeException and a repeated name
                            // throws ArgumentException, both ending Execute as Failed.
                            string[] split = line.Split(new char[] { '\t' }, 2);
                            data.Add(split[0], split[1]);
                        }
                    }
                }
            }
            return data;
        }


        //download product info and create a new Revit material with associated data
        private void CreateMaterialFromCatalog(string product_id)
        {
            Document doc = _cachedCmdData.Application.ActiveUIDocument.Document;

            CatalogProduct product = new CatalogProduct();

            try
            {
                string url = Settings.GetSettings().WebsiteURL + "GetProductHandler.ashx?id=" + product_id;
                
                using (var client = new WebClient())
                {
                    string sproduct = client.DownloadString(new Uri(url));
                    product = Json.Deserialize<CatalogProduct>(sproduct);
                }
            }
            catch(Exception e)
            {
                // Unlike AddMaterialToRevit, a failed fetch is rethrown with the product id and
                // the original as inner exception, so Execute's catch reports the whole chain.
                throw new Exception(String.Format("Product \"{0}\" could not be read from the catalog.", product_id), e);
            }

            if (product.valid == false)
            {
                // A product marked invalid is skipped without any message, as is the whole write
                // when the transaction cannot be started.
                return;
            }

           
            // disposing rolls the transaction back when an exception skips the commit
            using (Transaction transaction = new Transaction(doc))
            if (transaction.Start("Add material") == TransactionStatus.Started)
            {
                //create new material
                string design_name = "Masonry - " + product.company + " " + product.name;
                
                // An existing material of this name is reused and its parameters are overwritten.
                Material material = doc.GetOrCreateMaterial(design_name);
                material.LookupParameter("Description").Set(product.name);
                material.LookupParameter("Comments").Set(product.size);
                material.LookupParameter("Manufacturer").Set(product.company);
                material.LookupParameter("Model").Set(product.plant);
                material.LookupParameter("URL").Set(product.pdf_url);

                //saving parameter data
                foreach(var par in product.parameters)
                {
                    if (String.IsNullOrEmpty(par.Key) == false)
                    {
                        Parameter par4revit = RevitParameterUtil.SharedParameterUtil.GetOrCreateElemSharedParam(material, 
                            par.Key, "Masonry Designer", ParameterTypeId.TextText, true, true);
                        
                        if (par4revit != null && String.IsNullOrEmpty(par.Value) == false)
                        {
                            par4revit.Set(par.Value);
                        }
                    }
                }

                
                transaction.Commit();
            }           
        }


        //create a new Revit material with associated data
        private void CreateMaterialFromName(string material_name)
        {
            Document doc = _cachedCmdData.Application.ActiveUIDocument.Document;

            using (Transaction transaction = new Transaction(doc))
            if (transaction.Start("Add material") == TransactionStatus.Started)
            {
                //create new material
                string design_name = "Masonry - " + Settings.GetSettings().Company + " " + material_name;
                Material material = doc.GetOrCreateMaterial(design_name);
                material.LookupParameter("Description").Set(material_name);
                material.LookupParameter("Manufacturer").Set(Settings.GetSettings().Company);
                transaction.Commit();
            }
        }

        //is an instance of the standalone Masonry Designer currently running?
        private bool IsMixerRunning()
        {
            // The designer holds this named mutex while open; if it can be opened, an instance is
            // running. The handle is closed at once, so that it does not keep the mutex alive.
            bool isRunning = true;
            // Only WaitHandleCannotBeOpenedException means no instance is running; any other
            // error, such as access being denied to an existing mutex, propagates to Execute's
            // catch.
            try
            {
                Mutex.OpenExisting("MixerNoSecondInstance").Dispose();
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                isRunning = false;
            }
            return isRunning;
        }

        /// <summary>
        /// Win32 MulDiv multiplies the first two values into a 64-bit product, divides by the third
        /// and rounds, returning -1 on overflow or a zero divisor.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "MulDiv", SetLastError = true)]
        private static extern int MulDiv(int nNumber, int nNumerator, int nDenominator);

    }
}
