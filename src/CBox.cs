/*
 * Tracks an axis-aligned bounding box as a minimum and a maximum per axis, with index 0, 1 and 2
 * meaning x, y and z. Callers reset it with Initialize, widen it with Add for each coordinate, and
 * check Valid before using the extents.
 */
namespace KinViewer
{
    class CBox
    {
        double[] m_adMin = new double[3];
        double[] m_adMax = new double[3];

        internal double XMin
        {
            get { return m_adMin[0]; }
            set { m_adMin[0] = value; }
        }
        internal double YMin
        {
            get { return m_adMin[1]; }
            set { m_adMin[1] = value; }
        }
        internal double ZMin
        {
            get { return m_adMin[2]; }
            set { m_adMin[2] = value; }
        }
        internal double XMax
        {
            get { return m_adMax[0]; }
            set { m_adMax[0] = value; }
        }
        internal double YMax
        {
            get { return m_adMax[1]; }
            set { m_adMax[1] = value; }
        }
        internal double ZMax
        {
            get { return m_adMax[2]; }
            set { m_adMax[2] = value; }
        }

        /// <summary>
        /// Min starts very large and max very negative, so the first value added for an axis
        /// becomes both its min and its max.
        /// </summary>
        internal void Initialize()
        {
            for(int c = 0; c < 3; c++)
            {
                m_adMin[c] =  1.0e36;
                m_adMax[c] = -1.0e36;
            }
        }

        internal void Add(int i, double dValue)
        {
            if(dValue < m_adMin[i])
                m_adMin[i] = dValue;
            if(dValue > m_adMax[i])
                m_adMax[i] = dValue;
        }

        /// <summary>
        /// False unless every axis has a strictly positive extent, so both an empty box and a flat
        /// one (for example all z equal) fail.
        /// </summary>
        internal bool Valid()
        {
            for(int c = 0; c < 3; c++)
                if(m_adMin[c] >= m_adMax[c])
                    return false;
            return true;
        }
    }
}
