/*
 * Loads the edge records of one mesh face and emits them as line strips into a display list that
 * the caller is compiling. Each record names a start node, an inclusive run of intermediate nodes
 * and an end node, all as indexes into the node array passed to the drawing method.
 */
using SharpGL;
namespace KinViewer
{
    class CFaceEdge
    {
        OneEdge_t[] m_aEdges;
        class OneEdge_t
        {
            internal int iV0, iI0, iIN, iVE;
        }

        /*--------------------------------------------------------------------------------------
        Description: Read the edge records of one face.
        Parameter: 
            s            -    Open file stream to be read from
            iCntRecords  -    Number of edge records to read
            bReadShorts  -    true if the values are stored as 16 bit integers, false for 32 bit
        --------------------------------------------------------------------------------------*/
        internal void Read(CMyFileStream s, int iCntRecords, bool bReadShorts)
        {
            m_aEdges = new OneEdge_t[iCntRecords];
            for(int c = 0; c < iCntRecords; c++)
            {
                OneEdge_t e = m_aEdges[c] = new OneEdge_t();
                if (bReadShorts)
                {
                    // Each record is four signed values: 8 bytes in 16-bit mode and 16 bytes in
                    // 32-bit mode.
                    e.iV0 = s.ReadInt16();
                    e.iI0 = s.ReadInt16();
                    e.iIN = s.ReadInt16();
                    e.iVE = s.ReadInt16();
                }
                else
                {
                    e.iV0 = s.ReadInt32();
                    e.iI0 = s.ReadInt32();
                    e.iIN = s.ReadInt32();
                    e.iVE = s.ReadInt32();
                    
                }
            }
        }
        internal void AddToEdgeDisplayList(OpenGL gl, CMegaBody.MeshNodeFloat_t[] aMeshNodes)
        {
            foreach(OneEdge_t e in m_aEdges)
            {
                // A record whose start or end node lies outside the node array is skipped
                // entirely.
                if ((e.iV0 < 0) || (e.iV0 >= aMeshNodes.Length) || (e.iVE < 0) || (e.iVE >= aMeshNodes.Length))
                    continue;
                gl.Begin(OpenGL.GL_LINE_STRIP);
                gl.Vertex(aMeshNodes[e.iV0].afPos[0], aMeshNodes[e.iV0].afPos[1], aMeshNodes[e.iV0].afPos[2]);
                // The intermediate run is drawn only when it is a valid ascending range inside the
                // array; otherwise the edge is a single segment. Example: start 0, run 5..7 and
                // end 3 give the strip 0,5,6,7,3, while a run of -1..-1 gives just 0,3.
                if ((e.iI0 >= 0) && (e.iI0 <= e.iIN) && (e.iIN < aMeshNodes.Length))
                {
                    for (int k = e.iI0; k <= e.iIN; k++)
                        gl.Vertex(aMeshNodes[k].afPos[0], aMeshNodes[k].afPos[1], aMeshNodes[k].afPos[2]);
                }
                gl.Vertex(aMeshNodes[e.iVE].afPos[0], aMeshNodes[e.iVE].afPos[1], aMeshNodes[e.iVE].afPos[2]);

                gl.End();
            }
        }
    }
}
