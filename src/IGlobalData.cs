/*
 * Keeps the Revit project path and the linked project path in static fields shared across the
 * code. SaveConfiguration writes the link into an ini file beside the Revit project. If the Revit
 * path is empty, it returns 1 and writes nothing. Otherwise it fills in a default for an empty
 * link, saves, and returns 0.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;


namespace fenteLor
{
    class IGlobalData
    {
        //当前Revit工程名称含路径
        public static string m_strRevitProjectPathName = "";
        //打开YJK工程含路径
        public static string m_strNorratroProjectPathName = "";
        public static int SaveConfiguration()
        {
            string strPath = m_strRevitProjectPathName;
            if (m_strRevitProjectPathName.Length == 0)
            {
                return 1;
            }
            // Cuts at the last dot to drop the extension, for example C:\Work\Tower.rvt becomes
            // C:\Work\Tower.
            strPath = strPath.Substring(0, strPath.LastIndexOf('.'));
            if (m_strNorratroProjectPathName.Length == 0)
            {
                // For C:\Work\Tower.rvt the default link is C:\Work\Tower\Tower.norratro, and the
                // settings go to C:\Work\Tower.ini.
                m_strNorratroProjectPathName = strPath + strPath.Substring(strPath.LastIndexOf('\\')) + ".norratro";
            }
            string strIniFileName = strPath + ".ini";
            string strSection = "General";
            string strNorratroProjectPath = "norratroProjectPath";
            IIniFile ini = new IIniFile(strIniFileName);
            ini.WriteString(strSection, strNorratroProjectPath, m_strNorratroProjectPathName);
            return 0;
        }
    }
}
