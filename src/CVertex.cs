/*
 * A vertex that adds nothing to CVector's three doubles.
 */
namespace KinViewer
{
    class CVertex : CVector
    {
    }
}
