// Stand-in for SharpGL, which needs Windows and is served by no registry here. It holds only the
// members of SharpGL's OpenGL class that KinViewer calls, and hands each on to Mesa's OpenGL
// (libGL.so.1, libGLU.so.1) through GLX on the X window of a Windows Forms control under Mono.
using System;
using System.Runtime.InteropServices;

namespace SharpGL
{
    public class OpenGL
    {
        public const uint GL_LINES = 0x0001;
        public const uint GL_LINE_STRIP = 0x0003;
        public const uint GL_TRIANGLES = 0x0004;
        public const uint GL_DEPTH_BUFFER_BIT = 0x0100;
        public const uint GL_COLOR_BUFFER_BIT = 0x4000;
        public const uint GL_COMPILE = 0x1300;
        public const uint GL_MODELVIEW = 0x1700;
        public const uint GL_PROJECTION = 0x1701;
        public const uint GL_MODELVIEW_MATRIX = 0x0BA6;
        public const uint GL_LIGHTING = 0x0B50;
        public const uint GL_LIGHT0 = 0x4000;
        public const uint GL_LIGHT1 = 0x4001;
        public const uint GL_POSITION = 0x1203;
        public const uint GL_SPECULAR = 0x1202;
        public const uint GL_SHININESS = 0x1601;
        public const uint GL_DEPTH_TEST = 0x0B71;
        public const uint GL_COLOR_MATERIAL = 0x0B57;
        public const uint GL_FRONT_AND_BACK = 0x0408;

        const string GL = "libGL.so.1";
        const string GLU = "libGLU.so.1";
        const string X11 = "libX11.so.6";

        IntPtr m_pDisplay;
        IntPtr m_hWindow;
        IntPtr m_pContext;

        //------------------------------------------------------------------------------
        // Makes a GLX context for the X window with the given id, using the window's own visual.
        public bool CreateFromWindow(IntPtr hWindow)
        {
            m_pDisplay = XOpenDisplay(IntPtr.Zero);
            if (m_pDisplay == IntPtr.Zero)
                return false;
            // XWindowAttributes: six ints (x, y, width, height, border_width, depth), then Visual*.
            IntPtr pAttributes = Marshal.AllocHGlobal(256);
            IntPtr pTemplate = Marshal.AllocHGlobal(256);
            try
            {
                if (XGetWindowAttributes(m_pDisplay, hWindow, pAttributes) == 0)
                    return false;
                IntPtr pVisual = Marshal.ReadIntPtr(pAttributes, 6 * sizeof(int));
                // XVisualInfo: Visual*, then the VisualID that the template is matched on.
                Marshal.WriteIntPtr(pTemplate, IntPtr.Size, XVisualIDFromVisual(pVisual));
                int iCount;
                IntPtr pInfo = XGetVisualInfo(m_pDisplay, (IntPtr)1 /* VisualIDMask */, pTemplate, out iCount);
                if (pInfo == IntPtr.Zero)
                    return false;
                m_pContext = glXCreateContext(m_pDisplay, pInfo, IntPtr.Zero, true);
                XFree(pInfo);
            }
            finally
            {
                Marshal.FreeHGlobal(pAttributes);
                Marshal.FreeHGlobal(pTemplate);
            }
            m_hWindow = hWindow;
            return m_pContext != IntPtr.Zero && MakeCurrent();
        }

        public bool MakeCurrent()
        {
            return m_pContext != IntPtr.Zero && glXMakeCurrent(m_pDisplay, m_hWindow, m_pContext);
        }

        public void SwapBuffers()
        {
            if (m_pContext != IntPtr.Zero)
                glXSwapBuffers(m_pDisplay, m_hWindow);
        }

        public void Enable(uint uCap) { glEnable(uCap); }
        public void Light(uint uLight, uint uName, float[] afParams) { glLightfv(uLight, uName, afParams); }
        public void Material(uint uFace, uint uName, float[] afParams) { glMaterialfv(uFace, uName, afParams); }
        public void Viewport(int x, int y, int iWidth, int iHeight) { glViewport(x, y, iWidth, iHeight); }
        public void MatrixMode(uint uMode) { glMatrixMode(uMode); }
        public void LoadIdentity() { glLoadIdentity(); }
        public void Perspective(double dFovY, double dAspect, double dNear, double dFar) { gluPerspective(dFovY, dAspect, dNear, dFar); }
        public void ClearColor(float r, float g, float b, float a) { glClearColor(r, g, b, a); }
        public void Clear(uint uMask) { glClear(uMask); }
        public void GetDouble(uint uName, double[] adParams) { glGetDoublev(uName, adParams); }
        public void MultMatrix(double[] adMatrix) { glMultMatrixd(adMatrix); }
        public void MultMatrix(float[] afMatrix) { glMultMatrixf(afMatrix); }
        public void Translate(double x, double y, double z) { glTranslated(x, y, z); }
        public void Rotate(double dAngle, double x, double y, double z) { glRotated(dAngle, x, y, z); }
        public void Ortho(double dLeft, double dRight, double dBottom, double dTop, double dNear, double dFar) { glOrtho(dLeft, dRight, dBottom, dTop, dNear, dFar); }
        public void PushMatrix() { glPushMatrix(); }
        public void PopMatrix() { glPopMatrix(); }
        public void Begin(uint uMode) { glBegin(uMode); }
        public void End() { glEnd(); }
        public void Vertex(double x, double y, double z) { glVertex3d(x, y, z); }
        public void Normal(float x, float y, float z) { glNormal3f(x, y, z); }
        public void Color(double r, double g, double b) { glColor3d(r, g, b); }
        public void Color(float r, float g, float b, float a) { glColor4f(r, g, b, a); }
        public void NewList(uint uList, uint uMode) { glNewList(uList, uMode); }
        public void EndList() { glEndList(); }
        public void CallList(uint uList) { glCallList(uList); }
        public void LineWidth(float fWidth) { glLineWidth(fWidth); }

        [DllImport(GL)] static extern void glClear(uint uMask);
        [DllImport(GL)] static extern void glEnable(uint uCap);
        [DllImport(GL)] static extern void glLightfv(uint uLight, uint uName, float[] afParams);
        [DllImport(GL)] static extern void glMaterialfv(uint uFace, uint uName, float[] afParams);
        [DllImport(GL)] static extern void glViewport(int x, int y, int iWidth, int iHeight);
        [DllImport(GL)] static extern void glMatrixMode(uint uMode);
        [DllImport(GL)] static extern void glLoadIdentity();
        [DllImport(GLU)] static extern void gluPerspective(double dFovY, double dAspect, double dNear, double dFar);
        [DllImport(GL)] static extern void glClearColor(float r, float g, float b, float a);
        [DllImport(GL)] static extern void glGetDoublev(uint uName, [Out] double[] adParams);
        [DllImport(GL)] static extern void glMultMatrixd(double[] adMatrix);
        [DllImport(GL)] static extern void glMultMatrixf(float[] afMatrix);
        [DllImport(GL)] static extern void glTranslated(double x, double y, double z);
        [DllImport(GL)] static extern void glRotated(double dAngle, double x, double y, double z);
        [DllImport(GL)] static extern void glOrtho(double dLeft, double dRight, double dBottom, double dTop, double dNear, double dFar);
        [DllImport(GL)] static extern void glPushMatrix();
        [DllImport(GL)] static extern void glPopMatrix();
        [DllImport(GL)] static extern void glBegin(uint uMode);
        [DllImport(GL)] static extern void glEnd();
        [DllImport(GL)] static extern void glVertex3d(double x, double y, double z);
        [DllImport(GL)] static extern void glNormal3f(float x, float y, float z);
        [DllImport(GL)] static extern void glColor3d(double r, double g, double b);
        [DllImport(GL)] static extern void glColor4f(float r, float g, float b, float a);
        [DllImport(GL)] static extern void glNewList(uint uList, uint uMode);
        [DllImport(GL)] static extern void glEndList();
        [DllImport(GL)] static extern void glCallList(uint uList);
        [DllImport(GL)] static extern void glLineWidth(float fWidth);

        [DllImport(GL)] static extern IntPtr glXCreateContext(IntPtr pDisplay, IntPtr pVisualInfo, IntPtr pShareList, bool bDirect);
        [DllImport(GL)] static extern bool glXMakeCurrent(IntPtr pDisplay, IntPtr hDrawable, IntPtr pContext);
        [DllImport(GL)] static extern void glXSwapBuffers(IntPtr pDisplay, IntPtr hDrawable);

        [DllImport(X11)] static extern IntPtr XOpenDisplay(IntPtr pName);
        [DllImport(X11)] static extern int XGetWindowAttributes(IntPtr pDisplay, IntPtr hWindow, IntPtr pAttributes);
        [DllImport(X11)] static extern IntPtr XVisualIDFromVisual(IntPtr pVisual);
        [DllImport(X11)] static extern IntPtr XGetVisualInfo(IntPtr pDisplay, IntPtr lMask, IntPtr pTemplate, out int iCount);
        [DllImport(X11)] static extern int XFree(IntPtr pData);
    }
}
