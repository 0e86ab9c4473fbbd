/*
 * Checks that GetOrCreateMaterial finds an existing material by name, and otherwise creates one
 * only when a template material is present.
 */
using System.Linq;
using Autodesk.Revit.DB;
using DRATAVIO.Catalog;
using Xunit;

public class RevitDocExtensionsTests
{
    [Fact]
    public void ExistingMaterialIsReused()
    {
        Document doc = new Document(null);
        Material.Create(doc, "Brick, Common");
        ElementId existing = Material.Create(doc, "Masonry - Red");

        Assert.Equal(existing.IntegerValue, doc.GetOrCreateMaterial("Masonry - Red").Id.IntegerValue);
        // Two materials were made above, so a count of two shows that no new one was added.
        Assert.Equal(2, new FilteredElementCollector(doc).OfClass(typeof(Material)).Count());
    }

    // the settings ship MaterialType "brick"
    [Theory]
    [InlineData("Brick, Common", true)]
    [InlineData("Masonry - Brick", true)]
    [InlineData("Concrete Masonry Units", false)]
    public void NewMaterialNeedsTheTemplateMaterial(string template, bool made)
    {
        Document doc = new Document(null);
        Material.Create(doc, template);

        Material material = doc.GetOrCreateMaterial("Masonry - Red");

        // With only "Concrete Masonry Units" present, no material is created and null comes back.
        Assert.Equal(made, material != null);
        if (made)
        {
            Assert.Equal("Masonry - Red", material.Name);
            Assert.Equal("Masonry", material.MaterialClass);
        }
    }
}
