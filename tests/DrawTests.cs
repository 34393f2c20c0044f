/*
 * Checks what CKinematic.Draw and CMyOpenGL's view fitting produce, by starting a MainWindow on a
 * test file and reading back OpenGL state or the primitives drawn. Ui.Feedback runs one drawing
 * call and yields its primitives as a kind with numbers, which the tests count or compare between
 * two times. The two drawing tests click the ISO view first, so the whole model is fitted before
 * anything is counted.
 */
using System;
using System.Linq;
using Xunit;

namespace KinViewer.Tests
{
    public class DrawTests
    {
        const uint GL_MODELVIEW_MATRIX = 0x0BA6, GL_PROJECTION_MATRIX = 0x0BA7;

        [Fact]
        public void Job9_CollisionPointsAreDrawnAsStarsAtTheirTime()
        {
            Ui.Run(() =>
            {
                using (MainWindow w = Ui.Start(new KinFile { Collisions = true }))
                {
                    CMyOpenGL gl = Ui.Gl(w);
                    CKinematic kinematic = Ui.Kinematic(w);
                    // Counts only line primitives from one Draw at the given time, so the boxes'
                    // triangles leave the count untouched.
                    Func<uint, int> Lines = uMs => Ui.Feedback(gl, () => kinematic.Draw(gl, uMs, false, 1)).Count(kv => kv.Key == "line");
                    Ui.Item(w, "toolStripButtonISO").PerformClick();

                    // KinFile puts one collision point at 500 ms and two at 1000 ms, so six lines
                    // per point give 6 and 12; at 400 ms there is no collision and so no star.
                    Assert.Equal(6, Lines(500));
                    Assert.Equal(12, Lines(1000));
                    Assert.Equal(0, Lines(400));
                }
            });
        }

        [Fact]
        public void Job10_StaticBodiesAreDrawnWithoutMoving()
        {
            Ui.Run(() =>
            {
                using (MainWindow w = Ui.Start(new KinFile { Other = true }))
                {
                    CMyOpenGL gl = Ui.Gl(w);
                    CKinematic kinematic = Ui.Kinematic(w);
                    // Turns each polygon's numbers into one text rounded to two decimals, so a
                    // polygon that did not move gives the same text at both times.
                    Func<uint, string[]> Polygons = uMs => Ui.Feedback(gl, () => kinematic.Draw(gl, uMs, false, 1))
                        .Where(kv => kv.Key == "polygon").Select(kv => string.Join(" ", kv.Value.Select(f => f.ToString("F2")))).ToArray();
                    Ui.Item(w, "toolStripButtonISO").PerformClick();

                    // At 3000 ms, step 30 of 100 ms, the second box has moved by (30, 60, 0); the
                    // first box stays at the origin and the static box has no statuses.
                    string[] astrStart = Polygons(0), astrLater = Polygons(3000);

                    // Each box is 12 triangles drawn from both sides; only the second box moves.
                    Assert.Equal(72, astrStart.Length);
                    // 72 is 3 boxes × 24 polygons, and 48 is 2 × 24 from the two boxes that stay
                    // put.
                    Assert.Equal(48, astrStart.Count(astrLater.Contains));
                }
            });
        }

        [Fact]
        public void FitPartsInView_RadiusFromTheBoxAndViewVolumeFromTheWindow()
        {
            Ui.Run(() =>
            {
                using (MainWindow w = Ui.Start(new KinFile()))
                {
                    CMyOpenGL gl = Ui.Gl(w);
                    // Reading the first argument of Add as the axis, this box is the single point
                    // (1, 2, 3); its diagonal is zero, yet the fitted radius is 1.
                    CBox box = new CBox();
                    box.Initialize();
                    box.Add(0, 1);
                    box.Add(1, 2);
                    box.Add(2, 3);
                    gl.FitPartsInView(box, w);
                    Assert.Equal(1.0, gl.SphereRad);

                    // The box now spans x 1 to 4, y 2 to 6 and z 3, so its diagonal is √(9 + 16) =
                    // 5 and the radius 5 / 1.6 = 3.125, the same diagonal-over-1.6 rule
                    // MainWindowTests expects.
                    box.Add(0, 4);
                    box.Add(1, 6);
                    gl.FitPartsInView(box, w);
                    Assert.Equal(3.125, gl.SphereRad, 9);
                    // The second fit moves the new centre (2.5, 4, 3) to the origin, not the sum of both.
                    double[] adModel = Ui.GlGet(gl, GL_MODELVIEW_MATRIX);
                    // OpenGL matrices are column-major, so row i maps the centre as entries i, 4 +
                    // i and 8 + i weighted by x, y, z plus the translation at 12 + i; each row
                    // must give zero.
                    for (int i = 0; i < 3; i++)
                        Assert.Equal(0, adModel[i] * 2.5 + adModel[4 + i] * 4 + adModel[8 + i] * 3 + adModel[12 + i], 5);

                    w.Size = new System.Drawing.Size(800, 400);
                    double dShort = Math.Min(w.Width, w.Height);
                    // A radius of 10000 makes fifty radii 500000, well over the limit of 100000,
                    // so the cap is what is checked.
                    gl.SphereRad = 10000;
                    gl.ScaleFactor = 2;
                    gl.SetViewVolume(w);
                    // For an orthographic projection ad[0] and ad[5] are 1 over the half width and
                    // half height and ad[10] is -2 over the depth range; at 800 × 400 the half
                    // width is 10000 × 2 × 800 / 400 = 40000.
                    double[] ad = Ui.GlGet(gl, GL_PROJECTION_MATRIX);

                    // Half widths are radius times scale times side over shorter side; depth is fifty
                    // radii, but no more than 100000.
                    Assert.Equal(1.0, ad[0] * w.Width * 20000 / dShort, 5);
                    Assert.Equal(1.0, ad[5] * w.Height * 20000 / dShort, 5);
                    // -ad[10] × 100000 = 1 means a depth range of 200000, twice the cap.
                    Assert.Equal(1.0, -ad[10] * 100000, 5);
                }
            });
        }
    }
}
