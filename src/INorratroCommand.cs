using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Windows;

namespace fenteLor.INorratroCommand
{
    /// <summary>
    /// 菜单按钮命令分发：按钮没有ClassName时，运行其Command
    /// </summary>
    public class INorratroCommand : IExternalCommand
    {
        /// <summary>
        /// The button pressed is the one last activated on the ribbon: its name is the part of
        /// the item Id after the last '%'.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            string strItemId = INorratroApplication.s_strActivatedItemId;
            string strCmdId = strItemId.Substring(strItemId.LastIndexOf('%') + 1);
            string strCommand = "";
            if (!INorratroApplication.s_ribbonInterface.GetNorratroCommand(strCmdId, ref strCommand))
            {
                message = "按钮" + strCmdId + "没有对应的命令";
                return Result.Failed;
            }
            INorratroApplication.s_norratroInterface.QRunNorratroCommand(strCommand, 0, 0);
            return Result.Succeeded;
        }
    }

    /// <summary>
    /// 进入基础模块：切换到该模块的页签并在引擎中进入该模块
    /// </summary>
    public abstract class IEnterBasementModule : IExternalCommand
    {
        private string m_strTabTitle;

        protected IEnterBasementModule(string strTabTitle)
        {
            m_strTabTitle = strTabTitle;
        }

        /// <summary>
        /// Without a linked project the default link beside the model is saved first; a model
        /// that has never been saved has no path, and the command then fails and changes nothing.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            IGlobalData.m_strRevitProjectPathName = commandData.Application.ActiveUIDocument.Document.PathName;
            if (IGlobalData.m_strNorratroProjectPathName.Length == 0 && IGlobalData.SaveConfiguration() == 1)
            {
                message = "请先保存Revit模型";
                return Result.Failed;
            }
            RibbonTab ribbonTab = INorratroRibbonInterface.GetRibbonTabByName(m_strTabTitle);
            ribbonTab.IsActive = true;
            INorratroApplication.s_norratroInterface.QEnterNorratroStageSection(IGlobalData.m_strNorratroProjectPathName, ribbonTab.Id, 0);
            return Result.Succeeded;
        }
    }

    public class IEnterBasementBuild : IEnterBasementModule
    {
        public IEnterBasementBuild() : base("基础建模") { }
    }

    public class IEnterBasementCalcPost : IEnterBasementModule
    {
        public IEnterBasementCalcPost() : base("基础计算及结果输出") { }
    }

    public class IEnterBasementConstruction : IEnterBasementModule
    {
        public IEnterBasementConstruction() : base("基础施工图") { }
    }

    /// <summary>
    /// 连接引擎工程：显示ConnectOpenForm
    /// </summary>
    public class IConnectOpen : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            IGlobalData.m_strRevitProjectPathName = commandData.Application.ActiveUIDocument.Document.PathName;
            ConnectOpenForm form = new ConnectOpenForm();
            if (form.ShowDialog() == DialogResult.OK)
                return Result.Succeeded;
            return Result.Cancelled;
        }
    }
}
