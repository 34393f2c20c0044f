/*
 * Stores one pose of a body, a position and a quaternion read from the kinematics file, and turns
 * it into the model-view transform used to draw that body's mesh.
 */
using SharpGL;
namespace KinViewer
{
    class CKinStatus
    {
        internal float[] m_adPosition = new float[3];
        /// <summary>
        /// Element 0 is the scalar part and elements 1 to 3 are the vector part, as the matrix
        /// formula uses them.
        /// </summary>
        internal float[] m_adQuaternion = new float[4];
        static float[] sm_adMirrorZ = new float[] {1, 0, 0, 0,
                                                   0, 1, 0, 0,
                                                   0, 0, -1, 0,
                                                   0, 0,  0, 1};

        /// <summary>
        /// Read from (Binary) Kinematics file (Status of one body per call)
        /// </summary>
        /// <param name="s">File with data from where to read</param>
        internal void Read(CMyFileStream s)
        {
            s.ReadMandatoryString("P");
            for (int k = 0; k < 3; k++)
                m_adPosition[k] = s.ReadFloat();
            s.ReadMandatoryString("Q");
            for (int k = 0; k < 4; k++)
                m_adQuaternion[k] = s.ReadFloat();
        }

        /// <summary>
        /// Writes a column-major 4x4 matrix but fills only the 3x3 rotation and element 15, so the
        /// caller's array must start zeroed. Example: quaternion (1,0,0,0) gives the identity. A
        /// non-unit quaternion also scales the result by its squared length.
        /// </summary>
        internal void ConvertQuaternionToRotMatrix(float[] aRotMatrix)
        {
            float f00 = m_adQuaternion[0] * m_adQuaternion[0];
            float f01 = m_adQuaternion[1] * m_adQuaternion[1];
            float f02 = m_adQuaternion[2] * m_adQuaternion[2];
            float f03 = m_adQuaternion[3] * m_adQuaternion[3];

            aRotMatrix[0] = f00 + f01 - f02 - f03;
            aRotMatrix[4] = 2 * m_adQuaternion[1] * m_adQuaternion[2] - 2 * m_adQuaternion[0] * m_adQuaternion[3];
            aRotMatrix[8] = 2 * m_adQuaternion[1] * m_adQuaternion[3] + 2 * m_adQuaternion[0] * m_adQuaternion[2];

            aRotMatrix[1] = 2 * m_adQuaternion[1] * m_adQuaternion[2] + 2 * m_adQuaternion[0] * m_adQuaternion[3];
            aRotMatrix[5] = f00 - f01 + f02 - f03;
            aRotMatrix[9] = 2 * m_adQuaternion[2] * m_adQuaternion[3] - 2 * m_adQuaternion[0] * m_adQuaternion[1];

            aRotMatrix[2] = 2 * m_adQuaternion[1] * m_adQuaternion[3] - 2 * m_adQuaternion[0] * m_adQuaternion[2];
            aRotMatrix[6] = 2 * m_adQuaternion[2] * m_adQuaternion[3] + 2 * m_adQuaternion[0] * m_adQuaternion[1];
            aRotMatrix[10] = f00 - f01 - f02 + f03;

            aRotMatrix[15] = 1.0f;
        }

        /// <summary>
        /// Together the three translations and the rotation map a vertex v to p + R(v - p0), where
        /// p is this position and p0 the start position. The mesh, stored at the start pose, is
        /// rotated about p0 and then moved to p. With p equal to p0 and an identity quaternion,
        /// vertices stay where they were read.
        /// </summary>
        internal void ApplyTransformation(OpenGL gl, CKinStatus kinStatusStart)
        {
            float[] aRotMatrix = new float[16];
            ConvertQuaternionToRotMatrix(aRotMatrix);
            float fPosX = m_adPosition[0] - kinStatusStart.m_adPosition[0];
            float fPosY = m_adPosition[1] - kinStatusStart.m_adPosition[1];
            float fPosZ = m_adPosition[2] - kinStatusStart.m_adPosition[2];
            gl.Translate(m_adPosition[0], m_adPosition[1], m_adPosition[2]);
            gl.MultMatrix(aRotMatrix);
            gl.Translate(-m_adPosition[0], -m_adPosition[1], -m_adPosition[2]);
            gl.Translate(fPosX, fPosY, fPosZ);
        }
    }
}
