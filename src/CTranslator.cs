/*
 * Translates user-interface texts from an INI file read through CIniFileRead. Initialize chooses
 * the section: the Language value under Settings, else the current culture's three-letter language
 * name, with fallbacks when that section is missing. T looks a text up in the chosen section, then
 * in "Texts", and otherwise returns the text unchanged. PrepareDialog switches section for one
 * form, translates its caption and walks all child controls recursively.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.Globalization;

namespace KinViewer
{
    public class CTranslator
    {
        public CTranslator(string strFile)
        {
            Initialize(strFile);
        }

        public string Section { get; set; }

        string m_strFilename;
            
        string m_strDefaultSection = "Texts";
    
        CIniFileRead m_reader;
        
        //------------------------------------------------------------------------------
        public void Initialize(string strFile)
        {
            // If there is no path, assume the file is in the same folder as this assembly.
            if (strFile.IndexOfAny(new char[] { '\\', '/', ':' }) < 0)
            {
                // A bare file name is resolved against the folder of this assembly; a name with a
                // slash, backslash or drive colon is used as given.
                string strFolder = Path.GetDirectoryName(typeof(CTranslator).Assembly.Location);

                m_strFilename = Path.Combine (strFolder, strFile);
            }
            else
            {
                m_strFilename = strFile;
                Section = m_strDefaultSection;
            }

            m_reader = new CIniFileRead(m_strFilename);

            // Select the language

            string strWanted = m_reader.MyPrivateProfileString("Settings", "Language", "");

            // An empty Language value falls back to the culture, e.g. "deu" for German.
            if (strWanted.Length > 0)
                Section = strWanted;
            else
                Section = CultureInfo.CurrentCulture.ThreeLetterISOLanguageName;

            if (!m_reader.MoveToSection(Section))
            {
                // E.g. 'deu (Deutsch)' becomes 'deu'
                int iBracket = Section.IndexOf('(');
                // A missing section without a bracket is kept as is, so T then falls through to
                // "Texts"; e.g. "deu (Deutsch)" becomes "deu", and if that is missing too,
                // "English".
                if (iBracket > 0)
                {
                    Section = Section.Substring(0, iBracket).Trim();
                    if (!m_reader.MoveToSection(Section))
                        Section = "English";
                }
            }
        }
        
        //------------------------------------------------------------------------------
        public Boolean Valid
        {
            // True once Initialize has created the reader.
            get { return m_reader != null; }
        }

        //------------------------------------------------------------------------------
        public string T (string strIn)
        {
            Boolean bFound;

            // The text is both the key and the default, so a missing entry returns the input
            // itself.
            string strTranslation = m_reader.MyPrivateProfileString(Section, strIn, strIn, out bFound);

            if (!bFound && Section != m_strDefaultSection)
                strTranslation = m_reader.MyPrivateProfileString(m_strDefaultSection, strIn, strIn);

            return strTranslation;
        }

        //------------------------------------------------------------------------------
        private void ChangeTextProperty(Control ctrl)
        {
            if (ctrl.GetType().GetProperty("Text") != null)
            {
                string strText = ctrl.Text.Trim();
                // Empty texts and texts starting with a digit are left untouched.
                if (strText.Length > 0 && !Char.IsDigit(strText[0]))
                    ctrl.Text = T(strText);
            }
        }
        //------------------------------------------------------------------------------
        private void PrepareControls(Control parentCtrl)
        {
            ChangeTextProperty(parentCtrl);

            // Recurses so controls inside nested containers are translated too.
            foreach (Control ctrl in parentCtrl.Controls)
                PrepareControls(ctrl);
        }

        //------------------------------------------------------------------------------
        public void PrepareDialog(Form dlg, string strTranslateSection)
        {
            // A named section is used for this dialog alone; null keeps the current one.
            string strSection = Section;
            Section = strTranslateSection ?? Section;
            dlg.Text = T(dlg.Text);

            foreach (Control ctrl in dlg.Controls)
                PrepareControls(ctrl);
            // Restores the previous section so later T calls use it again.
            Section = strSection;
        }
    }
}
