/*
 * Revit command that shows the catalog dialog and, through AddMaterialToRevit, turns one product
 * fetched by id from the configured website into a masonry material of the active document.
 * Execute stores the command data in a static field that the static properties and
 * AddMaterialToRevit read, so nothing here works until Execute has run. The product's JSON is
 * written to material parameters inside one transaction, and only after the commit is its tile
 * image downloaded into the saved project's folder.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using ZeroDep;
using System.IO;
using System.Net;

namespace DRATAVIO.Catalog
{
    /// <summary>
    /// Manual mode means Revit opens no transaction for the command, so each change below starts
    /// and commits its own.
    /// </summary>
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class CommandCatalog : IExternalCommand
    {
        /// <summary>
        /// Static and shared by all instances of this class; the properties below throw
        /// NullReferenceException until Execute assigns it.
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
            // Resolved on every read, so it gives whichever document is active at that moment.
            get { return CachedUiApp.ActiveUIDocument.Document; } 
        }

        public Autodesk.Revit.UI.Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elemSet)
        {
            // Stored before the dialog opens, because AddMaterialToRevit and the static properties
            // read it.
            _cachedCmdData = cmdData;

            try
            {
                using (CatalogForm catalogForm = new CatalogForm(this))
                {
                    // Modal, and its result is ignored: Execute returns Succeeded once the dialog
                    // closes unless something throws.
                    catalogForm.ShowDialog();
                }

                return Autodesk.Revit.UI.Result.Succeeded;
            }
            catch (Exception e)
            {
                msg = e.ToString();
                return Autodesk.Revit.UI.Result.Failed;
            }
        }

        /// <summary>
        /// Returns false when the product cannot be fetched or is marked invalid, or when the
        /// transaction does not start; a failed tile download still returns true with no tile path
        /// in the message.
        /// </summary>
        public bool AddMaterialToRevit(string product_id, out string message)
        {
            bool tile_saved = false;
            string tile_pathname = String.Empty;
            CatalogProduct product = new CatalogProduct();
            message = String.Empty;

            try
            {
                // WebsiteURL is concatenated as is, so it needs a trailing slash for the handler
                // name to join onto it.
                string url = Settings.GetSettings().WebsiteURL + "GetProductHandler.ashx?id=" + product_id;

                using (var client = new WebClient())
                {
                    string sproduct = client.DownloadString(new Uri(url));
                    // Network, URI and JSON errors all end in the catch below, which returns false
                    // with the exception message.
                    product = Json.Deserialize<CatalogProduct>(sproduct);
                }
            }
            catch (Exception e)
            {
                message = e.Message;
                return false;
            }

            if (!product.valid)
            {
                message = string.Format("Server returned invalid product data for product \"{0}\".", product_id);
                return false;
            }

            Document doc = _cachedCmdData.Application.ActiveUIDocument.Document;
            // disposing rolls the transaction back when an exception skips the commit
            using (Transaction transaction = new Transaction(doc))
            if (transaction.Start("Add material") == TransactionStatus.Started)
            {
                //create new material
                string design_name = "Masonry - " + product.company + " " + product.name;
                // An existing material of that name is reused, so adding the same product again
                // overwrites its parameters rather than duplicating it.
                Material material = doc.GetOrCreateMaterial(design_name);
                material.LookupParameter("Description").Set(product.name);
                material.LookupParameter("Comments").Set(product.size);
                material.LookupParameter("Manufacturer").Set(product.company);
                material.LookupParameter("Model").Set(product.plant);
                material.LookupParameter("URL").Set(product.pdf_url);

                //saving parameter data
                foreach (var par in product.parameters)
                {
                    // Entries with an empty name are skipped; an empty value still creates the
                    // shared parameter but leaves it unset.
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
                // Committed before the download, so the material stays even when the tile fails;
                // an unsaved project has no folder, so the tile step is skipped.
                transaction.Commit();

                //try and download the tile image and save it to the Revit project folder 
                if (String.IsNullOrEmpty(doc.PathName) == false)
                {
                    string file_url = Settings.GetSettings().WebsiteURL + "data\\tiles\\" + product.filename;
                    string project_dir = Path.GetDirectoryName(doc.PathName);
                    tile_pathname = Path.Combine(project_dir, product.filename);

                    using (var client = new WebClient())
                    {
                        try
                        {
                            // A file name that resolves outside project_dir, for example through
                            // ..\ segments, is not downloaded, and tile_saved stays false.
                            if (IsInsideFolder(project_dir, tile_pathname))
                            {
                                client.DownloadFile(new Uri(file_url), tile_pathname);
                                tile_saved = true;
                            }
                        }
                        catch (Exception)
                        {
                            // Download errors are swallowed; they only remove the tile path from
                            // the success message.
                            tile_saved = false;
                        }
                    }
                }
            }
            else
            {
                message = String.Format("Product \"{0}\" could not be added: the project cannot be changed now.", product_id);
                return false;
            }
            
            // For a product Red Brick with id 42 this gives "Red Brick (42). Tile image saved to
            // C:\Proj\red.png", or text ending after "(42). " when no tile was saved.
            message = String.Format("{0} ({1}). {2}", product.name, product.id, tile_saved ? "Tile image saved to " + tile_pathname : String.Empty);
            return true;
        }

        /// <summary>
        /// Both paths are made absolute and the folder gets exactly one trailing separator, so
        /// C:\Proj does not count as containing C:\Proj2\a.png; case is ignored, as in Windows
        /// paths.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            string base_dir = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full_path = Path.GetFullPath(path);
            return full_path.StartsWith(base_dir, StringComparison.OrdinalIgnoreCase);
        }
    }
}
