/*
 * Loads a whole kinematics file and replays it step by step. Load reads the moving bodies with
 * their meshes, optional static bodies, the time range and step size, one pose per moving body for
 * every step, and optional collision points. It needs a live OpenGL context because each body
 * compiles its display lists while reading. Draw turns elapsed milliseconds into a step index and
 * draws every moving body at that pose. It then draws the static bodies without a pose and red
 * markers for collisions at that step's time.
 */
using SharpGL;
using System.IO;
namespace KinViewer
{
    class CKinematic
    {
        CKinBody[] m_aKinBodies, m_aKinOtherBodies;      //All bodies while kinopro is running (open loop/closed loop simulation)
        internal int StartMs { get; set; }
        internal int EndTimeMs { get; set; }
        internal int StepSizeMs { get; set; }
        internal CCollision[] m_aCollisions;
        /// <summary>
        /// Time of the step last drawn, counted from zero as step index times step size rather than
        /// from StartMs. Collision times are compared against it.
        /// </summary>
        internal uint CurrentTimeMs { get; private set; }

        /// <summary>
        /// Line length used when drawing collision points
        /// </summary>
        internal float LineLengthForCollisionDrawing { get; set; }
        internal CKinematic()
        {
            LineLengthForCollisionDrawing = 20;
        }
        internal bool HasEdges
        {
            get
            {
                if ((m_aKinBodies != null) && (m_aKinBodies.Length > 0) && m_aKinBodies[0].FacesHaveEdges)
                    return true;
                if ((m_aKinOtherBodies != null) && (m_aKinOtherBodies.Length > 0) && m_aKinOtherBodies[0].FacesHaveEdges)
                    return true;
                return false;
            }
        }

        /*--------------------------------------------------------------------------------
         * Read all Kinebody data from file
         *-------------------------------------------------------------------------------*
         * Input: s      -- file stream
         *        gl     -- OpenGL context for the display lists
         * Return:
         *     None
         *--------------------------------------------------------------------------------*/
        internal void Load(CMyFileStream s, OpenGL gl)
        {
            s.ReadMandatoryString("AllKinBodyMesh");
            uint uCntBodies = (uint)s.ReadInt32();
            m_aKinBodies = new CKinBody[uCntBodies];
            for (uint i = 0; i < m_aKinBodies.GetLength(0); i++)
            {
                const uint cuListsPerBody = 2;
                // Each moving body gets two display list ids, 2i+1 for faces and 2i+2 for edges.
                // Example: three bodies use ids 1 to 6.
                m_aKinBodies[i] = new CKinBody(cuListsPerBody * i + 1, cuListsPerBody * i + 2);
                m_aKinBodies[i].Read(s, gl);
            }

            // After the moving bodies comes either StepSize directly or an OtherBodyMesh block;
            // index 1 means the block, which is then followed by StepSize.
            if (s.ReadOneOfMandatoryStrings(new string[] { "StepSize", "OtherBodyMesh" }) == 1)
            {
                uint uCntOtherBodies = (uint)s.ReadInt32();
                m_aKinOtherBodies = new CKinBody[uCntOtherBodies];
                for (uint i = 0; i < uCntOtherBodies; i++)
                {
                    const uint cuListsPerBody = 2;
                    // Static body ids start just above four times the moving body count. Example:
                    // with three moving bodies, the first static body gets ids 13 and 14.
                    m_aKinOtherBodies[i] = new CKinBody(uCntBodies * cuListsPerBody * 2 + cuListsPerBody * i + 1, uCntBodies * cuListsPerBody * 2 + cuListsPerBody * i + 2);
                    m_aKinOtherBodies[i].Read(s, gl);
                }
                s.ReadMandatoryString("StepSize");

            }
            StepSizeMs = s.ReadInt32();
            // A positive step is needed by the pose loop below, which could otherwise never end,
            // and by the division in Draw.
            if (StepSizeMs <= 0)
                throw new InvalidDataException("Step size in kinematics file must be positive");
            s.ReadMandatoryString("StartTimeMs");
            StartMs = s.ReadInt32();
            s.ReadMandatoryString("EndTimeMs");
            EndTimeMs = s.ReadInt32();

            // Poses are read one per moving body per step, interleaved body by body, and the end
            // time is inclusive. Example: start 0, end 100 and step 10 give 11 poses for every
            // body. Static bodies get no poses.
            for (int i = StartMs; i <= EndTimeMs; i += StepSizeMs)
            {
                foreach (CKinBody b in m_aKinBodies)
                    b.ReadNextStatus(s);
            }

            CurrentTimeMs = 0;
            //Optionally check if collision detected 
            try
            {
                // The collision block is optional. If reading its tag throws, loading ends here
                // and m_aCollisions stays null.
                s.ReadMandatoryString("Collisions");
            }
            catch
            {
                return;
            }

            int iCntCollisions = s.ReadInt32();
            m_aCollisions = new CCollision[iCntCollisions];
            for (int c = 0; c < iCntCollisions; c++)
            {
                m_aCollisions[c] = new CCollision();
                m_aCollisions[c].ulTimeMs = s.ReadUInt32();

                int iCntCollPoints = s.ReadInt32();
                m_aCollisions[c].m_aPoints = new CPoint[iCntCollPoints];
                for (int d = 0; d < iCntCollPoints; d++)
                {
                    m_aCollisions[c].m_aPoints[d] = new CPoint();
                    m_aCollisions[c].m_aPoints[d].Read(s);
                }
            }
        }

        internal void Draw(OpenGL gl, uint iElapsedMsec, bool bDrawEdges, int iLineWidth)
        {
            if (m_aKinBodies != null)
            {
                // The step comes from integer division and wraps by the first body's pose count.
                // Example: step 10, 11 poses and 125 ms elapsed give index 12, which wraps to 1,
                // so CurrentTimeMs becomes 10.
                uint iCurIndex = iElapsedMsec / (uint)StepSizeMs;
                if (m_aKinBodies.GetLength(0) > 0)
                {
                    iCurIndex %= (uint)m_aKinBodies[0].CountStatus;
                    CurrentTimeMs = iCurIndex * ((uint)StepSizeMs);
                }
                foreach(CKinBody b in m_aKinBodies)
                    b.Draw(gl, iCurIndex, bDrawEdges, iLineWidth);
            }
            if (m_aKinOtherBodies != null)
                foreach (CKinBody b in m_aKinOtherBodies)
                {
                    gl.CallList(b.DisplayListIdentifier);
                    if (bDrawEdges)
                    {
                        gl.LineWidth(iLineWidth);
                        gl.Color(0.3, 0.3, 0.3);
                        gl.CallList(b.DisplayListIdentifierEdges);
                    }
                }
            DrawCollisions(gl, CurrentTimeMs);
        }

        private void DrawCollisions(OpenGL gl, uint CurrentTimeMs)
        {
            if (m_aCollisions != null)
                foreach (CCollision cc in m_aCollisions)
                {
                    // A collision is drawn only when its time exactly equals the current step
                    // time, so a time that is not a multiple of the step never shows.
                    if (cc.ulTimeMs == CurrentTimeMs)
                        foreach (CPoint pp in cc.m_aPoints)
                            DrawCollision(gl, pp);
                }
        }

        /// <summary>
        /// Marks a point with three crossed pairs of lines, lying in the planes of constant z, x
        /// and y. Each line reaches LineLengthForCollisionDrawing along both in-plane axes, and the
        /// twelve vertices make six segments.
        /// </summary>
        private void DrawCollision(OpenGL gl, CPoint pnt)
        {
            gl.Color(1.0, 0.0, 0.0);
            gl.Begin(OpenGL.GL_LINES);
            gl.Vertex(pnt.x - LineLengthForCollisionDrawing, pnt.y - LineLengthForCollisionDrawing, pnt.z);
            gl.Vertex(pnt.x + LineLengthForCollisionDrawing, pnt.y + LineLengthForCollisionDrawing, pnt.z);
            gl.Vertex(pnt.x - LineLengthForCollisionDrawing, pnt.y + LineLengthForCollisionDrawing, pnt.z);
            gl.Vertex(pnt.x + LineLengthForCollisionDrawing, pnt.y - LineLengthForCollisionDrawing, pnt.z);
            gl.Vertex(pnt.x, pnt.y - LineLengthForCollisionDrawing, pnt.z - LineLengthForCollisionDrawing);
            gl.Vertex(pnt.x, pnt.y + LineLengthForCollisionDrawing, pnt.z + LineLengthForCollisionDrawing);
            gl.Vertex(pnt.x, pnt.y + LineLengthForCollisionDrawing, pnt.z - LineLengthForCollisionDrawing);
            gl.Vertex(pnt.x, pnt.y - LineLengthForCollisionDrawing, pnt.z + LineLengthForCollisionDrawing);
            gl.Vertex(pnt.x - LineLengthForCollisionDrawing, pnt.y, pnt.z - LineLengthForCollisionDrawing);
            gl.Vertex(pnt.x + LineLengthForCollisionDrawing, pnt.y, pnt.z + LineLengthForCollisionDrawing);
            gl.Vertex(pnt.x - LineLengthForCollisionDrawing, pnt.y, pnt.z + LineLengthForCollisionDrawing);
            gl.Vertex(pnt.x + LineLengthForCollisionDrawing, pnt.y, pnt.z - LineLengthForCollisionDrawing);
            gl.End();
        }

        internal void Box(CBox box)
        {
            // The box is reset first. Mesh nodes are taken as read, without the pose transforms.
            box.Initialize();
            if (m_aKinBodies != null)
                foreach (CKinBody bf in m_aKinBodies)
                    bf.Box(box);
            if (m_aKinOtherBodies != null)
                foreach (CKinBody bf in m_aKinOtherBodies)
                    bf.Box(box);
        }
    }
}
