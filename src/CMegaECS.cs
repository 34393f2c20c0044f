namespace KinViewer
{
    /// <summary>
    /// Holds a 4x4 coordinate-system matrix as 16 doubles.
    /// </summary>
    class CMegaECS
    {
        internal double[] m_adEcs = new double[16];// the current coordinate system matrix (coordinates system of body) 
    }
}
