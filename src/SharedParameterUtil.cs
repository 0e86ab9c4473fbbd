using System;
using System.IO;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.ApplicationServices;

namespace DRATAVIO.Catalog.RevitParameterUtil
{
    public static class SharedParameterUtil
    {
        /// <summary>
        /// Returns the element's parameter of this name, first binding a shared parameter of that
        /// name to the element's category when the element has none.
        /// </summary>
        public static Parameter GetOrCreateElemSharedParam(Element elem, string param_name, string group_name, ForgeTypeId param_type, bool visible, bool instance_binding)
        {
            Parameter param = elem.LookupParameter(param_name);
            if (param != null)
            {
                return param;
            }

            //open the shared parameter file, making one beside the add-in when none is set
            Application app = elem.Document.Application;
            if (String.IsNullOrEmpty(app.SharedParametersFilename))
            {
                app.SharedParametersFilename = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "SharedParameters.txt");
            }
            if (File.Exists(app.SharedParametersFilename) == false)
            {
                File.WriteAllText(app.SharedParametersFilename, String.Empty);
            }
            DefinitionFile def_file = app.OpenSharedParameterFile();
            if (def_file == null)
            {
                return null;
            }

            //find or make the group and the definition
            DefinitionGroup group = def_file.Groups.get_Item(group_name) ?? def_file.Groups.Create(group_name);
            Definition definition = group.Definitions.get_Item(param_name);
            if (definition == null)
            {
                definition = group.Definitions.Create(new ExternalDefinitionCreationOptions(param_name, param_type) { Visible = visible });
            }

            //bind it to the element's category
            CategorySet categories = app.Create.NewCategorySet();
            categories.Insert(elem.Category);
            Binding binding = instance_binding ? (Binding)app.Create.NewInstanceBinding(categories) : app.Create.NewTypeBinding(categories);
            elem.Document.ParameterBindings.Insert(definition, binding);

            return elem.LookupParameter(param_name);
        }
    }
}
