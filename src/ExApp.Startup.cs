/*
 * Creates a ribbon panel named Masonry Catalog on startup and puts two large push buttons on it,
 * one for CommandCatalog and one for CommandMixer, both with the same embedded image.
 */
using System.Reflection;
using Autodesk.Revit.UI;

namespace DRATAVIO.Catalog
{
    public partial class ExApp
    {
        /// <summary>
        /// Puts a ribbon panel with one button for each command.
        /// </summary>
        public Result OnStartup(UIControlledApplication application)
        {
            RibbonPanel panel = application.CreateRibbonPanel("Masonry Catalog");
            this.AddButton(panel, typeof(CommandCatalog), "Catalog");
            this.AddButton(panel, typeof(CommandMixer), "Masonry Designer");
            return Result.Succeeded;
        }

        private void AddButton(RibbonPanel panel, System.Type command, string text)
        {
            // Revit finds the command by this assembly's path and the class's full name, so the
            // command class must stay in this assembly under that name.
            PushButtonData button = new PushButtonData(command.Name, text, Assembly.GetExecutingAssembly().Location, command.FullName);
            button.LargeImage = ImageUtils.GetEmbeddedResourceImage("DRATAVIO.Catalog.button.png");
            panel.AddItem(button);
        }
    }
}
