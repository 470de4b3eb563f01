/*
 * On startup the add-in creates one IDllImport over Norratro.dll and calls Connect and then
 * QStartupYjks with the host's window handle. It then hooks the ribbon's activation event and has
 * IRibbonInterface, which holds that same engine, install its tab. On shutdown it uninstalls the
 * tab before calling QCloseupYjks. The recorded item Id is what INorratroCommand reads to find the
 * pressed button.
 */
using Autodesk.Revit.UI;
using Autodesk.Windows;

namespace fenteLor
{
    /// <summary>
    /// 插件入口：连接引擎并加载菜单
    /// </summary>
    public class INorratroApplication : IExternalApplication
    {
        // The one engine and the one menu that the whole add-in uses.
        internal static IDllImport s_norratroInterface;
        internal static IRibbonInterface s_ribbonInterface;
        // Id of the ribbon item last activated, e.g. CustomCtrl_%CustomCtrl_%tab%panel%name.
        internal static string s_strActivatedItemId = "";

        public Result OnStartup(UIControlledApplication application)
        {
            s_norratroInterface = new IDllImport("Norratro.dll");
            s_norratroInterface.Connect();
            s_norratroInterface.QStartupYjks(application.MainWindowHandle);

            ComponentManager.UIElementActivated += OnUIElementActivated;
            s_ribbonInterface = new IRibbonInterface();
            s_ribbonInterface.norratroInterface = s_norratroInterface;
            s_ribbonInterface.InstallNorratroRibbonTab(application);
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            s_ribbonInterface.UninstallNorratroRibbonTab();
            s_norratroInterface.QCloseupYjks();
            return Result.Succeeded;
        }

        private static void OnUIElementActivated(object sender, UIElementActivatedEventArgs e)
        {
            // An event without an item keeps the last recorded Id.
            if (e.Item != null)
                s_strActivatedItemId = e.Item.Id;
        }
    }
}
