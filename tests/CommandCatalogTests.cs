using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DRATAVIO.Catalog;
using Xunit;

public class CommandCatalogTests
{
    // runs the command as Revit does; a user types each id into the open form and clicks Add, then closes it
    static List<string> AddProducts(UIDocument ui_doc, params string[] ids)
    {
        List<string> messages = new List<string>();
        // This timer ticks on this thread's message loop, so its tick can run only while Execute
        // is pumping messages with the form open.
        Timer user = new Timer { Interval = 100 };
        user.Tick += (sender, e) =>
        {
            // The timer is stopped first so the ids are entered only once; otherwise it would tick
            // again every 100 ms.
            user.Stop();
            Form form = Application.OpenForms.OfType<CatalogForm>().Single();
            foreach (string id in ids)
            {
                form.Controls["ProductIdBox"].Text = id;
                ((Button)form.Controls["AddButton"]).PerformClick();
                // The label is read after each click, so messages[i] is the reply to ids[i].
                messages.Add(form.Controls["MessageLabel"].Text);
            }
            ((Button)form.Controls["CloseButton"]).PerformClick();
        };
        user.Start();
        string message = null;
        // Execute returns only after the Close click. It should report Succeeded even when an id
        // was rejected, as the unknown-id test relies on.
        Assert.Equal(Result.Succeeded, RevitHost.Program.Execute("catalog", ui_doc, ref message));
        return messages;
    }

    [Fact]
    public void AddsTheProductAsAMaterialWithItsTile()
    {
        string project = StandIns.NewProject();
        UIDocument ui_doc = RevitHost.Program.Open(project);

        List<string> messages = AddProducts(ui_doc, "101");

        string tile = Path.Combine(Path.GetDirectoryName(project), "red-velour.png");
        Assert.Equal("Red Velour (101). Tile image saved to " + tile, messages.Single());
        Assert.True(File.Exists(tile));
        Material material = new FilteredElementCollector(ui_doc.Document).OfClass(typeof(Material)).Cast<Material>().Single(m => m.Name == "Masonry - DRATAVIO Red Velour");
        Assert.Equal("Masonry", material.MaterialClass);
        Assert.Equal("Red Velour", material.LookupParameter("Description").AsValueString());
        Assert.Equal("Modular 3-5/8 x 2-1/4 x 7-5/8", material.LookupParameter("Comments").AsValueString());
        Assert.Equal("DRATAVIO", material.LookupParameter("Manufacturer").AsValueString());
        Assert.Equal("North Plant", material.LookupParameter("Model").AsValueString());
        Assert.Equal("http://localhost:8085/data/pdf/101.pdf", material.LookupParameter("URL").AsValueString());
        Assert.Equal("Velour", material.LookupParameter("Texture").AsValueString());
        Assert.Equal("8000 psi", material.LookupParameter("Compressive Strength").AsValueString());
    }

    [Fact]
    public void UnknownIdAddsNoMaterial()
    {
        UIDocument ui_doc = RevitHost.Program.Open(StandIns.NewProject());

        List<string> messages = AddProducts(ui_doc, "999");

        Assert.Equal("Server returned invalid product data for product \"999\".", messages.Single());
        // Open makes two template materials, "Brick, Common" and "Concrete Masonry Units", so a
        // count of 2 means the unknown id added none.
        Assert.Equal(2, new FilteredElementCollector(ui_doc.Document).OfClass(typeof(Material)).Count());
    }
}
