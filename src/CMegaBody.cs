/*
 * Reads one body part from the kinematics file: a colour, a transparency value and a list of
 * faces. Each face has nodes (position plus normal), triangle node indexes and, when flagged, edge
 * records. AddToDisplayList emits two-sided triangles into a display list that the caller is
 * compiling, and AddToEdgeDisplayList emits the edge lines. Box widens a bounding box by every
 * node position.
 */
using SharpGL;
using System.IO;
namespace KinViewer
{
    class CMegaBody
    {
        internal bool FacesHaveEdges { get; set; }
        internal class MeshNodeFloat_t
        {
            internal float[] afPos = new float[3];
            internal float[] afNormal = new float[3];
        }
        /// <summary>
        /// Per face: the nodes, three node indexes per triangle, and the edge records when the part
        /// has edges, otherwise null.
        /// </summary>
        internal struct  DataPerFace_t
        {
            internal MeshNodeFloat_t[] m_aNodes;
            internal int[] m_aIndexes;
            internal CFaceEdge m_FaceEdge;
        }
        DataPerFace_t[] m_aFaceData;
        CMegaECS m_ecs = new CMegaECS();
        uint m_colRGB;
        /// <summary>
        /// Set again for every face from its Short or long tag, and used for both the edge records
        /// and the polygon records of that face.
        /// </summary>
        bool m_bReadShorts = true;
        double m_dTransparency;
        static int sm_iBodyCounter;
        /*--------------------------------------------------------------------------------
            Description: Read in the data for ONE body 
            Parameter: 
                s - file stream to read from
         *--------------------------------------------------------------------------------*/
        internal void Read(CMyFileStream s)
        {
            s.ReadMandatoryString("ColRGB");
            m_colRGB = (uint)s.ReadInt32();
            s.ReadMandatoryString("Transparent");
            m_dTransparency = s.ReadFloat();

            s.ReadMandatoryString("MegaBodyMesh");
            // Index 1 means FacesWithEdges. That adds an edge record count before each face and
            // edge records after its nodes.
            FacesHaveEdges = (s.ReadOneOfMandatoryStrings(new string[] { "Faces", "FacesWithEdges" }) == 1);
            int iCntFaces = s.ReadInt32();
            m_aFaceData = new DataPerFace_t[iCntFaces];
            for (int i = 0; i < iCntFaces; i++)
            {
                // The face start is remembered so the reader can step back when the Nodes tag is
                // not where it is expected.
                long oldPos = s.Position;
                int iCntRecordsEdges = 0;
                if (FacesHaveEdges)
                    iCntRecordsEdges = s.ReadInt32();
                if (!s.ReadOptionalString("Nodes"))
                {
                    // When the tag is missing, reading restarts 16 bytes (four ints) past the face
                    // start. The edge count, when present, is read again from there before Nodes
                    // becomes mandatory.
                    s.Position = oldPos + 4 * System.Runtime.InteropServices.Marshal.SizeOf(typeof(int));
                    if (FacesHaveEdges)
                        iCntRecordsEdges = s.ReadInt32();
                    s.ReadMandatoryString("Nodes");
                }
                int iCntNodes = s.ReadInt32();
                m_aFaceData[i].m_aNodes = new MeshNodeFloat_t[iCntNodes];
                s.ReadMandatoryString("Polygons");
                int iCntPolys = s.ReadInt32();
                // Bounding the count at int.MaxValue / 3 keeps the array size iCntPolys * 3 from
                // overflowing; a negative count is rejected as well.
                if (iCntPolys < 0 || iCntPolys > int.MaxValue / 3)
                    throw new InvalidDataException("Invalid polygon count in kinematics file");
                m_aFaceData[i].m_aIndexes = new int[iCntPolys * 3];

                // Index 0 is Short, meaning this face's edge and polygon records use 16-bit
                // values; otherwise they use 32-bit values.
                m_bReadShorts = s.ReadOneOfMandatoryStrings(new string[]{ "Short", "long" }) == 0;

                for (int j = 0; j < iCntNodes; j++)
                {
                    m_aFaceData[i].m_aNodes[j] = new MeshNodeFloat_t();
                    m_aFaceData[i].m_aNodes[j].afPos[0] = s.ReadFloat();
                    m_aFaceData[i].m_aNodes[j].afPos[1] = s.ReadFloat();
                    m_aFaceData[i].m_aNodes[j].afPos[2] = s.ReadFloat();
                    m_aFaceData[i].m_aNodes[j].afNormal[0] = s.ReadFloat();
                    m_aFaceData[i].m_aNodes[j].afNormal[1] = s.ReadFloat();
                    m_aFaceData[i].m_aNodes[j].afNormal[2] = s.ReadFloat();
                }
                // Edge records sit between the nodes and the polygons in the stream, so they must
                // be read here for the polygon reads to line up.
                if (FacesHaveEdges)
                {
                    m_aFaceData[i].m_FaceEdge = new CFaceEdge();
                    m_aFaceData[i].m_FaceEdge.Read(s, iCntRecordsEdges, m_bReadShorts);
                }

                // Each polygon record carries its own slot number followed by three node indexes,
                // so records may come in any order. A repeated slot overwrites the earlier one,
                // and a slot never named keeps indexes 0, 0, 0. In 16-bit mode the values are read
                // unsigned.
                for (int j = 0; j < iCntPolys; j++)
                {
                    int iIndex;
                    if (m_bReadShorts)
                        iIndex = s.ReadUInt16();
                    else
                        iIndex = s.ReadInt32();
                    // Checking the slot against the polygon count keeps iIndex * 3 + 2 inside the
                    // index array. Checking the node indexes against the node count keeps drawing
                    // inside the node array.
                    CheckIndex(iIndex, iCntPolys);
                    if (m_bReadShorts)
                    {
                        m_aFaceData[i].m_aIndexes[iIndex * 3] = CheckIndex(s.ReadUInt16(), iCntNodes);
                        m_aFaceData[i].m_aIndexes[iIndex * 3 + 1] = CheckIndex(s.ReadUInt16(), iCntNodes);
                        m_aFaceData[i].m_aIndexes[iIndex * 3 + 2] = CheckIndex(s.ReadUInt16(), iCntNodes);
                    }
                    else
                    {
                        m_aFaceData[i].m_aIndexes[iIndex * 3] = CheckIndex(s.ReadInt32(), iCntNodes);
                        m_aFaceData[i].m_aIndexes[iIndex * 3 + 1] = CheckIndex(s.ReadInt32(), iCntNodes);
                        m_aFaceData[i].m_aIndexes[iIndex * 3 + 2] = CheckIndex(s.ReadInt32(), iCntNodes);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the value unchanged when 0 &lt;= value &lt; count and throws
        /// InvalidDataException otherwise, so a count of zero rejects every index.
        /// </summary>
        private static int CheckIndex(int iValue, int iCount)
        {
            if (iValue < 0 || iValue >= iCount)
                throw new InvalidDataException("Index out of range in kinematics file");
            return iValue;
        }

        /*--------------------------------------------------------------------------------
         * Construct the display list for the object of the STL data
         *--------------------------------------------------------------------------------*/
        internal void AddToDisplayList(OpenGL gl)
        {
            gl.Begin(OpenGL.GL_TRIANGLES);
            // Colour is packed with red in the low byte, green in the next and blue in the third;
            // alpha is fixed at 0.8. Example: 0x00FF8000 gives red 0, green 128/255 and blue 1.
            gl.Color((float)((m_colRGB & 255) / 255.0), (float)(((m_colRGB >> 8) & 255) / 255.0), (float)(((m_colRGB >> 16) & 255) / 255.0), 0.8f);
            foreach (DataPerFace_t dpf in m_aFaceData)
            {
                for (int h = 0; h < dpf.m_aIndexes.GetLength(0); h += 3)
                {
                    gl.Normal(dpf.m_aNodes[dpf.m_aIndexes[h]].afNormal[0],
                              dpf.m_aNodes[dpf.m_aIndexes[h]].afNormal[1],
                              dpf.m_aNodes[dpf.m_aIndexes[h]].afNormal[2]);
                    gl.Vertex(dpf.m_aNodes[dpf.m_aIndexes[h]].afPos[0],
                              dpf.m_aNodes[dpf.m_aIndexes[h]].afPos[1],
                              dpf.m_aNodes[dpf.m_aIndexes[h]].afPos[2]);
                    gl.Normal(dpf.m_aNodes[dpf.m_aIndexes[h + 1]].afNormal[0],
                              dpf.m_aNodes[dpf.m_aIndexes[h + 1]].afNormal[1],
                              dpf.m_aNodes[dpf.m_aIndexes[h + 1]].afNormal[2]);
                    gl.Vertex(dpf.m_aNodes[dpf.m_aIndexes[h + 1]].afPos[0],
                              dpf.m_aNodes[dpf.m_aIndexes[h + 1]].afPos[1],
                              dpf.m_aNodes[dpf.m_aIndexes[h + 1]].afPos[2]);
                    gl.Normal(dpf.m_aNodes[dpf.m_aIndexes[h + 2]].afNormal[0],
                              dpf.m_aNodes[dpf.m_aIndexes[h + 2]].afNormal[1],
                              dpf.m_aNodes[dpf.m_aIndexes[h + 2]].afNormal[2]);
                    gl.Vertex(dpf.m_aNodes[dpf.m_aIndexes[h + 2]].afPos[0],
                              dpf.m_aNodes[dpf.m_aIndexes[h + 2]].afPos[1],
                              dpf.m_aNodes[dpf.m_aIndexes[h + 2]].afPos[2]);
                    // Each triangle is emitted a second time with the first two corners swapped
                    // and the normals negated, so its back side faces the other way and has its
                    // own lighting. This doubles the vertex count.
                    gl.Normal(-dpf.m_aNodes[dpf.m_aIndexes[h + 1]].afNormal[0],
                              -dpf.m_aNodes[dpf.m_aIndexes[h + 1]].afNormal[1],
                              -dpf.m_aNodes[dpf.m_aIndexes[h + 1]].afNormal[2]);
                    gl.Vertex(dpf.m_aNodes[dpf.m_aIndexes[h + 1]].afPos[0],
                              dpf.m_aNodes[dpf.m_aIndexes[h + 1]].afPos[1],
                              dpf.m_aNodes[dpf.m_aIndexes[h + 1]].afPos[2]);
                    gl.Normal(-dpf.m_aNodes[dpf.m_aIndexes[h]].afNormal[0],
                              -dpf.m_aNodes[dpf.m_aIndexes[h]].afNormal[1],
                              -dpf.m_aNodes[dpf.m_aIndexes[h]].afNormal[2]);
                    gl.Vertex(dpf.m_aNodes[dpf.m_aIndexes[h]].afPos[0],
                              dpf.m_aNodes[dpf.m_aIndexes[h]].afPos[1],
                              dpf.m_aNodes[dpf.m_aIndexes[h]].afPos[2]);
                    gl.Normal(-dpf.m_aNodes[dpf.m_aIndexes[h + 2]].afNormal[0],
                              -dpf.m_aNodes[dpf.m_aIndexes[h + 2]].afNormal[1],
                              -dpf.m_aNodes[dpf.m_aIndexes[h + 2]].afNormal[2]);
                    gl.Vertex(dpf.m_aNodes[dpf.m_aIndexes[h + 2]].afPos[0],
                              dpf.m_aNodes[dpf.m_aIndexes[h + 2]].afPos[1],
                              dpf.m_aNodes[dpf.m_aIndexes[h + 2]].afPos[2]);
                }
            }
            gl.End();
        }

        /// <summary>
        /// Faces without edge records are skipped, so a part read without edges adds nothing to
        /// this list.
        /// </summary>
        internal void AddToEdgeDisplayList(OpenGL gl)
        {
            foreach (DataPerFace_t dpf in m_aFaceData)
            {
                if (dpf.m_FaceEdge != null)
                    dpf.m_FaceEdge.AddToEdgeDisplayList(gl, dpf.m_aNodes);
            }
        }
        /*-------------------------------------------------------------------------------------*
         *Description: Calculate dimensions of bounding box around body.
         *Input:       box -  bounding box to be extended
         *Ouput:       box -  modified bounding box
         *-------------------------------------------------------------------------------------*/
        internal void Box(CBox box)
        {
            foreach (DataPerFace_t f in m_aFaceData)
                foreach (MeshNodeFloat_t n in f.m_aNodes)
                    for (int c = 0; c < 3; c++)
                        box.Add(c, n.afPos[c]);
        }
    }
}
