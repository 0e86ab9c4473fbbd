/*
 * Document extension that finds a material by exact name or, failing that, creates one in the
 * Masonry class. Creation happens only when a reference material is present in the document,
 * chosen by MaterialType: "brick" selects a brick name, and any other value selects concrete
 * block. The first pair of reference names is tried, then the second, and null is returned when
 * neither reference exists.
 */
using System.Linq;
using Autodesk.Revit.DB;

namespace DRATAVIO.Catalog
{
    public static class RevitDocExtensions
    {
        private const string BrickName = "Brick, Common";
        private const string BlockName = "Concrete Masonry Units";

        private const string BrickName2012 = "Masonry - Brick";
        private const string BlockName2012 = "Masonry - Concrete Masonry Units";

        public static Material GetOrCreateMaterial(this Document doc, string materialName)
        {
            var materials = new FilteredElementCollector(doc);
            materials.OfClass(typeof(Material));

            // Exact, case-sensitive name match; a found material is returned unchanged.
            Material mat = (Material)materials.FirstOrDefault(m => m.Name == materialName);

            if (mat == null)
            {              
                        Material sourceMaterial = (Material)materials.FirstOrDefault(
                            m => m.Name == (Settings.GetSettings().MaterialType == "brick" ? RevitDocExtensions.BrickName : RevitDocExtensions.BlockName));

                        if (sourceMaterial != null)
                        {
                            // Material.Create changes the document, so callers must hold an open
                            // transaction, as every caller in these files does.
                            ElementId newMatId = Material.Create(doc, materialName);
                            if (newMatId != null)
                            {
                                mat = doc.GetElement(newMatId) as Material;
                                mat.MaterialClass = "Masonry";
                            }
                        }
            }

            if (mat == null)
            {

                
                        // Reached only when the first attempt found no reference material or could
                        // not create one.
                        Material sourceMaterial = (Material)materials.FirstOrDefault(
                            m => m.Name == (Settings.GetSettings().MaterialType == "brick" ? RevitDocExtensions.BrickName2012: RevitDocExtensions.BlockName2012));

                        if (sourceMaterial != null)
                        {
                            ElementId newMatId = Material.Create(doc, materialName);
                            if (newMatId != null)
                            {
                                mat = doc.GetElement(newMatId) as Material;
                                mat.MaterialClass = "Masonry";
                            }
                        }
            }
            return mat;
        }
    }
}
