using Autodesk.Windows;

namespace fenteLor
{
    class INorratroRibbonInterface
    {
        /// <summary>
        /// Returns the first tab of the ribbon control whose Title is strTabName, or null.
        /// </summary>
        public static RibbonTab GetRibbonTabByName(string strTabName)
        {
            foreach (RibbonTab tab in UIFramework.RevitRibbonControl.RibbonControl.Tabs)
            {
                if (tab.Title == strTabName)
                    return tab;
            }
            return null;
        }
    }
}
