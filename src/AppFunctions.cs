using System;
using System.Collections.Generic;
using System.IO;

namespace CASApplication
{
    public static class AppFunctions
    {
        static Dictionary<string, string> m_mapCaptions;

        /// <summary>
        /// Captions come from Caption.ini beside the program, read once: a [FUNCTIONS] or
        /// [EXCEPTION] section per category and KEY=Text lines. A missing file, section or key
        /// gives the default text.
        /// </summary>
        public static string GetCaption(AppDefines.AppCaptionCategory category, string key, string defaultText)
        {
            if (m_mapCaptions == null)
            {
                m_mapCaptions = new Dictionary<string, string>();
                string strFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Caption.ini");
                string strSection = string.Empty;
                foreach (string line in File.Exists(strFileName) ? File.ReadAllLines(strFileName) : new string[0])
                {
                    string strLine = line.Trim();
                    int nEqual = strLine.IndexOf('=');
                    if (strLine.StartsWith("[") && strLine.EndsWith("]"))
                        strSection = strLine.Substring(1, strLine.Length - 2);
                    else if (nEqual > 0)
                        m_mapCaptions[strSection + "|" + strLine.Substring(0, nEqual).Trim()] = strLine.Substring(nEqual + 1).Trim();
                }
            }

            string strCaption;
            return m_mapCaptions.TryGetValue(category + "|" + key, out strCaption) ? strCaption : defaultText;
        }
    }
}
