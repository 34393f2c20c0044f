/*
 * A PictureBox that paints no background before its image and paint events.
 */
using System.Windows.Forms;

namespace KinViewer
{
    class CMyPictureBox : PictureBox
    {
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
    }
}
