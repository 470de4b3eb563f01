/*
 * Builds this add-in's Revit ribbon from the fenteLor.CUI XML file kept beside the assembly, then
 * adds cross-module jump panels to three tabs. InstallNorratroRibbonTab loads the XML, the flags
 * from ReadParaFile pick which root children are loaded, and each RibbonTab node flows down
 * through sub-panels, rows and UI elements into Revit button data. Buttons without their own
 * ClassName are bound to one shared command class, and their Command strings are stored in
 * m_mapCommand for GetNorratroCommand to read later. Icons come either from numbered resources
 * through norratroInterface, which must be set before installing, or from image files in the
 * add-in folder.
 */
using System.Reflection;
using Autodesk.Revit.UI;
using System;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using UIFramework;
using Autodesk.Windows;
using RibbonPanel = Autodesk.Revit.UI.RibbonPanel;
using RibbonItem = Autodesk.Revit.UI.RibbonItem;
using TaskDialog = Autodesk.Revit.UI.TaskDialog;

namespace fenteLor
{
    class IRibbonInterface
    {
        /// <summary>
        /// Set only after both the CUI load and RibbonTabModify have run, so a second
        /// InstallNorratroRibbonTab call returns 1 without adding duplicate tabs or panels.
        /// </summary>
        private bool m_bNorratroRibbonInstalled;
        // 启动时连接的引擎
        public IDllImport norratroInterface;

        /// <summary>
        /// Full path of this assembly. It is the module for dispatcher-bound buttons, for the jump
        /// buttons, and for ClassName buttons that give no Module.
        /// </summary>
        private static string s_strThisAddIn = typeof(IRibbonInterface).Assembly.Location;
        /// <summary>
        /// Folder of the assembly with a trailing backslash, so Module, image and CUI file names
        /// can be appended directly.
        /// </summary>
        private static string s_strThisPath = Path.GetDirectoryName(s_strThisAddIn) + @"\";
        /// <summary>
        /// Full type name of the command bound to every button that has no ClassName attribute.
        /// </summary>
        private static string s_strFenteLorCommand = @"fenteLor.INorratroCommand.INorratroCommand";
        /// <summary>
        /// Maps a button Id to its Command string; filled while buttons load and read by
        /// GetNorratroCommand. Ids must be unique among dispatcher-bound buttons, because
        /// Dictionary.Add throws on a repeated key.
        /// </summary>
        private Dictionary<string, string> m_mapCommand = new Dictionary<string, string>();

        /// <summary>
        /// Copies the Command registered for a button Id into strCommand and returns true. An empty
        /// or unknown Id returns false and leaves strCommand as it was passed in.
        /// </summary>
        public bool GetNorratroCommand(string strCmdId, ref string strCommand)
        {
            if (strCmdId.Length > 0 && m_mapCommand.ContainsKey(strCmdId))
            {
                strCommand = m_mapCommand[strCmdId];
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the per-machine common application data folder plus a fixed subfolder, ending in
        /// a backslash so ReadParaFile can append the file name.
        /// </summary>
        private string GetParaFilePath()
        {
            string s = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            s += @"\yjkSoft\YJKS1.9\";
            return s;
        }
        /// <summary>
        /// Returns fifteen tab-enable flags, all true by default. Only indices 0 to 4 can change,
        /// through the five recognized keys in RevitStart.ini; a missing file or an unknown key
        /// leaves the defaults.
        /// </summary>
        private bool[] ReadParaFile()
        {
            bool[] checkResult = new bool[15];
            for (int i = 0; i < checkResult.Length; i++)
                checkResult[i] = true;

            string paraPath = GetParaFilePath() + @"RevitStart.ini";
            if (File.Exists(paraPath))
            {
                StreamReader sr = new StreamReader(paraPath);
                string strLine = "";
                while (!sr.EndOfStream)
                {
                    strLine = sr.ReadLine();
                    // Spaces are stripped first, so "key = false" becomes "key=false" and splits
                    // into exactly two parts. A line with no '=' or with more than one is skipped.
                    strLine = strLine.Replace(" ", "");
                    string[] strPara = strLine.Split(new char[] { '=' });
                    if (strPara.Length == 2)
                    {
                        switch (strPara[0])
                        {
                            case "通用工具选择状态":
                                // Convert.ToBoolean accepts True or False in any letter case; any
                                // other value throws.
                                checkResult[0] = Convert.ToBoolean(strPara[1]);
                                break;
                            case "辅助建模选择状态":
                                checkResult[1] = Convert.ToBoolean(strPara[1]);
                                break;
                            case "结构模型选择状态":
                                checkResult[2] = Convert.ToBoolean(strPara[1]);
                                break;
                            case "结构平面选择状态":
                                checkResult[3] = Convert.ToBoolean(strPara[1]);
                                break;
                            case "结构施工图选择状态":
                                checkResult[4] = Convert.ToBoolean(strPara[1]);
                                break;
                            default:
                                break;
                        }
                    }
                }
                sr.Close();
            }
            return checkResult;
        }

        private bool LoadRibbonTabsFromXml(UIControlledApplication application, XmlDocument xml)
        {
            // Flag i applies to the i-th child node of the root, whatever its kind, not to the
            // i-th RibbonTab. For example, a false flag at index 1 skips the second child even
            // when the first child is not a tab.
            bool[] BoolValueRead = ReadParaFile();

            // The root element must be named "fenteLor". Its direct children are the candidate
            // tabs.
            XmlNode nRevitControl = xml.SelectSingleNode(@"fenteLor");
            XmlNodeList nList = nRevitControl.ChildNodes;
            int RibbonCount = nList.Count;
            for (int i = 0; i < RibbonCount; i++)
            {
                // Children at index 15 and above have no flag and are skipped, not loaded by
                // default.
                if (i > (BoolValueRead.Length - 1))
                    continue;
                if (BoolValueRead[i] == false)
                    continue;

                XmlNode node = nList.Item(i);
                if(node.Name.CompareTo(@"RibbonTab") == 0)      //Ribbon Tab Related
                    LoadRibbonTab(application, node);
            }
            return true;
        }

        /// <summary>
        /// Overwrites the Title attribute of each RibbonTab whose Id is a key in mapLabels,
        /// changing only the in-memory XML. It has to run before LoadRibbonTabsFromXml for the new
        /// titles to reach the ribbon. A tab with no Id attribute is left as it is.
        /// </summary>
        bool RenameLabels(XmlDocument xml, ref Dictionary<string, string> mapLabels)
        {
            XmlNode nRevitControl = xml.SelectSingleNode(@"fenteLor");
            XmlNodeList nList = nRevitControl.ChildNodes;
            int RibbonCount = nList.Count;
            for(int i=0; i<RibbonCount; i++)
            {
                XmlNode node = nList.Item(i);
                if (node.Name.CompareTo(@"RibbonTab") == 0)
                {
                   XmlAttributeCollection attribs = node.Attributes;
                   XmlNode attrib = attribs.GetNamedItem("Id");
                   if(attrib != null)
                   {
                       string strId = attrib.InnerText;
                       if (mapLabels.ContainsKey(strId))
                       {
                           attrib = attribs.GetNamedItem("Title");
                           attrib.InnerText = mapLabels[strId];
                       }
                   }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns 1 without touching the ribbon when fenteLor.CUI is absent from the add-in
        /// folder, and otherwise 0 after its tabs are loaded. A malformed file makes
        /// XmlDocument.Load throw.
        /// </summary>
        private int LoadFenteLorCui(UIControlledApplication application)
        {
            //CUI文件必须和插件放置在同一个目录中
            string strCuiFileName = s_strThisPath + "fenteLor.CUI";
            if (!File.Exists(strCuiFileName))
                return 1;

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(strCuiFileName);
            LoadRibbonTabsFromXml(application, xmlDoc);
            return 0;
        }

        /// <summary>
        /// Adds a panel to each of three tabs found by title, holding jump buttons to the other two
        /// modules. The first tab gets the second and third buttons, the second tab gets the first
        /// and third, and the third tab gets the first and second. A tab that is not found is
        /// skipped, and all three buttons use large icon 108.
        /// </summary>
        private bool RibbonTabModify()
        {
            string buttonName = "IDTabJump_BasementDesign";
            string buttonText = "基础\n设计";
            PushButtonData buttonData = new PushButtonData(buttonName, buttonText, s_strThisAddIn, "fenteLor.INorratroCommand.IEnterBasementBuild");
            buttonData.LargeImage = norratroInterface.GetNorratroRcBitmap(108, 1);
            buttonData.ToolTip = "进入基础建模模块";

            string buttonName2 = "IDTabJump_BasementCalcPos";
            string buttonText2 = "基础计算\n及结果输出";
            PushButtonData buttonData2 = new PushButtonData(buttonName2, buttonText2, s_strThisAddIn, "fenteLor.INorratroCommand.IEnterBasementCalcPost");
            buttonData2.LargeImage = norratroInterface.GetNorratroRcBitmap(108, 1);
            buttonData2.ToolTip = "进入基础计算及结果输出模块";

            string buttonName3 = "IDTabJump_BasementConstruction";
            string buttonText3 = "基础施工图";
            PushButtonData buttonData3 = new PushButtonData(buttonName3, buttonText3, s_strThisAddIn, "fenteLor.INorratroCommand.IEnterBasementConstruction");
            buttonData3.LargeImage = norratroInterface.GetNorratroRcBitmap(108, 1);
            buttonData3.ToolTip = "进入基础施工图模块";
            //基础建模页跳转
            RibbonTab ribbonTab = INorratroRibbonInterface.GetRibbonTabByName("基础建模");
            string strPanelName = "模块跳转";
            RibbonPanelSource ribPanelSource = new RibbonPanelSource();
            Autodesk.Windows.RibbonPanel ribPanel = new Autodesk.Windows.RibbonPanel() { Source = ribPanelSource };
            // Builds the Revit API panel type by reflection around a raw Autodesk.Windows panel
            // and a tab Id, reaching non-public constructors too. This lets the API's AddItem fill
            // a panel that is attached directly to an existing tab's Panels.
            Type ribPanelType = typeof(Autodesk.Revit.UI.RibbonPanel);
            ConstructorInfo nc = ribPanelType.GetConstructor(BindingFlags.Public
                                                | BindingFlags.Instance | BindingFlags.NonPublic,
                    null, new Type[] { typeof(Autodesk.Windows.RibbonPanel), typeof(string) }, null);
            // When the tab is missing, a null Id is passed; the null check below then keeps the
            // panel off the ribbon.
            RibbonPanel adRibPanel = nc.Invoke(new object[] { ribPanel, ribbonTab?.Id }) as RibbonPanel;
            if (ribbonTab != null && adRibPanel != null)
            {
                ribPanel.Source.Name = strPanelName;
                ribPanel.Source.Title = strPanelName;
                // The panel Id is built as "norratro%<tab id>%<panel title>". For tab "A" and
                // panel "B" this gives "norratro%A%B". Two panels with the same title on one tab
                // therefore get the same Id.
                ribPanel.Source.Id = string.Format("{0}%{1}%{2}", "norratro", ribbonTab.Id, strPanelName);
                ribbonTab.Panels.Add(ribPanel);
                adRibPanel.AddItem(buttonData2);
                adRibPanel.AddItem(buttonData3);
            }

            //基础计算及结果输出页跳转
            ribbonTab = INorratroRibbonInterface.GetRibbonTabByName("基础计算及结果输出");
            ribPanelSource = new RibbonPanelSource();
            ribPanel = new Autodesk.Windows.RibbonPanel() { Source = ribPanelSource };
            nc = ribPanelType.GetConstructor(BindingFlags.Public
                                                | BindingFlags.Instance | BindingFlags.NonPublic,
                                                 null, new Type[] { typeof(Autodesk.Windows.RibbonPanel), typeof(string) }, null);
            adRibPanel = nc.Invoke(new object[] { ribPanel, ribbonTab?.Id }) as RibbonPanel;
            if (ribbonTab != null && adRibPanel != null)
            {
                ribPanel.Source.Name = strPanelName;
                ribPanel.Source.Title = strPanelName;
                ribPanel.Source.Id = string.Format("{0}%{1}%{2}", "norratro", ribbonTab.Id, strPanelName);
                ribbonTab.Panels.Add(ribPanel);
                adRibPanel.AddItem(buttonData);
                adRibPanel.AddItem(buttonData3);
            }

            //基础施工图页面跳转
            ribbonTab = INorratroRibbonInterface.GetRibbonTabByName("基础施工图");
            ribPanelSource = new RibbonPanelSource();
            ribPanel = new Autodesk.Windows.RibbonPanel() { Source = ribPanelSource };
            nc = ribPanelType.GetConstructor(BindingFlags.Public
                                                | BindingFlags.Instance | BindingFlags.NonPublic,
                                                 null, new Type[] { typeof(Autodesk.Windows.RibbonPanel), typeof(string) }, null);
            adRibPanel = nc.Invoke(new object[] { ribPanel, ribbonTab?.Id }) as RibbonPanel;
            if (ribbonTab != null && adRibPanel != null)
            {
                ribPanel.Source.Name = strPanelName;
                ribPanel.Source.Title = strPanelName;
                ribPanel.Source.Id = string.Format("{0}%{1}%{2}", "norratro", ribbonTab.Id, strPanelName);
                ribbonTab.Panels.Add(ribPanel);
                adRibPanel.AddItem(buttonData);
                adRibPanel.AddItem(buttonData2);
            }
            return true;
        }

        /// <summary>
        /// Removes every tab titled strTabName and creates a new one with that title in the place
        /// of the first removed tab. Scanning from the end keeps lower indices valid while removing
        /// and leaves iPosMatched at the lowest match. Example: tabs A,B,X,C,X with title X lose
        /// indices 4 and 2, then the new X moves to index 2, giving A,B,X,C.
        /// </summary>
        private bool ReplaceTabByName(UIControlledApplication application, string strTabName)
        {
            UIFramework.RevitRibbonControl rbc = UIFramework.RevitRibbonControl.RibbonControl;
            RibbonTabCollection tabs = rbc.Tabs;
            int iPosMatched = -1;
            for (int i = tabs.Count - 1; i >= 0; i--)
            {
                RibbonTab tab = tabs.ElementAt(i);
                if (tab.Title == strTabName)
                {
                    tabs.Remove(tab);
                    iPosMatched = i;
                }
            }
            // If no tab matched, the new tab stays wherever CreateRibbonTab places it.
            application.CreateRibbonTab(strTabName);
            if (iPosMatched != -1)
            {
                RibbonTab tab = rbc.FindTab(strTabName);
                tabs.Remove(tab);
                tabs.Insert(iPosMatched, tab);
            }
            return true;
        }


        /// <summary>
        /// Creates a tab and moves it to iTabPos, clamped to the range 0 to the tab count before
        /// creation. The new tab is removed again before Insert, so that count is still a valid
        /// index. With 8 tabs, TabPos 20 becomes 8 and the tab ends up last; -3 becomes 0.
        /// </summary>
        private bool InsertTabByPos(UIControlledApplication application, string strTabName, int iTabPos)
        {
            UIFramework.RevitRibbonControl rbc = UIFramework.RevitRibbonControl.RibbonControl;
            RibbonTabCollection tabs = rbc.Tabs;
            if (iTabPos < 0)
                iTabPos = 0;
            if (iTabPos > tabs.Count)
                iTabPos = tabs.Count;
            application.CreateRibbonTab(strTabName);
            RibbonTab tab = rbc.FindTab(strTabName);
            tabs.Remove(tab);
            tabs.Insert(iTabPos, tab);
            return true;
        }


        /// <summary>
        /// Looks for a tab titled strTabName and returns true with it in ribbonTab. With several
        /// matches the last one wins, since the loop does not stop early. With no match it creates
        /// the tab through the API and returns false, leaving ribbonTab null, so the caller fills
        /// the new tab by title instead.
        /// </summary>
        private bool AddTabByName(UIControlledApplication application, string strTabName, ref RibbonTab ribbonTab)
        {
            UIFramework.RevitRibbonControl rbc = UIFramework.RevitRibbonControl.RibbonControl;
            RibbonTabCollection tabs = rbc.Tabs;
            ribbonTab = null;
            for (int i = 0; i < tabs.Count; i++)
            {
                RibbonTab tab = tabs.ElementAt(i);
                if (tab.Title == strTabName)
                {
                    ribbonTab = tab;
                }
            }
            if (ribbonTab == null)
            {
                application.CreateRibbonTab(strTabName);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Type chooses how the tab is made. Replace swaps out same-titled tabs in place, Add
        /// reuses an existing tab, and any other value creates a new tab, at TabPos when one is
        /// given. TabPos must parse as an int, or int.Parse throws.
        /// </summary>
        private int LoadRibbonTab(UIControlledApplication application, XmlNode nodeRibbonTab)
        {
            XmlNodeList nChild = nodeRibbonTab.ChildNodes;
            XmlAttributeCollection attribs = nodeRibbonTab.Attributes;

            string strTitle = "";
            string strId = "";
            string strType = "";

            XmlNode attrib = attribs.GetNamedItem("Title");
            if (attrib != null)
                strTitle = attrib.InnerText;
            attrib = attribs.GetNamedItem("Id");
            if (attrib != null)
                strId = attrib.InnerText;
            attrib = attribs.GetNamedItem("Type");
            if (attrib != null)
                strType = attrib.InnerText;

            bool bTabExisted = false;
            RibbonTab ribTabExisted = null;
            if (strType == "Replace")
                ReplaceTabByName(application, strTitle);
            else if (strType == "Add")
                bTabExisted = AddTabByName(application, strTitle, ref ribTabExisted);
            else
            {
                attrib = attribs.GetNamedItem("TabPos");
                if (attrib != null)
                {
                    string strPos = attrib.InnerText;
                    InsertTabByPos(application, strTitle, int.Parse(strPos));
                }
                else
                    application.CreateRibbonTab(strTitle);
            }

            foreach (XmlNode node in nChild)
            {
                if (node.Name.CompareTo(@"SubPanel") == 0)
                {
                    // Only an Add tab already found on the ribbon is filled through
                    // LoadSubPanelEx, with the tab object itself. All other tabs are filled by
                    // title through LoadSubPanel.
                    if (bTabExisted)
                        LoadSubPanelEx(application, ribTabExisted, node);
                    else
                        LoadSubPanel(application, strTitle, node);
                }

            }
            return 0;
        }

        /// <summary>
        /// Builds a panel on a tab object found on the ribbon, using the same reflection wrapping
        /// as RibbonTabModify. The SubPanel node must carry both Title and Id attributes, since
        /// their text is read without a null check. An empty Title becomes a new GUID string, so
        /// the panel still gets a distinct name and Id. Returns 1 with nothing added when the
        /// wrapper cannot be built.
        /// </summary>
        private int LoadSubPanelEx(UIControlledApplication application, RibbonTab ribTab, XmlNode nodeSubPanel)
        {
            XmlNodeList nChild = nodeSubPanel.ChildNodes;
            XmlAttributeCollection attribs = nodeSubPanel.Attributes;

            string strTitle = "";
            string strId = "";

            XmlNode attrib = attribs.GetNamedItem("Title");
            strTitle = attrib.InnerText;
            attrib = attribs.GetNamedItem("Id");
            strId = attrib.InnerText;

            RibbonPanelSource ribPanelSource = new RibbonPanelSource();
            if (strTitle.Length == 0)
            {
                strTitle = Guid.NewGuid().ToString();
            }

            Autodesk.Windows.RibbonPanel ribPanel = new Autodesk.Windows.RibbonPanel() { Source = ribPanelSource };

            Type ribPanelType = typeof(Autodesk.Revit.UI.RibbonPanel);
            ConstructorInfo nc = ribPanelType.GetConstructor(BindingFlags.Public
                                                | BindingFlags.Instance | BindingFlags.NonPublic,
                                                 null, new Type[] { typeof(Autodesk.Windows.RibbonPanel), typeof(string) }, null);

            RibbonPanel adRibPanel = nc.Invoke(new object[] { ribPanel, ribTab.Id }) as RibbonPanel;

            if (adRibPanel == null)
                return 1;

            ribPanel.Source.Name = strTitle;
            ribPanel.Source.Title = strTitle;
            ribPanel.Source.Id = string.Format("{0}%{1}%{2}", "norratro", ribTab.Id, strTitle);
            ribTab.Panels.Add(ribPanel);

            for (int i = 0, iMax = nChild.Count; i < iMax; i++)
            {
                XmlNode node = nChild.Item(i);
                if (node.Name.CompareTo(@"RibbonRow") == 0)
                    LoadRibbonRow(adRibPanel, node);
            }

            return 0;
        }

        /// <summary>
        /// Creates the panel through CreateRibbonPanel on the tab titled strTabName, then loads its
        /// RibbonRow children in order. As in LoadSubPanelEx, Title and Id are required and an
        /// empty Title is replaced with a GUID.
        /// </summary>
        private int LoadSubPanel(UIControlledApplication application, string strTabName, XmlNode nodeSubPanel)
        {
            XmlNodeList nChild = nodeSubPanel.ChildNodes;
            XmlAttributeCollection attribs = nodeSubPanel.Attributes;

            string strTitle = "";
            string strId = "";

            XmlNode attrib = attribs.GetNamedItem("Title");
            strTitle = attrib.InnerText;
            attrib = attribs.GetNamedItem("Id");
            strId = attrib.InnerText;

            if (strTitle.Length == 0)
                strTitle = Guid.NewGuid().ToString();

            RibbonPanel ribPanel = application.CreateRibbonPanel(strTabName, strTitle);

            for (int i = 0, iMax = nChild.Count; i < iMax; i++)
            {
                XmlNode node = nChild.Item(i);
                if (node.Name.CompareTo(@"RibbonRow") == 0)
                    LoadRibbonRow(ribPanel, node);
            }

            return 0;
        }

        /// <summary>
        /// Row boundaries are not kept. Every UIElement child is appended to the same panel in
        /// document order, other child nodes are ignored, and the per-element results are
        /// discarded.
        /// </summary>
        private int LoadRibbonRow(RibbonPanel ribPanel, XmlNode nodeRibbonRow)
        {

            XmlNodeList nChild = nodeRibbonRow.ChildNodes;

            foreach (XmlNode node in nChild)
            {
                if (node.Name.CompareTo(@"UIElement") == 0)
                    LoadUiElement(ribPanel, node);
            }
            return 0;
        }

        /// <summary>
        /// Dispatches on ElementType. A return of 0 means the element was added. 1 is returned when
        /// a CommandButton's data cannot be built, for an unknown or missing type, and also after a
        /// Separator is added, since that branch reaches the final return.
        /// </summary>
        private int LoadUiElement(RibbonPanel ribPanel, XmlNode nodeElement)
        {

            XmlAttributeCollection attribs = nodeElement.Attributes;
            XmlNode attrib = attribs.GetNamedItem("ElementType");
            string strEleType = "";
            if (attrib != null)
                strEleType = attrib.InnerText;
            if (strEleType == "CommandButton")
            {
                RibbonItemData itemdata = LoadRibbonItemData(nodeElement, 0);
                if (itemdata == null)
                    return 1;
                ribPanel.AddItem(itemdata);
                return 0;
            }
            else if (strEleType == "PanelButton")
            {
                return LoadPanelButton(ribPanel, nodeElement);
            }
            else if(strEleType == "ComboBox")
            {
                return LoadComboBox(ribPanel, nodeElement);
            }
            else if (strEleType == "RibbonRowPanel")
            {
                return LoadStackedButton(ribPanel, nodeElement);
            }
            else if(strEleType == "Separator")
            {
                ribPanel.AddSeparator();
            }
            return 1;
        }

        /// <summary>
        /// Creates a combo box from the Id and LargeImage attributes only. Its Image is either the
        /// small (variant 0) resource bitmap or a file under the add-in folder.
        /// </summary>
        private int LoadComboBox(RibbonPanel ribPanel, XmlNode nodeElement)
        {
            XmlAttributeCollection attribs = nodeElement.Attributes;
            XmlNode attrib;
            string strId = "";
            string strLabel = "";
            string strLargeImage = "";
            attrib = attribs.GetNamedItem("Id");
            if (attrib != null)
                strId = attrib.InnerText;
            attrib = attribs.GetNamedItem("Label");
            if (attrib != null)
                strLabel = attrib.InnerText;
            attrib = attribs.GetNamedItem("LargeImage");
            if (attrib != null)
                strLargeImage = attrib.InnerText;

            ComboBoxData cbdataItem = new ComboBoxData(strId);
            // "RCDATA_<n>" names bitmap resource n, fetched through GetNorratroRcBitmap. For
            // example, "RCDATA_108" gives resource 108. A non-numeric suffix leaves resId at 0.
            // Any other value is treated as a file name next to the add-in.
            if (strLargeImage.StartsWith("RCDATA_"))
            {
                uint resId = 0;
                int iPos = strLargeImage.IndexOf('_');
                if (iPos != -1)
                {
                    string strPart = strLargeImage.Substring(iPos + 1);
                    uint.TryParse(strPart, out resId);
                }
                cbdataItem.Image = norratroInterface.GetNorratroRcBitmap(resId, 0);
            }
            else
            {
                cbdataItem.Image = new BitmapImage(new Uri(s_strThisPath + strLargeImage, UriKind.Absolute));
            }
            ribPanel.AddItem(cbdataItem);
            return 0;
        }

        /// <summary>
        /// Adds a pulldown button, then adds each UIElement child to it as one push button through
        /// LoadPullDownButton. An RCDATA_ value gives both icon sizes from the resource, variant 1
        /// large and 0 small; a file name sets only the large icon.
        /// </summary>
        private int LoadPanelButton(RibbonPanel ribPanel, XmlNode nodeElement)
        {
            XmlAttributeCollection attribs = nodeElement.Attributes;
            XmlNode attrib;
            string strId = "";
            string strLabel = "";
            string strLargeImage = "";

            attrib = attribs.GetNamedItem("Id");
            if (attrib != null)
                strId = attrib.InnerText;
            attrib = attribs.GetNamedItem("Label");
            if (attrib != null)
                strLabel = attrib.InnerText;
            attrib = attribs.GetNamedItem("LargeImage");
            if (attrib != null)
                strLargeImage = attrib.InnerText;

            PulldownButtonData buttonDataLarge = new PulldownButtonData(strId, strLabel);
            if (strLargeImage.StartsWith("RCDATA_"))
            {
                uint resId = 0;
                int iPos = strLargeImage.IndexOf('_');
                if (iPos != -1)
                {
                    string strPart = strLargeImage.Substring(iPos + 1);
                    uint.TryParse(strPart, out resId);
                }
                buttonDataLarge.LargeImage = norratroInterface.GetNorratroRcBitmap(resId, 1);
                buttonDataLarge.Image = norratroInterface.GetNorratroRcBitmap(resId, 0);
            }
            else
            {
                buttonDataLarge.LargeImage = new BitmapImage(new Uri(s_strThisPath + strLargeImage, UriKind.Absolute));
            }
            PulldownButton pullDownButton = ribPanel.AddItem(buttonDataLarge) as PulldownButton;

            XmlNodeList nChild = nodeElement.ChildNodes;

            foreach (XmlNode node in nChild)
            {
                if (node.Name.CompareTo(@"UIElement") == 0)
                    LoadPullDownButton(pullDownButton, node);
            }
            return 0;
        }

        /// <summary>
        /// Builds button data from a UIElement's attributes, or returns null when a ClassName's
        /// module file is not found. Missing attributes default to empty strings. nType 0 gives a
        /// push button and 1 a pulldown. A pulldown keeps only Id, Label, tooltip and icons, so its
        /// ClassName and Module serve just for the file check.
        /// </summary>
        private RibbonItemData LoadRibbonItemData(XmlNode nodeElement, int nType = 0)
        {
            XmlAttributeCollection attribs = nodeElement.Attributes;

            string strModule = "";
            string strClass = "";
            XmlNode attrib = attribs.GetNamedItem("Module");
            if (attrib != null)
                strModule = attrib.InnerText;
            attrib = attribs.GetNamedItem("ClassName");
            if (attrib != null)
                strClass = attrib.InnerText;

            string strId = "";
            string strLabel = "";
            string strCommand = "";
            string strToolTip = "";
            string strLargeImage = "";
            attrib = attribs.GetNamedItem("Id");
            if (attrib != null)
                strId = attrib.InnerText;
            attrib = attribs.GetNamedItem("Label");
            if (attrib != null)
                strLabel = attrib.InnerText;
            attrib = attribs.GetNamedItem("LargeImage");
            if (attrib != null)
                strLargeImage = attrib.InnerText;
            attrib = attribs.GetNamedItem("Command");
            if (attrib != null)
                strCommand = attrib.InnerText;
            attrib = attribs.GetNamedItem("ToolTip");
            if (attrib != null)
                strToolTip = attrib.InnerText;

            ButtonData buttonData = null;
            // A button with a ClassName runs its own command class. A button without one is bound
            // to the shared dispatcher class, and its Id is mapped to its Command string for
            // GetNorratroCommand to look up.
            if (strClass.Length > 0)
            {
                string strModuleFileName;
                if (strModule.Length == 0)
                    strModuleFileName = s_strThisAddIn;
                else
                    strModuleFileName = s_strThisPath + strModule;
                if (!File.Exists(strModuleFileName))
                    return null;
                if (nType == 0)
                    buttonData = new PushButtonData(strId, strLabel, strModuleFileName, strClass);
                else
                    buttonData = new PulldownButtonData(strId, strLabel);
                buttonData.ToolTip = strToolTip;
            }
            else
            {
                if (nType == 0)
                    buttonData = new PushButtonData(strId, strLabel, s_strThisAddIn, s_strFenteLorCommand);
                else
                    buttonData = new PulldownButtonData(strId, strLabel);
                buttonData.ToolTip = strToolTip;
                // The mapping is added even when nType is 1, so a pulldown's Id also takes a slot
                // in m_mapCommand.
                m_mapCommand.Add(strId, strCommand);
            }
            // Same RCDATA_ parsing as in LoadComboBox. A file name here sets both icon sizes from
            // the same file.
            if (strLargeImage.StartsWith("RCDATA_"))
            {
                uint resId = 0;
                int iPos = strLargeImage.IndexOf('_');
                if (iPos != -1)
                {
                    string strPart = strLargeImage.Substring(iPos + 1);
                    uint.TryParse(strPart, out resId);
                }
                buttonData.LargeImage = norratroInterface.GetNorratroRcBitmap(resId, 1);
                buttonData.Image = norratroInterface.GetNorratroRcBitmap(resId, 0);
            }
            else
            {
                buttonData.LargeImage = new BitmapImage(new Uri(s_strThisPath + strLargeImage, UriKind.Absolute));
                buttonData.Image = new BitmapImage(new Uri(s_strThisPath + strLargeImage, UriKind.Absolute));
            }
            return buttonData;
        }

        /// <summary>
        /// Turns a RibbonRowPanel node into stacked items. A single child is added as an ordinary
        /// button. Otherwise the first two children are required, a third is optional and any
        /// further ones are ignored. A child with child nodes of its own becomes a pulldown, and
        /// its children become its push buttons after stacking.
        /// </summary>
        private int LoadStackedButton(RibbonPanel ribPanel, XmlNode nodeElement)
        {
            XmlAttributeCollection attribs = nodeElement.Attributes;
            XmlNode attrib = attribs.GetNamedItem("Id");
            string strId = "";
            if (attrib != null)
                strId = attrib.InnerText;
            attrib = attribs.GetNamedItem("Text");
            string strText = "";
            if (attrib != null)
                strText = attrib.InnerText;

            XmlNodeList nChild = nodeElement.ChildNodes;
            int iCount = nChild.Count;
            RibbonItemData itemData0 = null;
            RibbonItemData itemData1 = null;
            RibbonItemData itemData2 = null;
            if (iCount == 1)
            {
                itemData0 = LoadRibbonItemData(nChild.Item(0), 0);
                if (itemData0 == null)
                    return 1;
                ribPanel.AddItem(itemData0);
                return 0;
            }
            if (nChild.Item(0).ChildNodes.Count != 0)
                itemData0 = LoadRibbonItemData(nChild.Item(0), 1);
            else
                itemData0 = LoadRibbonItemData(nChild.Item(0), 0);
            if (nChild.Item(1).ChildNodes.Count != 0)
                itemData1 = LoadRibbonItemData(nChild.Item(1), 1);
            else
                itemData1 = LoadRibbonItemData(nChild.Item(1), 0);
            // A missing first or second item aborts the whole stack with a message, while a null
            // third item just stacks two.
            if (itemData0 == null || itemData1 == null)
            {
                TaskDialog.Show("RibbonRowPanel", "StackedElement Load Error!");
                return 1;
            }
            if (iCount > 2)
            {
                if (nChild.Item(2).ChildNodes.Count != 0)
                    itemData2 = LoadRibbonItemData(nChild.Item(2), 1);
                else
                    itemData2 = LoadRibbonItemData(nChild.Item(2), 0);
            }

            IList<RibbonItem> ribItems;
            if (itemData2 == null)
                ribItems = ribPanel.AddStackedItems(itemData0, itemData1);
            else
                ribItems = ribPanel.AddStackedItems(itemData0, itemData1, itemData2);
            // Item i is paired with child node i, matching the order in which the data was passed
            // to AddStackedItems.
            for (int i = 0; i < ribItems.Count; i++)
            {
                XmlNode node = nChild.Item(i);
                if (node.ChildNodes.Count != 0)
                {
                    PulldownButton pullDownButton = ribItems[i] as PulldownButton;
                    if (pullDownButton != null)
                    {
                        XmlNodeList nChild2 = node.ChildNodes;
                        foreach (XmlNode node2 in nChild2)
                        {
                            if (node2.Name.CompareTo(@"UIElement") == 0)
                                LoadPullDownButton(pullDownButton, node2);
                        }
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Adds one push button to an existing pulldown. A ClassName binds it to that class in
        /// Module, or in this assembly when Module is empty. Otherwise it is bound to the
        /// dispatcher class and its Id is mapped to Command. A file name sets only the large icon;
        /// RCDATA_ sets both.
        /// </summary>
        private int LoadPullDownButton(PulldownButton pulldownButton, XmlNode nodeElement)
        {
            XmlAttributeCollection attribs = nodeElement.Attributes;

            string strModule = "";
            string strClass = "";
            XmlNode attrib = attribs.GetNamedItem("Module");
            if (attrib != null)
                strModule = attrib.InnerText;
            attrib = attribs.GetNamedItem("ClassName");
            if (attrib != null)
                strClass = attrib.InnerText;

            string strId = "";
            string strLabel = "";
            string strCommand = "";
            string strToolTip = "";
            string strLargeImage = "";
            attrib = attribs.GetNamedItem("Id");
            if (attrib != null)
                strId = attrib.InnerText;
            attrib = attribs.GetNamedItem("Label");
            if (attrib != null)
                strLabel = attrib.InnerText;
            attrib = attribs.GetNamedItem("LargeImage");
            if (attrib != null)
                strLargeImage = attrib.InnerText;
            attrib = attribs.GetNamedItem("Command");
            if (attrib != null)
                strCommand = attrib.InnerText;
            attrib = attribs.GetNamedItem("ToolTip");
            if (attrib != null)
                strToolTip = attrib.InnerText;

            PushButtonData buttonData = null;
            if (strClass.Length > 0)
            {
                string strModuleFileName;
                if (strModule.Length == 0)
                    strModuleFileName = s_strThisAddIn;
                else
                    strModuleFileName = s_strThisPath + strModule;
                buttonData = new PushButtonData(strId, strLabel, strModuleFileName, strClass);
                buttonData.ToolTip = strToolTip;
            }
            else
            {
                buttonData = new PushButtonData(strId, strLabel, s_strThisAddIn, s_strFenteLorCommand);
                buttonData.ToolTip = strToolTip;
                m_mapCommand.Add(strId, strCommand);
            }
            if (strLargeImage.StartsWith("RCDATA_"))
            {
                uint resId = 0;
                int iPos = strLargeImage.IndexOf('_');
                if (iPos != -1)
                {
                    string strPart = strLargeImage.Substring(iPos + 1);
                    uint.TryParse(strPart, out resId);
                }
                buttonData.LargeImage = norratroInterface.GetNorratroRcBitmap(resId, 1);
                buttonData.Image = norratroInterface.GetNorratroRcBitmap(resId, 0);
            }
            else
            {
                buttonData.LargeImage = new BitmapImage(new Uri(s_strThisPath + strLargeImage, UriKind.Absolute));
            }
            pulldownButton.AddPushButton(buttonData);
            return 0;
        }

        /// <summary>
        /// Returns 1 if already installed, 2 if the menu file is missing, and 0 after the tabs and
        /// the module-jump panels are loaded.
        /// </summary>
        public int InstallNorratroRibbonTab(UIControlledApplication application)
        {
            if (m_bNorratroRibbonInstalled)
                return 1;
            // The jump panels are added only after the CUI tabs exist, because RibbonTabModify
            // finds its tabs by title and skips any that are missing.
            if(LoadFenteLorCui(application) != 0)
                return 2;
            RibbonTabModify();
            // The flag stays unset when the CUI file is missing, so a later call tries again.
            m_bNorratroRibbonInstalled = true;
            return 0;
        }

        public int UninstallNorratroRibbonTab()
        {
            return 0;
        }
    }
}
