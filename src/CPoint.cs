/*
 * A point read from a CMyFileStream as three consecutive 4-byte floats, x, y then z, held as
 * doubles.
 */
using System;

namespace KinViewer
{
    class CPoint
    {
        internal System.Double x { get; set; }
        internal System.Double y { get; set; }
        internal System.Double z { get; set; }
        
        internal void Read(CMyFileStream s)
        {
            x = s.ReadFloat();
            y = s.ReadFloat();
            z = s.ReadFloat();
        }
    }
}
