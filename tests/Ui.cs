using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using SharpGL;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KinViewer.Tests
{
    /// <summary>
    /// Starts MainWindow as the program does and reaches its parts by name.
    /// </summary>
    static class Ui
    {
        const BindingFlags cm_flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        /// <summary>
        /// Runs the body on a thread of its own, as Program.Main runs the window, and rethrows its
        /// failure. Mono starts a thread's timers only once the thread has a message queue, which
        /// the first thread of a process gets at once and later ones on their first message.
        /// </summary>
        internal static void Run(Action body)
        {
            Exception ex = null;
            Thread t = new Thread(() =>
            {
                try
                {
                    Application.DoEvents();
                    body();
                }
                catch (Exception e) { ex = e; }
            });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            t.Join();
            if (ex != null)
                throw new Exception("UI thread failed", ex);
        }

        internal static string Dir
        {
            get
            {
                string strDir = Path.Combine(Path.GetTempPath(), "KinViewer.Tests");
                Directory.CreateDirectory(strDir);
                return strDir;
            }
        }

        /// <summary>
        /// Starts a window with fresh settings. The test host's first argument stands for the file
        /// named on the command line, so the file is written under that name.
        /// </summary>
        internal static MainWindow Start(KinFile file)
        {
            Environment.CurrentDirectory = Dir;
            file.Write(Environment.GetCommandLineArgs()[1]);
            MainWindow wSettings = (MainWindow)FormatterServices.GetUninitializedObject(typeof(MainWindow));
            using (RegistryKey reg = wSettings.GetRegistryKey())
                foreach (string strName in reg.GetValueNames())
                    reg.DeleteValue(strName);
            MainWindow w = new MainWindow();
            w.Show();
            return w;
        }

        internal static T Get<T>(object o, string strName)
        {
            FieldInfo fi = o.GetType().GetField(strName, cm_flags);
            return (T)(fi != null ? fi.GetValue(o) : o.GetType().GetProperty(strName, cm_flags).GetValue(o));
        }

        internal static object Call(object o, string strName, params object[] aArgs)
        {
            return o.GetType().GetMethods(cm_flags).First(m => m.Name == strName && m.GetParameters().Length == aArgs.Length).Invoke(o, aArgs);
        }

        internal static T Control<T>(Form w, string strName) where T : Control
        {
            return (T)w.Controls.Find(strName, true)[0];
        }

        internal static ToolStripItem Item(Form w, string strName)
        {
            return Control<ToolStrip>(w, "toolStrip1").Items[strName];
        }

        internal static CMyOpenGL Gl(MainWindow w)
        {
            return Get<CMyOpenGL>(w, "gl");
        }

        internal static CKinematic Kinematic(MainWindow w)
        {
            return Get<CKinematic>(w, "m_kinematic");
        }

        internal static string Status(MainWindow w)
        {
            return Get<object>(w, "PlayStatus").ToString();
        }

        /// <summary>
        /// Pumps the window's messages until the condition holds, or fails after ten seconds.
        /// </summary>
        internal static void WaitFor(Func<bool> condition)
        {
            DateTime dtEnd = DateTime.Now.AddSeconds(10);
            while (!condition())
            {
                Assert.True(DateTime.Now < dtEnd, "timed out");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Runs the action while a timer hands every dialog it opens to answer; returns each
        /// dialog's texts.
        /// </summary>
        internal static List<string> Dialogs(Form w, Action action, Action<Form> answer)
        {
            List<string> lstTexts = new List<string>();
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 100;
            timer.Tick += (s, e) =>
            {
                foreach (Form dlg in Application.OpenForms.Cast<Form>().Where(f => f != w).ToArray())
                {
                    lstTexts.Add(string.Join("|", dlg.GetType().GetFields(cm_flags)
                        .Where(fi => fi.FieldType == typeof(string)).Select(fi => fi.GetValue(dlg))));
                    answer(dlg);
                }
            };
            timer.Start();
            action();
            timer.Dispose();
            return lstTexts;
        }

        internal static double[] GlGet(OpenGL gl, uint uName)
        {
            double[] ad = new double[16];
            gl.MakeCurrent();
            gl.GetDouble(uName, ad);
            return ad;
        }

        [DllImport("libGL.so.1")] static extern void glFeedbackBuffer(int iSize, uint uType, IntPtr pBuffer);
        [DllImport("libGL.so.1")] static extern int glRenderMode(uint uMode);

        /// <summary>
        /// What GL draws while the action runs, in feedback mode: per line or polygon its x, y, z
        /// window coordinates, keyed by "line" or "polygon".
        /// </summary>
        internal static List<KeyValuePair<string, float[]>> Feedback(OpenGL gl, Action draw)
        {
            const int ciSize = 1 << 20;
            IntPtr pBuffer = Marshal.AllocHGlobal(ciSize * sizeof(float));
            float[] af = new float[ciSize];
            gl.MakeCurrent();
            glFeedbackBuffer(ciSize, 0x0601 /* GL_3D */, pBuffer);
            glRenderMode(0x1C01 /* GL_FEEDBACK */);
            draw();
            int iCount = glRenderMode(0x1C00 /* GL_RENDER */);
            Marshal.Copy(pBuffer, af, 0, ciSize);
            Marshal.FreeHGlobal(pBuffer);
            Assert.True(iCount >= 0, "feedback buffer overflow");

            List<KeyValuePair<string, float[]>> lst = new List<KeyValuePair<string, float[]>>();
            for (int i = 0; i < iCount; )
            {
                int iToken = (int)af[i++];
                int iVertices = (iToken == 0x0702 || iToken == 0x0707) ? 2 : iToken == 0x0703 ? (int)af[i++] : 1;
                string strKind = iToken == 0x0703 ? "polygon" : iVertices == 2 ? "line" : "other";
                lst.Add(new KeyValuePair<string, float[]>(strKind, af.Skip(i).Take(3 * iVertices).ToArray()));
                i += 3 * iVertices;
            }
            return lst;
        }
    }
}
