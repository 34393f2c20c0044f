/*
 * Hosts a WinForms TrackBar as a tool strip item; the attribute lets the designer offer it on tool
 * strips and status strips.
 */
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace KinViewer
{
    [
    ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip | ToolStripItemDesignerAvailability.StatusStrip),
    ]

    //------------------------------------------------------------------------------
    public class CToolStripTrackBar : ToolStripControlHost
    {
        //------------------------------------------------------------------------------
        public CToolStripTrackBar() : base(new TrackBar())
        {
        }
    }
}
