// A stand-in for Revit as the host of the add-in's commands, which can't be had here:
//   RevitHost catalog|mixer [project path] [wall length ft] [wall height ft]
// makes a document with that path (unsaved when none is given), the template materials and, when a size
// is given, one wall of that size, selected; creates the command class as Revit does when its button is
// clicked; calls Execute; then prints the result, the message and each material with its parameters.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitHost
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length == 0 || (args[0] != "catalog" && args[0] != "mixer"))
            {
                Console.WriteLine("usage: RevitHost catalog|mixer [project path] [wall length ft] [wall height ft]");
                return 2;
            }
            UIDocument ui_doc = Open(args.Length > 1 ? Path.GetFullPath(args[1]) : null, args.Skip(2).Select(Double.Parse).ToArray());
            string message = String.Empty;
            Result result = Execute(args[0], ui_doc, ref message);

            Console.WriteLine("Result: {0}", result);
            Console.WriteLine("Message: {0}", message);
            foreach (Material material in new FilteredElementCollector(ui_doc.Document).OfClass(typeof(Material)))
            {
                Console.WriteLine("Material: {0}", material.Name);
                foreach (Parameter parameter in material.Parameters)
                {
                    Console.WriteLine("    {0}: {1}", parameter.Definition.Name, parameter.AsValueString());
                }
            }
            return result == Result.Succeeded ? 0 : 1;
        }

        public static UIDocument Open(string path_name, params double[] wall_size)
        {
            Document doc = new Document(path_name);
            Material.Create(doc, "Brick, Common");
            Material.Create(doc, "Concrete Masonry Units");
            UIDocument ui_doc = new UIDocument(doc);
            if (wall_size.Length == 2)
            {
                ui_doc.Selection.SetElementIds(new List<ElementId> { new Wall(doc, wall_size[0], wall_size[1]).Id });
            }
            return ui_doc;
        }

        // as a button click: the class by its full name from the add-in assembly
        public static Result Execute(string command, UIDocument ui_doc, ref string message)
        {
            Assembly add_in = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DRATAVIO.Catalog.dll"));
            IExternalCommand instance = (IExternalCommand)add_in.CreateInstance(command == "catalog" ? "DRATAVIO.Catalog.CommandCatalog" : "DRATAVIO.Catalog.CommandMixer");
            return instance.Execute(new ExternalCommandData(new UIApplication(ui_doc)), ref message, new ElementSet());
        }
    }
}
