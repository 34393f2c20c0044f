/*
 * A mutable three-component vector of doubles, X, Y and Z.
 */
using System;

namespace KinViewer
{
    class CVector
    {
        internal System.Double X { get; set; }
        internal System.Double Y { get; set; }
        internal System.Double Z { get; set; }
    }
}
