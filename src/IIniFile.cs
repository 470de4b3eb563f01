using System;
using System.Collections.Generic;
using System.IO;

namespace fenteLor
{
    /// <summary>
    /// 配置文件读写
    /// </summary>
    class IIniFile
    {
        private string m_strPathName;

        public IIniFile(string strPathName)
        {
            m_strPathName = strPathName;
        }

        /// <summary>
        /// Sets key=value in [section] and keeps every other line. A missing key is added at the
        /// end of its section, a missing section at the end of the file, and a missing file is
        /// created. Section and key names match in any letter case.
        /// </summary>
        public void WriteString(string strSection, string strKey, string strValue)
        {
            List<string> lines = new List<string>();
            if (File.Exists(m_strPathName))
                lines.AddRange(File.ReadAllLines(m_strPathName));

            string strEntry = strKey + "=" + strValue;
            int iSection = lines.FindIndex(l => string.Equals(l.Trim(), "[" + strSection + "]", StringComparison.OrdinalIgnoreCase));
            if (iSection == -1)
            {
                lines.Add("[" + strSection + "]");
                lines.Add(strEntry);
            }
            else
            {
                // The section runs to the next section header; a new key follows its last
                // non-blank line.
                int iKey = -1;
                int iInsert = iSection + 1;
                for (int i = iSection + 1; i < lines.Count && !lines[i].Trim().StartsWith("["); i++)
                {
                    string[] strPara = lines[i].Split(new char[] { '=' }, 2);
                    if (strPara.Length == 2 && string.Equals(strPara[0].Trim(), strKey, StringComparison.OrdinalIgnoreCase))
                    {
                        iKey = i;
                        break;
                    }
                    if (lines[i].Trim().Length > 0)
                        iInsert = i + 1;
                }
                if (iKey != -1)
                    lines[iKey] = strEntry;
                else
                    lines.Insert(iInsert, strEntry);
            }
            File.WriteAllLines(m_strPathName, lines);
        }
    }
}
