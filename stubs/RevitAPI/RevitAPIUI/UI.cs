// Stand-in for Revit's RevitAPIUI.dll, namespace Autodesk.Revit.UI. It is not Revit: it holds only
// the types and members that the Dranenix add-in calls, with a plain in-memory behaviour, so that
// the add-in compiles and its tests run on a machine without Revit. The add-in does not ship it.
// Under Mono a class with a field of a WPF type cannot load, so no field here has one.
using System;
using System.Collections.Generic;
using System.Windows.Media;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    public enum Result
    {
        Failed = -1,
        Succeeded = 0
    }

    public class ExternalCommandData
    {
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);

        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);

        string GetName();
    }

    /// <summary>
    /// Revit runs a raised event's handler later, when it is idle, in a valid API context. This
    /// stand-in has no idle loop: Raise records the request, and the host calls the handler.
    /// </summary>
    public class ExternalEvent
    {
        private ExternalEvent(IExternalEventHandler handler)
        {
            Handler = handler;
        }

        internal IExternalEventHandler Handler { get; }

        internal bool IsPending { get; private set; }

        public static ExternalEvent Create(IExternalEventHandler handler)
        {
            return new ExternalEvent(handler);
        }

        public void Raise()
        {
            IsPending = true;
        }
    }

    public class UIApplication
    {
        public UIApplication(UIDocument activeUIDocument)
        {
            ActiveUIDocument = activeUIDocument;
        }

        public UIDocument ActiveUIDocument { get; }

        public Application Application
        {
            get { return ActiveUIDocument.Document.Application; }
        }
    }

    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document;
        }

        public Document Document { get; }

        public Selection.Selection Selection { get; } = new Selection.Selection();

        /// <summary>Places one instance of the type in the active view.</summary>
        public void PromptForFamilyInstancePlacement(FamilySymbol familySymbol)
        {
            FamilyInstance instance = new FamilyInstance(familySymbol) { ViewId = Document.ActiveView.Id };
            Document.Add(instance);
        }
    }

    /// <summary>
    /// What Revit hands the add-in at start-up: its dockable panes, its ribbon and the view
    /// activation event, which RaiseViewActivated raises as Revit does when a view is activated.
    /// </summary>
    public class UIControlledApplication
    {
        private readonly UIApplication m_UIApplication;
        private readonly Dictionary<DockablePaneId, DockablePane> m_Panes = new Dictionary<DockablePaneId, DockablePane>();
        private readonly Dictionary<string, List<RibbonPanel>> m_Tabs = new Dictionary<string, List<RibbonPanel>>();

        public UIControlledApplication(UIApplication uiApplication)
        {
            m_UIApplication = uiApplication;
        }

        public ControlledApplication ControlledApplication { get; } = new ControlledApplication();

        public event EventHandler<ViewActivatedEventArgs> ViewActivated;

        public void RaiseViewActivated()
        {
            ViewActivated?.Invoke(m_UIApplication, new ViewActivatedEventArgs(m_UIApplication.ActiveUIDocument.Document));
        }

        public void RegisterDockablePane(DockablePaneId id, string title, IDockablePaneProvider provider)
        {
            if (m_Panes.ContainsKey(id))
                throw new ArgumentException("A dockable pane is already registered with the id " + id.Guid);
            m_Panes.Add(id, new DockablePane(id, title));
        }

        public DockablePane GetDockablePane(DockablePaneId id)
        {
            DockablePane pane;
            return m_Panes.TryGetValue(id, out pane) ? pane : null;
        }

        public void CreateRibbonTab(string tabName)
        {
            if (m_Tabs.ContainsKey(tabName))
                throw new ArgumentException("The ribbon tab " + tabName + " already exists.");
            m_Tabs.Add(tabName, new List<RibbonPanel>());
        }

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            RibbonPanel panel = new RibbonPanel(panelName);
            m_Tabs[tabName].Add(panel);
            return panel;
        }
    }

    public class DockablePaneId
    {
        public DockablePaneId(Guid guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; }

        public override bool Equals(object obj)
        {
            return obj is DockablePaneId other && other.Guid == Guid;
        }

        public override int GetHashCode()
        {
            return Guid.GetHashCode();
        }
    }

    public class DockablePane
    {
        internal DockablePane(DockablePaneId id, string title)
        {
            Id = id;
            Title = title;
        }

        internal DockablePaneId Id { get; }

        internal string Title { get; }

        internal bool IsShown { get; private set; } = true;

        public void Show()
        {
            IsShown = true;
        }

        public void Hide()
        {
            IsShown = false;
        }
    }

    public static class DockablePanes
    {
        public static class BuiltInDockablePanes
        {
            public static DockablePaneId PropertiesPalette { get; } = new DockablePaneId(new Guid("00000000-0000-0000-0000-000000000001"));
        }
    }

    public enum DockPosition
    {
        Right = 59421,
        Tabbed = 59424
    }

    public class DockablePaneState
    {
        public DockPosition DockPosition { get; set; }

        public DockablePaneId TabBehind { get; set; }
    }

    public class DockablePaneProviderData
    {
        private object m_FrameworkElement;

        public System.Windows.FrameworkElement FrameworkElement
        {
            get { return (System.Windows.FrameworkElement)m_FrameworkElement; }
            set { m_FrameworkElement = value; }
        }

        public DockablePaneState InitialState { get; set; }
    }

    public interface IDockablePaneProvider
    {
        void SetupDockablePane(DockablePaneProviderData data);
    }

    public class RibbonPanel
    {
        internal readonly List<RibbonItem> m_Items = new List<RibbonItem>();

        internal RibbonPanel(string name)
        {
            Name = name;
        }

        internal string Name { get; }

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            RibbonItem item = new PushButton((PushButtonData)itemData);
            m_Items.Add(item);
            return item;
        }
    }

    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name)
        {
            Name = name;
        }

        internal string Name { get; }
    }

    public class PushButtonData : RibbonItemData
    {
        public PushButtonData(string name, string text, string assemblyName, string className)
            : base(name)
        {
            Text = text;
            AssemblyName = assemblyName;
            ClassName = className;
        }

        internal string Text { get; }

        internal string AssemblyName { get; }

        internal string ClassName { get; }
    }

    public abstract class RibbonItem
    {
        public string ToolTip { get; set; }
    }

    public class PushButton : RibbonItem
    {
        private object m_LargeImage;

        internal PushButton(PushButtonData data)
        {
            Data = data;
        }

        /// <summary>The name, text and command class that the button was made from.</summary>
        internal PushButtonData Data { get; }

        public ImageSource LargeImage
        {
            get { return (ImageSource)m_LargeImage; }
            set { m_LargeImage = value; }
        }

        internal ContextualHelp ContextualHelp { get; private set; }

        public void SetContextualHelp(ContextualHelp contextualHelp)
        {
            ContextualHelp = contextualHelp;
        }
    }

    public enum ContextualHelpType
    {
        Url
    }

    public class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType helpType, string helpPath)
        {
            HelpType = helpType;
            HelpPath = helpPath;
        }

        internal ContextualHelpType HelpType { get; }

        internal string HelpPath { get; }
    }

    /// <summary>Writes its text to the console instead of showing a dialog.</summary>
    public static class TaskDialog
    {
        public static void Show(string title, string mainInstruction)
        {
            Console.WriteLine(title + ": " + mainInstruction);
        }
    }
}

namespace Autodesk.Revit.UI.Events
{
    public class ViewActivatedEventArgs : EventArgs
    {
        public ViewActivatedEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    /// <summary>The elements the user has selected: none, as nobody selects here.</summary>
    public class Selection
    {
        private readonly List<ElementId> m_Ids = new List<ElementId>();

        public ICollection<ElementId> GetElementIds()
        {
            return new List<ElementId>(m_Ids);
        }
    }
}

namespace Autodesk.Revit.UI.Groups
{
    /// <summary>The add-in names this namespace only in a using directive.</summary>
    public class GroupsPlaceholder
    {
    }
}
