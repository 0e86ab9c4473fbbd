using System.IO;
using System.Linq;
using System.Threading;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

public class CommandMixerTests
{
    static string Run(UIDocument ui_doc, Result expected)
    {
        string message = null;
        Assert.Equal(expected, RevitHost.Program.Execute("mixer", ui_doc, ref message));
        return message;
    }

    // the designer stand-in's picks.txt holds catalogue product 102 and a colour with no product
    [Fact]
    public void MakesTheTileAndItsMaterials()
    {
        string project = StandIns.NewProject();
        UIDocument ui_doc = RevitHost.Program.Open(project, 20, 10);

        Run(ui_doc, Result.Succeeded);

        string folder = Path.GetDirectoryName(project);
        // Single holds because NewProject gives every run its own empty folder, so only this run's
        // output can match.
        Assert.Single(Directory.GetFiles(folder, "DRATAVIO-TILE*.jpg"));
        Assert.Single(Directory.GetFiles(folder, "DRATAVIO-TILE*.txt"));
        Material[] materials = new FilteredElementCollector(ui_doc.Document).OfClass(typeof(Material)).Cast<Material>().ToArray();
        Assert.Equal("South Plant", materials.Single(m => m.Name == "Masonry - DRATAVIO Buff Smooth").LookupParameter("Model").AsValueString());
        Assert.Equal("DRATAVIO", materials.Single(m => m.Name == "Masonry - DRATAVIO Grey Mortar").LookupParameter("Manufacturer").AsValueString());
    }

    [Fact]
    public void RefusesWhatItCannotTile()
    {
        // while the designer is open; the next run, once it is closed, goes on to the next check
        using (new Mutex(false, "MixerNoSecondInstance"))
        {
            // The mutex stays held only for this call; once it is disposed, the next call can get
            // past this check.
            Assert.Equal("Masonry Designer program is currently running. Please close all Masonry Designer applications and try again.", Run(RevitHost.Program.Open(null, 20, 10), Result.Failed));
        }
        Assert.Equal("Please save your project before using this plugin.", Run(RevitHost.Program.Open(null, 20, 10), Result.Failed));
        Assert.Equal("Please select a wall to apply the decal to.", Run(RevitHost.Program.Open(StandIns.NewProject()), Result.Failed));
        Assert.Equal("The selected wall is not suitable for a decal.", Run(RevitHost.Program.Open(StandIns.NewProject(), 0.1, 10), Result.Failed));
    }
}
