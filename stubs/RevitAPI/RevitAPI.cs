// A stand-in for Revit's API (RevitAPI.dll and RevitAPIUI.dll): Revit can't be had here. It holds only
// the types and members that the add-in calls, keeps the document in memory, and adds the few
// constructors that a host needs to make a document, its materials and a selected wall.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual, ReadOnly }

    public enum RegenerationOption { Manual }

    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { }
    }

    public class RegenerationAttribute : Attribute
    {
        public RegenerationAttribute(RegenerationOption option) { }
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        // a shared parameter file stands for the same groups in every document, as on disk
        private static Dictionary<string, DefinitionFile> files = new Dictionary<string, DefinitionFile>();

        public Creation.Application Create { get; } = new Creation.Application();

        public string SharedParametersFilename { get; set; }

        public DefinitionFile OpenSharedParameterFile()
        {
            if (File.Exists(this.SharedParametersFilename) == false)
            {
                return null;
            }
            // Nothing is read from or written to the file: groups and definitions live in memory,
            // one set for each full path. Revit, by contrast, parses the file and writes new
            // groups and definitions into it.
            string key = Path.GetFullPath(this.SharedParametersFilename);
            if (files.ContainsKey(key) == false)
            {
                files[key] = new DefinitionFile();
            }
            return files[key];
        }
    }
}

namespace Autodesk.Revit.Creation
{
    public class Application
    {
        public CategorySet NewCategorySet() { return new CategorySet(); }

        public InstanceBinding NewInstanceBinding(CategorySet categories) { return new InstanceBinding { Categories = categories }; }

        public TypeBinding NewTypeBinding(CategorySet categories) { return new TypeBinding { Categories = categories }; }
    }
}

namespace Autodesk.Revit.DB
{
    public class Document
    {
        internal List<Element> elements = new List<Element>();

        // a host's constructor: an empty path is a project that was never saved
        public Document(string path_name)
        {
            this.PathName = path_name ?? String.Empty;
        }

        public string PathName { get; private set; }

        public ApplicationServices.Application Application { get; } = new ApplicationServices.Application();

        public BindingMap ParameterBindings { get; } = new BindingMap();

        public Element GetElement(ElementId id)
        {
            return this.elements.FirstOrDefault(e => e.Id.IntegerValue == id.IntegerValue);
        }
    }

    public class ElementId
    {
        public ElementId(int id) { this.IntegerValue = id; }

        public int IntegerValue { get; private set; }
    }

    public class ElementSet { }

    public class Category
    {
        internal Category(string name) { this.Name = name; }

        public string Name { get; private set; }
    }

    public class Element
    {
        private Dictionary<string, Parameter> parameters = new Dictionary<string, Parameter>();

        internal Element(Document doc, string name, string category)
        {
            this.Document = doc;
            this.Name = name;
            this.Category = new Category(category);
            this.Id = new ElementId(doc.elements.Count + 1);
            doc.elements.Add(this);
        }

        public Document Document { get; private set; }

        public ElementId Id { get; private set; }

        public string Name { get; set; }

        public Category Category { get; private set; }

        // the element's own parameters and those bound to its category
        public IList<Parameter> Parameters
        {
            get
            {
                foreach (string name in this.Document.ParameterBindings.NamesFor(this.Category))
                {
                    this.LookupParameter(name);
                }
                return this.parameters.Values.ToList();
            }
        }

        public Parameter LookupParameter(string name)
        {
            if (this.parameters.ContainsKey(name) == false && this.Document.ParameterBindings.NamesFor(this.Category).Contains(name))
            {
                this.parameters[name] = new Parameter(name, String.Empty);
            }
            return this.parameters.ContainsKey(name) ? this.parameters[name] : null;
        }

        internal void AddParameter(string name, object value)
        {
            this.parameters[name] = new Parameter(name, value);
        }
    }

    public class Material : Element
    {
        private Material(Document doc, string name) : base(doc, name, "Materials")
        {
            foreach (string identity in new[] { "Description", "Comments", "Manufacturer", "Model", "URL" })
            {
                this.AddParameter(identity, String.Empty);
            }
        }

        public string MaterialClass { get; set; }

        /// <summary>
        /// Duplicate names are accepted and no transaction is needed here, unlike Revit, which
        /// throws for a name that is already taken or for a change made outside a transaction.
        /// </summary>
        public static ElementId Create(Document doc, string name)
        {
            return new Material(doc, name).Id;
        }
    }

    public class Wall : Element
    {
        // a host's constructor: a straight wall of this length and unconnected height, in feet
        public Wall(Document doc, double length, double height) : base(doc, "Wall", "Walls")
        {
            this.AddParameter("Length", length);
            this.AddParameter("Unconnected Height", height);
        }
    }

    public class Parameter
    {
        private object value;

        internal Parameter(string name, object value)
        {
            this.Definition = new InternalDefinition { Name = name };
            this.value = value;
        }

        public Definition Definition { get; private set; }

        /// <summary>
        /// Any string is stored and true is returned, with no transaction needed, unlike Revit,
        /// which throws when a parameter is changed outside a transaction.
        /// </summary>
        public bool Set(string value)
        {
            this.value = value;
            return true;
        }

        public double AsDouble() { return this.value is double ? (double)this.value : 0; }

        // lengths show in feet, as a project in imperial units does
        public string AsValueString() { return this.value is double ? String.Format("{0:0.##}'", this.value) : (string)this.value; }
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        private Document document;
        private Type type = typeof(Element);

        public FilteredElementCollector(Document document) { this.document = document; }

        public FilteredElementCollector OfClass(Type type)
        {
            this.type = type;
            return this;
        }

        public IEnumerator<Element> GetEnumerator()
        {
            return this.document.elements.Where(e => this.type.IsInstanceOfType(e)).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() { return this.GetEnumerator(); }
    }

    public enum TransactionStatus { Uninitialized, Started, Committed }

    public class Transaction : IDisposable
    {
        public Transaction(Document document) { }

        /// <summary>
        /// No state is kept: Start always returns Started and Commit always returns Committed.
        /// Revit throws for a second Start or for a Commit that has no Start.
        /// </summary>
        public TransactionStatus Start(string name) { return TransactionStatus.Started; }

        public TransactionStatus Commit() { return TransactionStatus.Committed; }

        // keeps no undo, so there is nothing to roll back
        public void Dispose() { }
    }

    public class ForgeTypeId
    {
        public ForgeTypeId(string type_id) { this.TypeId = type_id; }

        public string TypeId { get; private set; }
    }

    public static class ParameterTypeId
    {
        public static ForgeTypeId TextText { get; } = new ForgeTypeId("spec.text");
    }

    public abstract class Definition
    {
        public string Name { get; internal set; }
    }

    public class InternalDefinition : Definition { }

    public class ExternalDefinition : Definition
    {
        public bool Visible { get; internal set; }
    }

    public class ExternalDefinitionCreationOptions
    {
        /// <summary>
        /// The type argument is dropped, so the definitions made here carry no data type, unlike
        /// Revit's, which keep it.
        /// </summary>
        public ExternalDefinitionCreationOptions(string name, ForgeTypeId type)
        {
            this.Name = name;
            this.Visible = true;
        }

        public string Name { get; private set; }

        public bool Visible { get; set; }
    }

    public class DefinitionFile
    {
        public DefinitionGroups Groups { get; } = new DefinitionGroups();
    }

    public class DefinitionGroups
    {
        private List<DefinitionGroup> groups = new List<DefinitionGroup>();

        public DefinitionGroup get_Item(string name) { return this.groups.FirstOrDefault(g => g.Name == name); }

        public DefinitionGroup Create(string name)
        {
            this.groups.Add(new DefinitionGroup { Name = name });
            return this.groups.Last();
        }
    }

    public class DefinitionGroup
    {
        public string Name { get; internal set; }

        public Definitions Definitions { get; } = new Definitions();
    }

    public class Definitions
    {
        private List<Definition> definitions = new List<Definition>();

        public Definition get_Item(string name) { return this.definitions.FirstOrDefault(d => d.Name == name); }

        public Definition Create(ExternalDefinitionCreationOptions options)
        {
            this.definitions.Add(new ExternalDefinition { Name = options.Name, Visible = options.Visible });
            return this.definitions.Last();
        }
    }

    public class CategorySet
    {
        internal List<string> names = new List<string>();

        public bool Insert(Category category)
        {
            this.names.Add(category.Name);
            return true;
        }
    }

    public abstract class Binding { }

    public abstract class ElementBinding : Binding
    {
        public CategorySet Categories { get; internal set; }
    }

    public class InstanceBinding : ElementBinding { }

    public class TypeBinding : ElementBinding { }

    public class BindingMap
    {
        private Dictionary<Definition, ElementBinding> bindings = new Dictionary<Definition, ElementBinding>();

        public bool Insert(Definition key, Binding item)
        {
            if (this.bindings.ContainsKey(key))
            {
                return false;
            }
            this.bindings[key] = (ElementBinding)item;
            return true;
        }

        internal IEnumerable<string> NamesFor(Category category)
        {
            // Instance and type bindings are treated alike, so a type-bound parameter shows on the
            // elements themselves. Revit puts it on the element types instead.
            return this.bindings.Where(b => b.Value.Categories.names.Contains(category.Name)).Select(b => b.Key.Name);
        }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public class Selection
    {
        private ICollection<ElementId> ids = new List<ElementId>();

        public ICollection<ElementId> GetElementIds() { return this.ids.ToList(); }

        public void SetElementIds(ICollection<ElementId> ids) { this.ids = ids; }
    }
}

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);

        Result OnShutdown(UIControlledApplication application);
    }

    public class ExternalCommandData
    {
        // a host's constructor
        public ExternalCommandData(UIApplication application) { this.Application = application; }

        public UIApplication Application { get; private set; }
    }

    public class UIApplication
    {
        // a host's constructor: the application with this document active
        public UIApplication(UIDocument active_document) { this.ActiveUIDocument = active_document; }

        public UIDocument ActiveUIDocument { get; private set; }

        public ApplicationServices.Application Application { get { return this.ActiveUIDocument.Document.Application; } }
    }

    public class UIDocument
    {
        // a host's constructor
        public UIDocument(Document document) { this.Document = document; }

        public Document Document { get; private set; }

        public Selection.Selection Selection { get; } = new Selection.Selection();
    }

    public enum TaskDialogResult { Close, CommandLink1, CommandLink2, CommandLink3, CommandLink4 }

    public enum TaskDialogCommandLinkId { CommandLink1, CommandLink2, CommandLink3, CommandLink4 }

    public class TaskDialog
    {
        public TaskDialog(string title) { }

        public string MainInstruction { get; set; }

        public bool AllowCancellation { get; set; }

        public void AddCommandLink(TaskDialogCommandLinkId id, string text) { }

        // prints the instruction instead of waiting on a user
        public TaskDialogResult Show()
        {
            Console.WriteLine(this.MainInstruction);
            return TaskDialogResult.Close;
        }
    }

    public class UIControlledApplication
    {
        public RibbonPanel CreateRibbonPanel(string name) { return new RibbonPanel(); }
    }

    public class RibbonPanel
    {
        public RibbonItem AddItem(RibbonItemData item) { return new RibbonItem(); }
    }

    public class RibbonItem { }

    public abstract class RibbonItemData { }

    public abstract class ButtonData : RibbonItemData
    {
        public ImageSource LargeImage { get; set; }
    }

    public class PushButtonData : ButtonData
    {
        /// <summary>
        /// All four arguments are dropped, so a wrong class name or assembly path goes unnoticed
        /// here, whereas Revit loads that class when the button is clicked.
        /// </summary>
        public PushButtonData(string name, string text, string assembly_name, string class_name) { }
    }
}
