namespace KinViewer
{
    /// <summary>
    /// Drawn only when ulTimeMs equals exactly the current frame time in CKinematic.
    /// </summary>
    class CCollision
    {
        internal uint ulTimeMs; //Point in time of the detected collision  
        internal CPoint[] m_aPoints; //For each point between two colliding bodies a seperate CPoint object exists
    }
}
