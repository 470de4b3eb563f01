// Stand-in for the CAD host's API (Autodesk.Revit.UI, Autodesk.Revit.DB, Autodesk.Windows,
// UIFramework) and for the WPF image types the add-in names, which do not run under Mono.
// It is not the host: it holds only the members the add-in calls, over a plain ribbon tree
// (tabs in order, their panels, the items of each panel, children of stacks and pull-downs)
// that the example host in stubs/Revit prints and presses.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using System.Windows.Media;

namespace Autodesk.Revit.DB
{
    public class Document
    {
        public Document(string strPathName) { PathName = strPathName; }
        public string PathName { get; private set; }
    }

    public class ElementSet { }
}

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public class UIDocument
    {
        public Document Document { get; set; }
    }

    public class UIApplication
    {
        public UIDocument ActiveUIDocument { get; set; }
    }

    public class ExternalCommandData
    {
        public UIApplication Application { get; set; }
    }

    public static class TaskDialog
    {
        /// <summary>
        /// Only writes the title and instruction to the console and returns nothing, unlike Revit,
        /// which shows a dialog and returns a TaskDialogResult.
        /// </summary>
        public static void Show(string title, string mainInstruction)
        {
            Console.WriteLine("TaskDialog {0}: {1}", title, mainInstruction);
        }
    }

    public class UIControlledApplication
    {
        /// <summary>
        /// The example host never sets this, so the add-in gets IntPtr.Zero, unlike Revit, which
        /// gives its main window's handle.
        /// </summary>
        public IntPtr MainWindowHandle { get; set; }

        /// <summary>Appends a tab whose Id and Title are the name.</summary>
        public void CreateRibbonTab(string tabName)
        {
            // A name already in use adds a second tab here, unlike Revit, which throws an
            // ArgumentException when a tab of that name exists.
            UIFramework.RevitRibbonControl.RibbonControl.Tabs.Add(new Autodesk.Windows.RibbonTab { Id = tabName, Title = tabName });
        }

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            Autodesk.Windows.RibbonTab tab = UIFramework.RevitRibbonControl.RibbonControl.FindTab(tabName);
            if (tab == null)
                throw new ArgumentException("no tab " + tabName);
            var panel = new Autodesk.Windows.RibbonPanel { Source = new Autodesk.Windows.RibbonPanelSource { Name = panelName, Title = panelName, Id = "CustomCtrl_%" + tab.Id + "%" + panelName } };
            tab.Panels.Add(panel);
            return new RibbonPanel(panel, tab.Id);
        }
    }

    public class RibbonItemData
    {
        public string Name { get; protected set; }
        public string Text { get; protected set; }
        public string ToolTip { get; set; }
        public ImageSource Image { get; set; }
    }

    public class ButtonData : RibbonItemData
    {
        public ImageSource LargeImage { get; set; }
    }

    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className)
        {
            Name = name;
            Text = text;
            AssemblyName = assemblyName;
            ClassName = className;
        }
        public string AssemblyName { get; private set; }
        public string ClassName { get; private set; }
    }

    public class PulldownButtonData : ButtonData
    {
        public PulldownButtonData(string name, string text) { Name = name; Text = text; }
    }

    public class ComboBoxData : RibbonItemData
    {
        public ComboBoxData(string name) { Name = name; }
    }

    /// <summary>An item on a panel; stacks and pull-downs hold their children in Items.</summary>
    public class RibbonItem
    {
        public string Name { get; internal set; }
        public string ItemText { get; internal set; }
        public List<RibbonItem> Items { get; } = new List<RibbonItem>();

        internal static RibbonItem Create(RibbonItemData data)
        {
            // Any data that is neither push-button nor pull-down data becomes a ComboBox here,
            // unlike Revit, where TextBoxData, for example, gives a TextBox.
            RibbonItem item;
            var push = data as PushButtonData;
            if (push != null)
                item = new PushButton { AssemblyName = push.AssemblyName, ClassName = push.ClassName };
            else if (data is PulldownButtonData)
                item = new PulldownButton();
            else
                item = new ComboBox();
            item.Name = data.Name;
            item.ItemText = data.Text;
            return item;
        }
    }

    public class PushButton : RibbonItem
    {
        public string AssemblyName { get; internal set; }
        public string ClassName { get; internal set; }
    }

    public class PulldownButton : RibbonItem
    {
        public PushButton AddPushButton(PushButtonData buttonData)
        {
            var button = (PushButton)Create(buttonData);
            Items.Add(button);
            return button;
        }
    }

    public class ComboBox : RibbonItem { }

    public class Separator : RibbonItem { }

    public class Stack : RibbonItem { }

    public class RibbonPanel
    {
        private Autodesk.Windows.RibbonPanel m_panel;

        // Not public: the host makes panels; add-ins reach this constructor by reflection.
        internal RibbonPanel(Autodesk.Windows.RibbonPanel panel, string tabId)
        {
            m_panel = panel;
        }

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            RibbonItem item = RibbonItem.Create(itemData);
            m_panel.Source.Items.Add(item);
            return item;
        }

        public IList<RibbonItem> AddStackedItems(RibbonItemData itemData1, RibbonItemData itemData2)
        {
            return AddStack(itemData1, itemData2);
        }

        public IList<RibbonItem> AddStackedItems(RibbonItemData itemData1, RibbonItemData itemData2, RibbonItemData itemData3)
        {
            return AddStack(itemData1, itemData2, itemData3);
        }

        private IList<RibbonItem> AddStack(params RibbonItemData[] itemData)
        {
            var stack = new Stack();
            stack.Items.AddRange(itemData.Select(RibbonItem.Create));
            m_panel.Source.Items.Add(stack);
            return stack.Items;
        }

        public void AddSeparator()
        {
            m_panel.Source.Items.Add(new Separator());
        }
    }
}

namespace Autodesk.Windows
{
    public class RibbonTab
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public Collection<RibbonPanel> Panels { get; } = new Collection<RibbonPanel>();

        /// <summary>One tab is active at a time: activating this one deactivates the others.</summary>
        public bool IsActive
        {
            get { return UIFramework.RevitRibbonControl.RibbonControl.ActiveTab == this; }
            set
            {
                if (value)
                    UIFramework.RevitRibbonControl.RibbonControl.ActiveTab = this;
            }
        }
    }

    public class RibbonTabCollection : Collection<RibbonTab> { }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; }
    }

    public class RibbonPanelSource
    {
        public string Name { get; set; }
        public string Title { get; set; }
        public string Id { get; set; }
        public List<Autodesk.Revit.UI.RibbonItem> Items { get; } = new List<Autodesk.Revit.UI.RibbonItem>();
    }

    public class RibbonItem
    {
        public string Id { get; set; }
    }

    public class UIElementActivatedEventArgs : EventArgs
    {
        public RibbonItem Item { get; set; }
    }

    public static class ComponentManager
    {
        public static event EventHandler<UIElementActivatedEventArgs> UIElementActivated;

        /// <summary>Called by the host when the user activates a ribbon item.</summary>
        public static void RaiseUIElementActivated(RibbonItem item)
        {
            UIElementActivated?.Invoke(null, new UIElementActivatedEventArgs { Item = item });
        }
    }
}

namespace UIFramework
{
    public class RevitRibbonControl
    {
        public static RevitRibbonControl RibbonControl { get; } = new RevitRibbonControl();

        public Autodesk.Windows.RibbonTabCollection Tabs { get; } = new Autodesk.Windows.RibbonTabCollection();

        internal Autodesk.Windows.RibbonTab ActiveTab { get; set; }

        public Autodesk.Windows.RibbonTab FindTab(string id)
        {
            return Tabs.FirstOrDefault(tab => tab.Id == id);
        }
    }
}

namespace System.Windows
{
    public struct Int32Rect
    {
        public static Int32Rect Empty { get { return new Int32Rect(); } }
    }
}

namespace System.Windows.Media
{
    public abstract class ImageSource { }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapSource : ImageSource { }

    public class BitmapImage : BitmapSource
    {
        /// <summary>
        /// Ignores its Uri and loads nothing, unlike WPF, which reads the image from it.
        /// </summary>
        public BitmapImage(Uri uriSource) { }
    }

    public class BitmapSizeOptions
    {
        public static BitmapSizeOptions FromEmptyOptions() { return new BitmapSizeOptions(); }
    }
}

namespace System.Windows.Interop
{
    public static class Imaging
    {
        public static System.Windows.Media.Imaging.BitmapSource CreateBitmapSourceFromHBitmap(IntPtr bitmap, IntPtr palette, Int32Rect sourceRect, System.Windows.Media.Imaging.BitmapSizeOptions sizeOptions)
        {
            // Ignores all its arguments and returns an empty bitmap, unlike WPF, which copies the
            // pixels behind the GDI bitmap handle.
            return new System.Windows.Media.Imaging.BitmapSource();
        }
    }
}
