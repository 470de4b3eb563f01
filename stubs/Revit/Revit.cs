// Stand-in for the CAD host program, which is not rebuilt: it loads the add-in named by the
// manifest fenteLor.addin beside it, prints the ribbon the add-in built, then reads typed lines:
// `press NAME` presses that push button as the host would, `quit` shuts the add-in down.
// Its command line gives the active document's path; a model never saved has none.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using UIFramework;
using RibbonItem = Autodesk.Revit.UI.RibbonItem;

namespace Revit
{
    public static class Host
    {
        public static int Main(string[] args)
        {
            Console.OutputEncoding = new UTF8Encoding(false);
            return Run(args);
        }

        /// <summary>The host's session, on the console's current reader and writer.</summary>
        public static int Run(string[] args)
        {
            string strFolder = Path.GetDirectoryName(typeof(Host).Assembly.Location);
            var manifest = new XmlDocument();
            manifest.Load(Path.Combine(strFolder, "fenteLor.addin"));
            string strAssembly = Path.Combine(strFolder, manifest.SelectSingleNode("//AddIn/Assembly").InnerText);
            string strClass = manifest.SelectSingleNode("//AddIn/FullClassName").InnerText;
            // Only Assembly and FullClassName are read from the manifest, unlike Revit, which also
            // reads its other entries such as AddInId.
            var addIn = (IExternalApplication)Assembly.LoadFrom(strAssembly).CreateInstance(strClass);

            var application = new UIControlledApplication();
            var document = new Document(args.Length > 0 ? args[0] : "");
            var commandData = new ExternalCommandData { Application = new UIApplication { ActiveUIDocument = new UIDocument { Document = document } } };
            Console.WriteLine("OnStartup: {0}", addIn.OnStartup(application));
            PrintRibbon();
            string strLine;
            while ((strLine = Console.ReadLine()) != null && strLine.Trim() != "quit")
            {
                if (strLine.StartsWith("press "))
                {
                    Press(strLine.Substring(6).Trim(), commandData);
                    PrintRibbon();
                }
                else if (strLine.Trim().Length > 0)
                    Console.WriteLine("unknown: {0} (press NAME, quit)", strLine);
            }
            Console.WriteLine("OnShutdown: {0}", addIn.OnShutdown(application));
            return 0;
        }

        static void PrintRibbon()
        {
            foreach (RibbonTab tab in RevitRibbonControl.RibbonControl.Tabs)
            {
                Console.WriteLine("tab {0} ({1}){2}", tab.Title, tab.Id, tab.IsActive ? " active" : "");
                foreach (var panel in tab.Panels)
                {
                    Console.WriteLine("  panel {0} ({1})", panel.Source.Title, panel.Source.Id);
                    PrintItems(panel.Source.Items, "    ");
                }
            }
        }

        static void PrintItems(IEnumerable<RibbonItem> items, string strIndent)
        {
            foreach (RibbonItem item in items)
            {
                var button = item as PushButton;
                Console.WriteLine("{0}{1} {2} \"{3}\"{4}", strIndent, item.GetType().Name, item.Name,
                    (item.ItemText ?? "").Replace("\n", "\\n"), button != null ? " " + button.ClassName : "");
                PrintItems(item.Items, strIndent + "  ");
            }
        }

        static PushButton FindButton(IEnumerable<RibbonItem> items, string strName)
        {
            foreach (RibbonItem item in items)
            {
                PushButton button = item.Name == strName ? item as PushButton : FindButton(item.Items, strName);
                if (button != null)
                    return button;
            }
            return null;
        }

        /// <summary>
        /// Tells the ribbon's listeners which item was activated, with an Id of the host's form
        /// CustomCtrl_%CustomCtrl_%tab%panel%name, then runs the button's command class.
        /// </summary>
        static void Press(string strName, ExternalCommandData commandData)
        {
            foreach (RibbonTab tab in RevitRibbonControl.RibbonControl.Tabs)
            {
                foreach (var panel in tab.Panels)
                {
                    PushButton button = FindButton(panel.Source.Items, strName);
                    if (button == null)
                        continue;
                    string strId = string.Format("CustomCtrl_%CustomCtrl_%{0}%{1}%{2}", tab.Id, panel.Source.Name, button.Name);
                    ComponentManager.RaiseUIElementActivated(new Autodesk.Windows.RibbonItem { Id = strId });
                    var command = Assembly.LoadFrom(button.AssemblyName).CreateInstance(button.ClassName) as IExternalCommand;
                    if (command == null)
                    {
                        Console.WriteLine("{0}: no command class {1}", strName, button.ClassName);
                        return;
                    }
                    string message = "";
                    Result result = command.Execute(commandData, ref message, new ElementSet());
                    // The message is printed for every result, unlike Revit, which shows it to the
                    // user when the command fails.
                    Console.WriteLine("{0}: {1} {2}", strName, result, message);
                    return;
                }
            }
            Console.WriteLine("{0}: no such button on the ribbon", strName);
        }
    }
}
