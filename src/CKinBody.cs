/*
 * Holds one moving body: its mesh parts, two display lists compiled from them (filled triangles
 * and edge lines), and a list of poses, one per time step. Read needs a live OpenGL context
 * because it compiles both lists right after parsing. ReadNextStatus is then called once per step,
 * and Draw picks a pose by index and replays the lists under that pose's transform.
 */
using SharpGL;
using System.Collections.Generic;
using System.IO;

namespace KinViewer
{
    class CKinBody
    {
        CMegaBody[] m_aMegaBodies;
        internal int CountStatus { get { return m_lstStatus.Count; } }
        internal uint DisplayListIdentifier { get; set; }
        internal uint DisplayListIdentifierEdges { get; set; }
        /// <summary>
        /// Poses in file order. Entry 0 is the reference pose that every drawn pose is transformed
        /// against.
        /// </summary>
        List<CKinStatus> m_lstStatus = new List<CKinStatus>();

        internal CKinBody(uint uDisplayListIdentifier, uint uDisplayListIdentifierEdges)
        {
            this.DisplayListIdentifier = uDisplayListIdentifier;
            this.DisplayListIdentifierEdges = uDisplayListIdentifierEdges;
        }
        /*--------------------------------------------------------------------------------
         * Read and interpret data from file
         * Build the display list for visualizing the body
         *-------------------------------------------------------------------------------*
         *  Input: s              -  File stream to read from
         *         gl             -  OpenGL context for the display lists
         *-------------------------------------------------------------------------------*/
        internal void Read(CMyFileStream s, OpenGL gl)
        {
            // Expected layout: the KinBodyMesh tag, a 32-bit part count, the Floats tag, then the
            // data of each part.
            s.ReadMandatoryString("KinBodyMesh");

            int iCntBodies = s.ReadInt32();

            s.ReadMandatoryString("Floats");
            m_aMegaBodies = new CMegaBody[iCntBodies];

            for (uint i = 0; i < m_aMegaBodies.GetLength(0); i++)
            {
                m_aMegaBodies[i] = new CMegaBody();
                m_aMegaBodies[i].Read(s);
            }
            MakeDisplayList(gl);
        }

        internal void Draw(OpenGL gl, uint iIndex, bool bShowEdges, int iLineWidth)
        {
            // The index wraps around the pose count, so at least one pose must have been read
            // first. Example: with 11 poses, index 12 draws pose 1.
            iIndex %= (uint)m_lstStatus.Count;
            gl.MatrixMode(OpenGL.GL_MODELVIEW);
            // Pushing and popping the matrix keeps this pose from affecting the next body drawn.
            gl.PushMatrix();
            m_lstStatus[(int)iIndex].ApplyTransformation(gl, m_lstStatus[0]);
            gl.CallList(this.DisplayListIdentifier);
            if (bShowEdges)
            {
                gl.LineWidth(iLineWidth);
                gl.Color(0.3, 0.3, 0.3);
                gl.CallList(DisplayListIdentifierEdges);
            }
            gl.PopMatrix();
        }

        /*--------------------------------------------------------------------------------
         * Extend bounding box according to this body
         *-------------------------------------------------------------------------------*
         * Input: box    - Box to be extended by the nodes of that object
         * Return:
         *     None
         *--------------------------------------------------------------------------------*/
        internal void Box(CBox box)
        {
            foreach (CMegaBody megaBody in m_aMegaBodies)
                megaBody.Box(box);
        }

        internal void ReadNextStatus(CMyFileStream s)
        {
            CKinStatus status = new CKinStatus();
            status.Read(s);
            m_lstStatus.Add(status);
        }

        /// <summary>
        /// The list ids come from the constructor. GL_COMPILE stores the commands without drawing
        /// them now.
        /// </summary>
        private void MakeDisplayList(OpenGL gl)
        {
            gl.NewList(this.DisplayListIdentifier, OpenGL.GL_COMPILE);
            foreach (CMegaBody megaBody in m_aMegaBodies)
                megaBody.AddToDisplayList(gl);
            gl.EndList();

            gl.NewList(this.DisplayListIdentifierEdges, OpenGL.GL_COMPILE);
            foreach (CMegaBody megaBody in m_aMegaBodies)
                megaBody.AddToEdgeDisplayList(gl);
            gl.EndList();
        }

        /// <summary>
        /// Only the first part is checked, so the body counts as having edges when its first part
        /// was read as FacesWithEdges.
        /// </summary>
        public bool FacesHaveEdges
        {
            get { return (m_aMegaBodies != null) && (m_aMegaBodies.Length > 0) && m_aMegaBodies[0].FacesHaveEdges; }
        }
    }
}
