/*
 * Extends the SharpGL OpenGL wrapper with the lighting setup and an orthographic camera that
 * frames a bounding box. FitPartsInView takes the box centre and a radius from its diagonal,
 * resets ScaleFactor, shifts the modelview so the centre sits at the origin, then calls
 * SetViewVolume to build the projection. SetViewVolume reads SphereRad and ScaleFactor, so
 * changing either and calling it again zooms without touching the model transform. SetupLightsEtc
 * loads a perspective projection while SetViewVolume loads an orthographic one, so whichever runs
 * last decides the projection.
 */
using System;
using System.Linq;
using SharpGL;
using System.Windows.Forms;

namespace KinViewer
{
    class CMyOpenGL : OpenGL
    {
        //------------------------------------------------------------------------------
        internal double ScaleFactor { get; set; }
        internal double SphereRad { get; set; }
        internal CVertex PntCentre { get { return m_pntCentre; } }
        private const double MIN_SCALE_FACTOR = 0.0f;
        /// <summary>
        /// Upper bound on the half-depth of the orthographic volume built in SetViewVolume.
        /// </summary>
        private const double MAX_SPHERE_SIZE = 100000;

        private CVertex m_pntCentre = new CVertex();
        
        //------------------------------------------------------------------------------
        internal CMyOpenGL()
        {
            ScaleFactor = 1.0f;
            SphereRad = 20;
        }

        //------------------------------------------------------------------------------
        internal void SetupLightsEtc(int iWidth, int iHeight)
        {
            MakeCurrent();

            // A w of 0 makes both lights directional, shining from upper right front and upper
            // left front.
            float[] light0pos = new float[] { 1.0f, 1.0f, 1.0f, 0.0f };
            float[] light1pos = new float[] { -1.0f, 1.0f, 1.0f, 0.0f };

            Enable(OpenGL.GL_LIGHTING);
            Light(OpenGL.GL_LIGHT0, OpenGL.GL_POSITION, light0pos);
            Enable(OpenGL.GL_LIGHT0);

            Light(OpenGL.GL_LIGHT1, OpenGL.GL_POSITION, light1pos);
            Enable(OpenGL.GL_LIGHT1);

            Enable(OpenGL.GL_DEPTH_TEST);

            Enable(OpenGL.GL_COLOR_MATERIAL);

            float[] specularity = { 0.4f, 0.4f, 0.4f, 0.5f };
            float[] shininess = { 10.0f };
            Material(OpenGL.GL_FRONT_AND_BACK, OpenGL.GL_SPECULAR, specularity);
            Material(OpenGL.GL_FRONT_AND_BACK, OpenGL.GL_SHININESS, shininess);

            Viewport(0, 0, iWidth, iHeight);

            MatrixMode(OpenGL.GL_PROJECTION);

            LoadIdentity();

            // 45-degree vertical field of view, aspect of width over height, near plane 0.1 and
            // far plane 100.
            Perspective(45.0f, (float)iWidth / (float)iHeight, 0.1f, 100.0);

            MatrixMode(OpenGL.GL_MODELVIEW);
            LoadIdentity();

            ClearColor(0.2f, 0.2f, 0.4f, 0.0f);
            Clear(OpenGL.GL_COLOR_BUFFER_BIT | OpenGL.GL_DEPTH_BUFFER_BIT);
        }

        //------------------------------------------------------------------------------
        internal void MoveCentreTo(double x, double y, double z)
        {
            MatrixMode(GL_MODELVIEW);

            double[] adModel = new double[16];
            // Reads the current modelview and overwrites only its translation column (elements 12
            // to 14 in OpenGL's column-major layout), so any rotation stays when the matrix is
            // reloaded.
            GetDouble(GL_MODELVIEW_MATRIX, adModel);

            adModel[12] = -x;
            adModel[13] = -y;
            adModel[14] = -z;

            LoadIdentity();
            MultMatrix(adModel);
        }

        //------------------------------------------------------------------------------
        internal void FitPartsInView(CBox box, MainWindow winHost)
        {
            PntCentre.X = 0.5 * (box.XMin + box.XMax);
            PntCentre.Y = 0.5 * (box.YMin + box.YMax);
            PntCentre.Z = 0.5 * (box.ZMin + box.ZMax);

            // The radius is the box diagonal divided by 1.6, e.g. a 3 by 4 by 0 box has diagonal 5
            // and radius 3.125; a box collapsed to a point gets 1.0 so the view volume does not
            // shrink to nothing.
            SphereRad = Math.Sqrt(Math.Pow(box.XMax - box.XMin, 2) +
                                    Math.Pow(box.YMax - box.YMin, 2) +
                                        Math.Pow(box.ZMax - box.ZMin, 2)) / 1.6;

            if (SphereRad <= 1e-8)
                SphereRad = 1.0;

            ScaleFactor = 1.0;

            MakeCurrent();

            // Drops the translation of an earlier fit or pan, so that only this centre is moved to
            // the origin.
            MoveCentreTo(0, 0, 0);

            Translate(-PntCentre.X, -PntCentre.Y, -PntCentre.Z);

            SetViewVolume(winHost);
        }

        //------------------------------------------------------------------------------
        internal void SetViewVolume(MainWindow winHost)
        {
            // Dividing each side by the shorter one gives the longer axis a factor above 1 and
            // keeps the window's aspect, e.g. 800 by 600 gives 1.333 and 1.0.
            double dXFactor = winHost.Width / Math.Min((double)winHost.Width, (double)winHost.Height);
            double dYFactor = winHost.Height / Math.Min((double)winHost.Width, (double)winHost.Height);

            // The half-depth is 50 radii, capped at MAX_SPHERE_SIZE, e.g. a radius of 3000 would
            // give 150000 and is cut to 100000.
            double dZ = SphereRad * 50;

            if (dZ > MAX_SPHERE_SIZE)
                dZ = MAX_SPHERE_SIZE;

            MatrixMode(GL_PROJECTION);
            LoadIdentity();
            // ScaleFactor multiplies every extent, so values below 1 zoom in and values above 1
            // zoom out.
            Ortho(-dXFactor * SphereRad * ScaleFactor, dXFactor * SphereRad * ScaleFactor,
                    -dYFactor * SphereRad * ScaleFactor, dYFactor * SphereRad * ScaleFactor,
                    -dZ, dZ);
            MatrixMode(GL_MODELVIEW);
        }
    }
}
