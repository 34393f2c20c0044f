/*
 * Reads settings from INI-style text files. The base class owns the open file stream and a shared
 * default folder. The reader class opens a file once; for each lookup it rewinds, finds a matching
 * [section] header and scans the following lines for a key = value line. The typed lookups convert
 * the text they find and fall back to the supplied default on any failure.
 */
namespace KinViewer
{
    using System;
    using System.IO;

    public class CIniFile : IDisposable
    {
        protected string m_strIniFile;
        /// <summary>
        /// Computed once, when the type is first used: a fixed subfolder of the common application
        /// data folder, created if it does not exist.
        /// </summary>
        protected static string sm_strTempPath = RetrievePath();
        protected FileStream m_fp;

        /// <summary>
        /// Can be called more than once. The first call closes the stream and clears the field, so
        /// later calls, including through Dispose, do nothing.
        /// </summary>
        public virtual void Close()
        {
            if (m_fp != null)
            {
                m_fp.Close();
                m_fp = null;
            }
        }
        static string RetrievePath()
        {
            string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
            folder = Path.Combine(folder, "Melnonor");
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);
            return folder;
        }

        #region IDisposable Members

        public void Dispose()
        {
            Close();
        }

        #endregion
    }

    public class CIniFileRead : CIniFile
    {
        System.IO.StreamReader m_sr;

        public CIniFileRead(string strFile)
        {
            try
            {
                // A name containing a slash, backslash or colon is used as given; a bare name is
                // looked up in the shared folder.
                if (strFile.Contains("\\") || strFile.Contains(":") || strFile.Contains("/"))
                    m_strIniFile = strFile;
                else
                    m_strIniFile = Path.Combine(sm_strTempPath, strFile);
                m_fp = new System.IO.FileStream(m_strIniFile, FileMode.Open, FileAccess.Read);
                m_sr = new System.IO.StreamReader(m_fp);
            }
            catch (Exception)
            {
                // Any failure to open leaves the reader null, which Valid reports. Lookups then
                // return their defaults.
                m_sr = null;
            }
        }

        public bool Valid { get { return m_sr != null; } }


        /// <summary>
        /// Returns true if the section is found.  This would be better done with an expandable procedure
        /// similar to other procedures.
        /// </summary>
        /// <param name="strSection"></param>
        /// <returns></returns>
        public bool OldMoveToSection(string strSection)
        {
            // A header matches only when the whole trimmed line is [name], so a header that lists
            // several names never matches here.
            bool bFoundIt = false;
            try
            {
                m_sr.BaseStream.Seek(0, SeekOrigin.Begin);
                m_sr.DiscardBufferedData();
                string strLine;
                string strSectionFull = "[" + strSection.Trim() + "]";
                while (!bFoundIt && (strLine = m_sr.ReadLine()) != null)
                {
                    // Trim the data found on the line.  Kind of redundant, since user is responsible for trimming,
                    //  but this function will then still work even if they provide extra spaces.
                    strLine = strLine.Trim();
                    if(strLine.Equals(strSectionFull, StringComparison.CurrentCultureIgnoreCase))
                        bFoundIt = true;
                }
            }
            catch (Exception)
            { }
            return bFoundIt;
        }

        /// <summary>
        /// Returns at the first matching header and leaves the reader on the line below it, which
        /// MyPrivateProfileString relies on. Any exception, including one from a reader that failed
        /// to open, gives false.
        /// </summary>
        public bool MoveToSection(string strSection)
        {
            bool bFoundIt = false;
            try
            {
                m_sr.BaseStream.Seek(0, SeekOrigin.Begin);
                // Seeking the base stream alone would leave the reader returning text it had
                // already buffered, so that buffer is discarded too.
                m_sr.DiscardBufferedData();
                string strLine;
                while (!bFoundIt && (strLine = m_sr.ReadLine()) != null)
                {
                    // Trim the data found on the line.
                    strLine = strLine.Trim();
                    // Header lines may name more than one section, separated by commas
                    if ((strLine.Length > 0) && (strLine[0] == '['))
                    {
                        // All leading and trailing brackets are stripped, then the names are split
                        // at commas and compared trimmed and case-insensitively. Example:
                        // [Display, Colors] matches the section colors.
                        strLine = strLine.Trim(new char [] { '[', ']' });
                        strLine = strLine.Trim();
                        string[] astrSections = strLine.Split(',');
                        foreach(string strOneSection in astrSections)
                        {
                            if (strOneSection.Trim().Equals(strSection, StringComparison.CurrentCultureIgnoreCase))
                                bFoundIt = true;
                        }
                    }
                }
            }
            catch (Exception)
            { }
            return bFoundIt;
        }

        /// <summary>
        /// Only the first matching section is searched, and the scan stops at the next header line.
        /// The value comes from the first line whose leading token equals the key
        /// case-insensitively and is followed by '='.
        /// </summary>
        public string MyPrivateProfileString(string strSection, string strKey, string strDefault, out bool bFoundIt)
        {
            bFoundIt = false;
            if (!Valid)
            {
                bFoundIt = false;
                return strDefault;
            }

            string strValue = null;
            try
            {

                if (MoveToSection(strSection))
                {
                    string strLine;
                    while ((strLine = m_sr.ReadLine()) != null && strValue == null)
                    {
                        if (strLine.TrimStart().StartsWith("["))
                            break;

                        CMyParseString pszLine = new CMyParseString(strLine);
                        pszLine.DelimiterKeywords = "=";
                        // Tab, line feed, bell and carriage return are set as skip delimiters and
                        // '=' as the keyword delimiter while the key is parsed.
                        pszLine.DelimiterSkip = "\t\xa\a\xd";
                        if (pszLine.NextToken() &&
                            pszLine.Token.Trim().Equals(strKey, System.StringComparison.CurrentCultureIgnoreCase) &&
                            pszLine.VoluntaryKeyword("="))
                        {
                            pszLine.DelimiterKeywords = "";
                            pszLine.NextToken();
                            strValue = pszLine.Token.Trim();
                        }

                    }
                }
            }
            catch (Exception)
            {
            }
            bFoundIt = (strValue != null);
            return (strValue != null) ? strValue : strDefault;
        }

        public string MyPrivateProfileString(string strSection, string strKey, string strDefault)
        {
            bool bFoundIt;
            return MyPrivateProfileString(strSection, strKey, strDefault, out bFoundIt);
        }
        /// <summary>
        /// A missing key, or text that Convert.ToInt64 rejects (empty, non-numeric or out of
        /// range), returns lDefault. Example: Width = abc with default 800 gives 800.
        /// </summary>
        public long ReadLong(string strSection, string strKey, long lDefault)
        {
            long lValue = lDefault;
            try
            {
                string strResult = MyPrivateProfileString(strSection, strKey, null);
                if (null != strResult)
                    lValue = System.Convert.ToInt64(strResult.Trim());
            }
            catch (Exception)
            {
            }
            return lValue;
        }
        /// <summary>
        /// The same rule holds for any T that Convert.ChangeType can build from a string. A failed
        /// conversion, or a type it cannot convert to, yields tDefault.
        /// </summary>
        public T Read<T>(string strSection, string strKey, T tDefault)
        {
            T tValue = tDefault;
            try
            {
                string strResult = MyPrivateProfileString(strSection, strKey, null);
                if (null != strResult)
                    tValue = (T)System.Convert.ChangeType(strResult.Trim(), typeof(T));
            }
            catch (Exception)
            {
            }
            return tValue;
        }
    }
}
