/*
 * Builds test files byte by byte with a BinaryWriter over a memory stream: the chainable Tag, Int
 * and Float calls append raw pieces, and Bytes then appends the whole file after them, so a test
 * can put wrong data in front. The fields are set in object initialisers before Bytes or Write and
 * change how Box and Bytes lay out meshes, index sizes, steps and collisions. Length cuts the
 * finished bytes to give a broken file.
 */
using System;
using System.IO;
using System.Text;

namespace KinViewer.Tests
{
    /// <summary>
    /// Writes kinematics files in the viewer's binary format: two boxes, the second moving one unit
    /// in x and two in y per step, an optional static box and collision points at 500 and 1000 ms. The
    /// first edge of a box runs from node 0 over nodes 4 and 5 to node 1.
    /// </summary>
    class KinFile
    {
        MemoryStream m_ms = new MemoryStream();
        BinaryWriter m_w;

        /// <summary>
        /// Edges adds four edge records per box, Long writes indices as 4-byte ints, Other adds a
        /// third box under OtherBodyMesh, and Collisions adds two collision records.
        /// </summary>
        internal bool Edges, Long, Other, Collisions;
        internal int Steps = 40, StepSizeMs = 100, IndexOffset = 0;
        internal bool JunkBeforeNodes;
        /// <summary>
        /// int.MaxValue leaves the bytes whole; a smaller value cuts them in Bytes.
        /// </summary>
        internal int Length = int.MaxValue;

        internal KinFile()
        {
            m_w = new BinaryWriter(m_ms);
        }

        /// <summary>
        /// A tag is the marker 243, one length byte and the ASCII letters, so names longer than 255
        /// characters do not fit the length byte.
        /// </summary>
        internal KinFile Tag(string str)
        {
            m_w.Write((byte)243);
            m_w.Write((byte)str.Length);
            m_w.Write(Encoding.ASCII.GetBytes(str));
            return this;
        }

        internal KinFile Int(params int[] ai)
        {
            foreach (int i in ai)
                m_w.Write(i);
            return this;
        }

        internal KinFile Float(params float[] af)
        {
            foreach (float f in af)
                m_w.Write(f);
            return this;
        }

        /// <summary>
        /// Each index is a little-endian Int32 when Long is set and an Int16 otherwise.
        /// </summary>
        void Index(params int[] ai)
        {
            foreach (int i in ai)
                if (Long)
                    m_w.Write(i);
                else
                    m_w.Write((short)i);
        }

        void Box(int iColour, float x0, float y0, float z0, float dx, float dy, float dz)
        {
            // Each pair of triangles covers one face of the box, by the node numbers the loop
            // below gives.
            int[,] aiTris = { { 0, 1, 3 }, { 0, 3, 2 }, { 4, 6, 7 }, { 4, 7, 5 }, { 0, 4, 5 }, { 0, 5, 1 },
                              { 2, 3, 7 }, { 2, 7, 6 }, { 0, 2, 6 }, { 0, 6, 4 }, { 1, 5, 7 }, { 1, 7, 3 } };
            // Header of a box: one KinBodyMesh, its colour, transparency 0, then the mesh tag,
            // with FacesWithEdges in place of Faces when edges are wanted.
            Tag("KinBodyMesh").Int(1).Tag("Floats");
            Tag("ColRGB").Int(iColour).Tag("Transparent").Float(0).Tag("MegaBodyMesh");
            Tag(Edges ? "FacesWithEdges" : "Faces").Int(1);
            // The four ints sit between the face count and the edge count, so Nodes no longer
            // follows where it otherwise would.
            if (JunkBeforeNodes)
                Int(7, 7, 7, 7);
            if (Edges)
                Int(4);
            Tag("Nodes").Int(8).Tag("Polygons").Int(12).Tag(Long ? "long" : "Short");
            // A node's index is 4a + 2b + c, so node 0 is the low corner, 4 adds dx, 5 adds dx and
            // dz, and 1 adds dz; each node is six floats, its position then 0, 0, 1.
            for (int a = 0; a < 2; a++)
                for (int b = 0; b < 2; b++)
                    for (int c = 0; c < 2; c++)
                        Float(x0 + a * dx, y0 + b * dy, z0 + c * dz, 0, 0, 1);
            // Four edge records of four indices each; -1 fills unused places, so the first edge
            // runs through two inner nodes and the others go straight between corners.
            if (Edges)
            {
                Index(0, 4, 5, 1);
                Index(1, -1, -1, 3);
                Index(3, -1, -1, 2);
                Index(2, -1, -1, 0);
            }
            // Each polygon record is its number k and three node indices; IndexOffset shifts only
            // the first corner, so 8 moves corners 0 to 4 to 8 to 12, past the last node 7.
            for (int k = 0; k < 12; k++)
                Index(k, aiTris[k, 0] + IndexOffset, aiTris[k, 1], aiTris[k, 2]);
        }

        internal byte[] Bytes()
        {
            // The body count 2 covers the two moving boxes; the static box has its own tag and
            // count.
            Tag("AllKinBodyMesh").Int(2);
            Box(0x0000FF, 0, 0, 0, 40, 30, 20);
            Box(0x00FF00, 60, 0, 0, 20, 20, 20);
            if (Other)
            {
                Tag("OtherBodyMesh").Int(1);
                Box(0xFF0000, 0, -60, -10, 100, 10, 5);
            }
            // EndTimeMs uses a fixed 100 ms per step whatever StepSizeMs is: 40 steps give 3900.
            Tag("StepSize").Int(StepSizeMs).Tag("StartTimeMs").Int(0).Tag("EndTimeMs").Int((Steps - 1) * 100);
            // No statuses are written when StepSizeMs is 0 or below, which is the file LoadTests
            // expects the loader to refuse.
            for (int k = 0; k < (StepSizeMs > 0 ? Steps : 0); k++)
            {
                // Each step holds one P/Q pair per moving box: the first stays at the origin with
                // the identity quaternion, scalar first, the second sits at (k, 2k, 0).
                Tag("P").Float(0, 0, 0).Tag("Q").Float(1, 0, 0, 0);
                Tag("P").Float(k, 2 * k, 0).Tag("Q").Float(1, 0, 0, 0);
            }
            if (Collisions)
            {
                // A collision record is the time in ms, a point count and three floats per point:
                // one point at 500 ms, two at 1000 ms.
                Tag("Collisions").Int(2);
                Int(500, 1).Float(40, 15, 10);
                Int(1000, 2).Float(50, 10, 0, 60, 20, 10);
            }
            // Bytes appends the whole file to the stream each time it runs, so it is called once
            // per KinFile.
            byte[] ab = m_ms.ToArray();
            // Two boxes and the three times take 864 bytes and each step 68 more, so a Length of
            // 2000 ends the file partway through the statuses.
            Array.Resize(ref ab, Math.Min(ab.Length, Length));
            return ab;
        }

        /// <summary>
        /// Returns the path so a test can write and open a file in one expression.
        /// </summary>
        internal string Write(string strPath)
        {
            File.WriteAllBytes(strPath, Bytes());
            return strPath;
        }
    }
}
