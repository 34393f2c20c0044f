/*
 * Drives a real MainWindow through Ui: Ui.Start opens it on a KinFile, and the tests click tool
 * strip items, call event methods by name, read fields by name and query OpenGL state with
 * Ui.GlGet. The playback tests rely on one slider unit being 50 ms, so a file of N steps of 100 ms
 * has a slider maximum of 2 × (N − 1). View tests read rows of the column-major model matrix and
 * entries of the projection matrix to check direction and fitted size. The X11 and XTest imports
 * hold Ctrl at the X server for the one test that needs a held key, and the registry and ini tests
 * check settings that outlive one window.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;

namespace KinViewer.Tests
{
    public class MainWindowTests
    {
        const uint GL_LIGHTING = 0x0B50, GL_LIGHT0 = 0x4000, GL_COLOR_CLEAR_VALUE = 0x0C22, GL_LINE_WIDTH = 0x0B21;
        const uint GL_MODELVIEW_MATRIX = 0x0BA6, GL_PROJECTION_MATRIX = 0x0BA7, GL_VIEWPORT = 0x0BA2;

        static TrackBar Slider(MainWindow w) { return Ui.Control<TrackBar>(w, "trackBarTime"); }
        static string TimeText(MainWindow w) { return Ui.Item(w, "toolStripButtonTimeText").Text; }
        static void Click(MainWindow w, string strItem) { Ui.Item(w, strItem).PerformClick(); }
        /// <summary>
        /// Calls the paint handler directly with null sender and arguments, so a frame is drawn at
        /// once.
        /// </summary>
        static void Paint(MainWindow w) { Ui.Call(w, "MainWindow_Paint", null, null); }

        /// <summary>
        /// Enter, new text and Leave mimic a user typing in the time box; a frame is painted before
        /// the checks.
        /// </summary>
        static void TypeTime(MainWindow w, string strSeconds)
        {
            ToolStripItem box = Ui.Item(w, "toolStripButtonTimeText");
            Ui.Call(box, "OnEnter", EventArgs.Empty);
            box.Text = strSeconds;
            Ui.Call(box, "OnLeave", EventArgs.Empty);
            Paint(w);
        }

        [Fact]
        public void Job1_StartShowsTheControlsAndSetsUpOpenGL()
        {
            Ui.Run(() =>
            {
                using (MainWindow w = Ui.Start(new KinFile()))
                {
                    Assert.Equal(18, Ui.Control<ToolStrip>(w, "toolStrip1").Items.Count);
                    Assert.Equal("Show edges", Ui.Control<CheckBox>(w, "checkBoxShowEdges").Text);
                    Assert.Equal(1, Ui.Control<NumericUpDown>(w, "numericUpDownWidth").Value);
                    // Reading an enabled capability gives 1.
                    Assert.Equal(1.0, Ui.GlGet(Ui.Gl(w), GL_LIGHTING)[0]);
                    Assert.Equal(1.0, Ui.GlGet(Ui.Gl(w), GL_LIGHT0)[0]);
                    // The clear colour is checked by its green channel against light grey.
                    Assert.Equal(Color.LightGray.G / 255.0, Ui.GlGet(Ui.Gl(w), GL_COLOR_CLEAR_VALUE)[1], 5);
                }
            });
        }

        [Fact]
        public void Job2_LoadSetsSliderAndEdgeControlsAndFitsTheViewOnTheNextTick()
        {
            Ui.Run(() =>
            {
                using (MainWindow w = Ui.Start(new KinFile { Edges = true }))
                {
                    // The second file has 21 steps and no edges: its end of 2000 ms over 50 ms per
                    // slider unit gives 40, and both edge controls turn off.
                    Ui.Call(w, "DisplayFile", new KinFile { Steps = 21 }.Write(Path.Combine(Ui.Dir, "load.mkin")));

                    Assert.Equal(40, Slider(w).Maximum);
                    Assert.False(Ui.Control<CheckBox>(w, "checkBoxShowEdges").Enabled);
                    Assert.False(Ui.Control<NumericUpDown>(w, "numericUpDownWidth").Enabled);
                    // The fit happens after DisplayFile returns, so the test waits until
                    // m_bAutoZoomPending is false.
                    Ui.WaitFor(() => !Ui.Get<bool>(w, "m_bAutoZoomPending"));
                    // Both boxes together span 80 × 30 × 20, so the radius is √7700 / 1.6 ≈ 54.84.
                    Assert.Equal(Math.Sqrt(80 * 80 + 30 * 30 + 20 * 20) / 1.6, Ui.Gl(w).SphereRad, 6);

                    Form dlg = null;
                    // Ui.Dialogs runs the click and hands each dialog form it opens to the
                    // callback; the FileDialog is held in the form's owner field.
                    Ui.Dialogs(w, () => Click(w, "toolStripButtonLoad"), d => { dlg = d; d.Close(); });
                    FileDialog open = Ui.Get<FileDialog>(dlg, "owner");
                    Assert.EndsWith("(*.mkin)|*.mkin", open.Filter);
                    // The file just loaded lies in Ui.Dir, the folder the dialog is expected to
                    // open in.
                    Assert.Equal(Ui.Dir, open.InitialDirectory);
                }
            });
        }

        [Fact]
        public void Job3_LoadsTheFileNamedOnTheCommandLine()
        {
            Ui.Run(() =>
            {
                using (MainWindow w = Ui.Start(new KinFile { Steps = 11, Edges = true }))
                {
                    // 11 steps end at 1000 ms, 20 slider units of 50 ms; the file has edges, so
                    // the checkbox is enabled.
                    Assert.Equal(1000, Ui.Kinematic(w).EndTimeMs);
                    Assert.Equal(20, Slider(w).Maximum);
                    Assert.True(Ui.Control<CheckBox>(w, "checkBoxShowEdges").Enabled);
                }
            });
        }

        [Fact]
        public void Job4_LoadsADroppedPathAndRefusesOtherData()
        {
            Ui.Run(() =>
            {
                using (MainWindow w = Ui.Start(new KinFile()))
                {
                    // A FileDrop list is refused: Effect stays None.
                    DragEventArgs files = new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { "a.mkin" }), 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
                    Ui.Call(w, "OnDragOver", files);
                    Assert.Equal(DragDropEffects.None, files.Effect);

                    string strPath = new KinFile { Steps = 6 }.Write(Path.Combine(Ui.Dir, "drop.mkin"));
                    // Text holding the path is accepted with Copy, and dropping it loads the file:
                    // 6 steps end at 500 ms, slider maximum 10.
                    DragEventArgs text = new DragEventArgs(new DataObject(strPath), 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
                    Ui.Call(w, "OnDragOver", text);
                    Assert.Equal(DragDropEffects.Copy, text.Effect);
                    Ui.Call(w, "OnDragDrop", text);

                    Assert.Equal(500, Ui.Kinematic(w).EndTimeMs);
                    Assert.Equal(10, Slider(w).Maximum);
                }
            });
        }

        [Fact]
        public void Job5_ABadFileShowsItsErrorAndNothingIsDrawn()
        {
            Ui.Run(() =>
            {
                using (MainWindow w = Ui.Start(new KinFile()))
                {
                    // Step size 0 makes this load fail after a good file is already shown.
                    string strPath = new KinFile { StepSizeMs = 0 }.Write(Path.Combine(Ui.Dir, "bad.mkin"));

                    var lstTexts = Ui.Dialogs(w, () => Ui.Call(w, "DisplayFile", strPath), d => d.Close());

                    Assert.Contains("Step size in kinematics file must be positive", Assert.Single(lstTexts));
                    // The failed load drops the earlier kinematics too, so a paint yields no
                    // primitives at all.
                    Assert.Null(Ui.Kinematic(w));
                    Assert.Empty(Ui.Feedback(Ui.Gl(w), () => Paint(w)));
                }
            });
        }

        [Fact]
        public void Job6_PlaybackButtonsSetTheModeAndTimeWrapsRound()
        {
            Ui.Run(() =>
            {
                using (MainWindow w = Ui.Start(new KinFile()))
                {
                    Click(w, "toolStripButtonPlay");
                    Assert.Equal("Play", Ui.Status(w));
                    Paint(w);
                    // The slider shows the current time divided by 50.
                    Assert.Equal((int)Ui.Kinematic(w).CurrentTimeMs / 50, Slider(w).Value);

                    Click(w, "toolStripButtonReverse");
                    Assert.Equal("Reverse", Ui.Status(w));
                    Click(w, "toolStripButtonPause");
                    Assert.Equal("Pause", Ui.Status(w));

                    // A typed time past the last status at 3.9 s is held at the end of the slider.
                    TypeTime(w, "4.5");
                    // 4.5 s is 4500 ms, past 3900, so the time is held at 3900 and the slider at
                    // 78, its maximum.
                    Assert.Equal(3900u, Ui.Kinematic(w).CurrentTimeMs);
                    Assert.Equal(Slider(w).Maximum, Slider(w).Value);
                    // Playing on past the end starts over.
                    Ui.Kinematic(w).Draw(Ui.Gl(w), 4500, false, 1);
                    // Drawing at 4500 ms gives 500, that is 4500 less 4000, the length of 40 steps
                    // of 100 ms.
                    Assert.Equal(500u, Ui.Kinematic(w).CurrentTimeMs);

                    Click(w, "toolStripButtonStop");
                    Assert.Equal("Stop", Ui.Status(w));
                    Paint(w);
                    // After Stop and a paint the time is 0, and the time text has no leading zero.
                    Assert.Equal(0u, Ui.Kinematic(w).CurrentTimeMs);
                    Assert.Equal(".00", TimeText(w));
                }
            });
        }

        [Fact]
        public void FastForwardAndRewind_DoubleOnRepeatedClicks()
        {
            Ui.Run(() =>
            {
                using (MainWindow w = Ui.Start(new KinFile()))
                {
                    // Each further Fast forward click doubles the multiplier, from 1 to 2, 4 and
                    // 8.
                    foreach (int iExpected in new[] { 2, 4, 8 })
                    {
                        Click(w, "toolStripButtonFastForward");
                        Assert.Equal(iExpected, Ui.Get<int>(w, "m_iSpeedMultiplier"));
                    }
                    // Switching to Rewind starts again from 1, so its first click gives 2, not 16.
                    foreach (int iExpected in new[] { 2, 4 })
                    {
                        Click(w, "toolStripButtonRewind");
                        Assert.Equal(iExpected, Ui.Get<int>(w, "m_iSpeedMultiplier"));
                    }
                    Assert.Equal("Rewind", Ui.Status(w));
                    Click(w, "toolStripButtonPlay");
                    // Play puts the multiplier back to 1.
                    Assert.Equal(1, Ui.Get<int>(w, "m_iSpeedMultiplier"));
                }
            });
        }

        [Fact]
        public void Job7_GrabbingTheSliderPausesAndItSetsTheTime()
        {
            Ui.Run(() =>
            {
                using (MainWindow w = Ui.Start(new KinFile()))
                {
                    Click(w, "toolStripButtonPlay");
                    // Pressing the mouse on the slider pauses playback before any value changes.
                    Ui.Call(Slider(w), "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                    Assert.Equal("Pause", Ui.Status(w));

                    // 30 units × 50 ms = 1500 ms, shown as 1.50 after the paint.
                    Slider(w).Value = 30;
                    Paint(w);

                    Assert.Equal(1500u, Ui.Kinematic(w).CurrentTimeMs);
                    Assert.Equal("1.50", TimeText(w));
                }
            });
        }

        [Fact]
        public void Job8_TypingATimePausesThereAndMovesTheSlider()
        {
            Ui.Run(() =>
            {
                using (MainWindow w = Ui.Start(new KinFile()))
                {
                    Click(w, "toolStripButtonPlay");

                    TypeTime(w, "2.5");

                    Assert.Equal("Pause", Ui.Status(w));
                    Assert.Equal(2500u, Ui.Kinematic(w).CurrentTimeMs);
                    // 2500 ms / 50 gives slider 50.
                    Assert.Equal(50, Slider(w).Value);

                    // A negative time is held at 0.
                    TypeTime(w, "-1");
                    Assert.Equal(0u, Ui.Kinematic(w).CurrentTimeMs);
                    Assert.Equal(0, Slider(w).Value);
                }
            });
        }

        /// <summary>
        /// OpenGL stores matrices column-major, so entries iRow, 4 + iRow and 8 + iRow form row
        /// iRow of the rotation part: the model direction that lands on eye axis iRow (0 right, 1
        /// up, 2 toward the viewer).
        /// </summary>
        static double[] Row(double[] adMatrix, int iRow)
        {
            return new[] { adMatrix[iRow], adMatrix[4 + iRow], adMatrix[8 + iRow] };
        }

        static void AssertNear(double[] adExpected, double[] adActual)
        {
            for (int i = 0; i < adExpected.Length; i++)
                Assert.Equal(adExpected[i], adActual[i], 5);
        }

        [Fact]
        public void Job11_StandardViewsTurnTheModelAndFitIt()
        {
            Ui.Run(() =>
            {
                using (MainWindow w = Ui.Start(new KinFile { Other = true }))
                {
                    // With the static box the model spans 100 × 90 × 30, and the radius is that
                    // diagonal over 1.6.
                    double dRadius = Math.Sqrt(100 * 100 + 90 * 90 + 30 * 30) / 1.6;
                    // The wider side gets proportionally more of the view: width over the shorter
                    // side.
                    double dXFactor = w.Width / (double)Math.Min(w.Width, w.Height);
                    // Per view, the model direction that points to the viewer and the one that is up.
                    var views = new[]
                    {
                        Tuple.Create("toolStripButtonXY", new double[] { 0, 0, 1 }, new double[] { 0, 1, 0 }),
                        Tuple.Create("toolStripButtonZX", new double[] { 0, -1, 0 }, new double[] { 0, 0, 1 }),
                        Tuple.Create("toolStripButtonZY", new double[] { 1, 0, 0 }, new double[] { 0, 0, 1 }),
                        Tuple.Create("toolStripButtonISO", new double[] { -0.5, -0.75, Math.Sqrt(3) / 4 }, new double[] { 0, 0.5, Math.Sqrt(3) / 2 }),
                    };
                    foreach (var view in views)
                    {
                        // Scale is set to 3 before each click, yet the expected projection uses
                        // scale 1, so every view button resets the zoom.
                        Ui.Gl(w).ScaleFactor = 3;
                        Click(w, view.Item1);
                        double[] adModel = Ui.GlGet(Ui.Gl(w), GL_MODELVIEW_MATRIX);
                        AssertNear(view.Item2, Row(adModel, 2));
                        AssertNear(view.Item3, Row(adModel, 1));
                        Assert.Equal(dRadius, Ui.Gl(w).SphereRad, 6);
                        // In the orthographic projection ad[0] is 1 over the half width, radius
                        // times the width factor.
                        Assert.Equal(1 / (dXFactor * dRadius), Ui.GlGet(Ui.Gl(w), GL_PROJECTION_MATRIX)[0], 6);
                    }
                }
            });
        }

        [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(IntPtr pName);
        [DllImport("libX11.so.6")] static extern byte XKeysymToKeycode(IntPtr pDisplay, IntPtr keysym);
        [DllImport("libX11.so.6")] static extern int XSync(IntPtr pDisplay, bool bDiscard);
        [DllImport("libXtst.so.6")] static extern int XTestFakeKeyEvent(IntPtr pDisplay, uint uKeycode, bool bPress, IntPtr delay);

        /// <summary>
        /// Mouse moves go straight to OnMouseMove with the given buttons; each test movement is
        /// measured from the previous move.
        /// </summary>
        static void Move(MainWindow w, MouseButtons button, int x, int y)
        {
            Ui.Call(w, "OnMouseMove", new MouseEventArgs(button, 0, x, y, 0));
        }

        [Fact]
        public void Job12_WheelZoomsMiddleDragRotatesCtrlMiddleZoomsOtherDragsPan()
        {
            Ui.Run(() =>
            {
                using (MainWindow w = Ui.Start(new KinFile()))
                {
                    CMyOpenGL gl = Ui.Gl(w);
                    Click(w, "toolStripButtonXY");

                    Ui.Call(w, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 50, 50, 120));
                    Assert.Equal(1.24, gl.ScaleFactor, 6);
                    Ui.Call(w, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 50, 50, -120));
                    Assert.Equal(1.0, gl.ScaleFactor, 6);

                    // 10 px sideways with the middle button turns 4 degrees about the screen's y axis.
                    Move(w, MouseButtons.None, 100, 100);
                    // The move with no button sets the start point, so this middle-button move is
                    // 10 px: 0.4° per pixel.
                    Move(w, MouseButtons.Middle, 110, 100);
                    AssertNear(new[] { Math.Cos(4 * Math.PI / 180), 0, Math.Sin(4 * Math.PI / 180) }, Row(Ui.GlGet(gl, GL_MODELVIEW_MATRIX), 0));

                    // 10 px to the right with the left button moves the centre 0.05 radii along the screen's x axis.
                    double[] adRight = Row(Ui.GlGet(gl, GL_MODELVIEW_MATRIX), 0);
                    double[] adCentre = { gl.PntCentre.X, gl.PntCentre.Y, gl.PntCentre.Z };
                    // Pan is 0.005 radii per pixel, and the expected centre is the old one minus
                    // that step along the screen's x direction in model space.
                    Move(w, MouseButtons.Left, 120, 100);
                    double dStep = 10 * 0.005 * gl.SphereRad;
                    AssertNear(adCentre.Select((d, i) => d - dStep * adRight[i]).ToArray(), new[] { gl.PntCentre.X, gl.PntCentre.Y, gl.PntCentre.Z });

                    // MouseEventArgs carries no modifier keys, so Ctrl is pressed at the X server
                    // with the XTest extension and XSync sends the event before the move.
                    IntPtr pDisplay = XOpenDisplay(IntPtr.Zero);
                    uint uControl = XKeysymToKeycode(pDisplay, (IntPtr)0xFFE3 /* XK_Control_L */);
                    XTestFakeKeyEvent(pDisplay, uControl, true, IntPtr.Zero);
                    XSync(pDisplay, false);
                    // Ctrl with the middle button zooms: the move from (120, 100) to (120, 120) is
                    // 20 px down and takes the scale from 1 to 1.1.
                    Move(w, MouseButtons.Middle, 120, 120);
                    // Ctrl is released again so later input is not seen with Ctrl held.
                    XTestFakeKeyEvent(pDisplay, uControl, false, IntPtr.Zero);
                    XSync(pDisplay, false);
                    Assert.Equal(1.1, gl.ScaleFactor, 6);
                }
            });
        }

        [Fact]
        public void Job13_ResizingKeepsTheAspect()
        {
            Ui.Run(() =>
            {
                using (MainWindow w = Ui.Start(new KinFile()))
                {
                    // The resize is handled at once, so viewport and projection are read straight
                    // after.
                    w.Size = new Size(800, 400);
                    double[] adProjection = Ui.GlGet(Ui.Gl(w), GL_PROJECTION_MATRIX);

                    // The viewport starts at 0, 0 and takes the window's width and height.
                    Assert.Equal(new double[] { 0, 0, w.Width, w.Height }, Ui.GlGet(Ui.Gl(w), GL_VIEWPORT).Take(4));
                    // ad[5] / ad[0] is half width over half height, so it equals the window's
                    // aspect, 2 for 800 × 400.
                    Assert.Equal(w.Width / (double)w.Height, adProjection[5] / adProjection[0], 6);
                }
            });
        }

        [Fact]
        public void Job14_EdgesOnOrOffAndTheirWidth()
        {
            Ui.Run(() =>
            {
                using (MainWindow w = Ui.Start(new KinFile { Edges = true }))
                {
                    // Counts line primitives from one full paint.
                    Func<int> Lines = () => Ui.Feedback(Ui.Gl(w), () => Paint(w)).Count(kv => kv.Key == "line");
                    Click(w, "toolStripButtonISO");
                    // Width 5 is read back as the OpenGL line width after the next paint.
                    Ui.Control<NumericUpDown>(w, "numericUpDownWidth").Value = 5;

                    // Per box, the first edge has three lines through its intermediate nodes, the others one.
                    Assert.Equal(12, Lines());
                    Assert.Equal(5.0, Ui.GlGet(Ui.Gl(w), GL_LINE_WIDTH)[0]);
                    Ui.Control<CheckBox>(w, "checkBoxShowEdges").Checked = false;
                    // With Show edges off no lines are drawn at all.
                    Assert.Equal(0, Lines());
                }
            });
        }

        [Fact]
        public void Job15_BackgroundColourIsUsedAtOnceAndSavedWithTheCustomColours()
        {
            Ui.Run(() =>
            {
                using (MainWindow w = Ui.Start(new KinFile()))
                {
                    // The dialog's colour and custom colours are set and its OK button pressed
                    // through the form.
                    Color colour = Color.FromArgb(255, 10, 20, 30);
                    Ui.Dialogs(w, () => Click(w, "toolStripButtonColour"), d =>
                    {
                        ColorDialog dlg = Ui.Get<ColorDialog>(d, "owner");
                        dlg.Color = colour;
                        dlg.CustomColors = new[] { 0x302010, 0x405060 };
                        d.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
                    });

                    // Green 20 / 255 shows the new clear colour takes effect before any reload.
                    Assert.Equal(20 / 255.0, Ui.GlGet(Ui.Gl(w), GL_COLOR_CLEAR_VALUE)[1], 5);
                    // The colour is stored as an ARGB int under BackgroundColour.
                    Assert.Equal(colour.ToArgb(), w.GetRegistryKey().GetValue("BackgroundColour"));

                    int[] aiCustom = null;
                    // Reopening the dialog shows the custom colours kept from the first time.
                    Ui.Dialogs(w, () => Click(w, "toolStripButtonColour"), d => { aiCustom = Ui.Get<ColorDialog>(d, "owner").CustomColors; d.Close(); });
                    Assert.Equal(0x405060, aiCustom[1]);
                }
            });
        }

        [Fact]
        public void Job16_SettingsAreSavedOnCloseAndRestoredAtStart()
        {
            Ui.Run(() =>
            {
                // This window is closed rather than disposed by using, so closing is what saves
                // the settings.
                MainWindow w = Ui.Start(new KinFile { Edges = true });
                Ui.Control<NumericUpDown>(w, "numericUpDownWidth").Value = 7;
                Ui.Control<CheckBox>(w, "checkBoxShowEdges").Checked = false;
                // Navy goes straight into the registry; getting Navy back afterwards shows that
                // closing does not write the background colour over it.
                w.GetRegistryKey().SetValue("BackgroundColour", Color.Navy.ToArgb());
                w.Close();

                // A new window with no file already shows the saved width, edge state and
                // background once constructed.
                using (MainWindow w2 = new MainWindow())
                {
                    Assert.Equal(7, Ui.Control<NumericUpDown>(w2, "numericUpDownWidth").Value);
                    Assert.Equal(7, w2.LineWidth);
                    Assert.False(Ui.Control<CheckBox>(w2, "checkBoxShowEdges").Checked);
                    Assert.False(w2.ShowEdges);
                    Assert.Equal(Color.Navy.B / 255.0, Ui.GlGet(Ui.Gl(w2), GL_COLOR_CLEAR_VALUE)[2], 5);
                }
            });
        }

        [Fact]
        public void Job17_TextsAreTranslatedFromTheIniBesideTheProgram()
        {
            // The ini must sit in the same folder as the program's assembly.
            string strIni = Path.Combine(Path.GetDirectoryName(typeof(MainWindow).Assembly.Location), "KinViewer.ini");
            // Language picks tst; [eng, tst] and [Texts] give translations keyed by the English
            // text, and texts without an entry, like Stop, stay English.
            File.WriteAllText(strIni, "[Settings]\nLanguage=tst\n[eng, tst]\nShow edges=Kanten zeigen\n[Texts]\nPlay=Abspielen\n");
            try
            {
                Ui.Run(() =>
                {
                    using (MainWindow w = Ui.Start(new KinFile()))
                    {
                        Assert.Equal("Kanten zeigen", Ui.Control<CheckBox>(w, "checkBoxShowEdges").Text);
                        Assert.Equal("Abspielen", Ui.Item(w, "toolStripButtonPlay").Text);
                        Assert.Equal("Stop", Ui.Item(w, "toolStripButtonStop").Text);
                    }
                });
            }
            finally
            {
                // The ini is deleted afterwards, since other tests expect English texts.
                File.Delete(strIni);
            }
        }

        [Fact]
        public void Job18_AboutShowsTheTitleAndVersion()
        {
            Ui.Run(() =>
            {
                using (MainWindow w = Ui.Start(new KinFile()))
                {
                    // The About box is the only dialog, and its text holds the window title with
                    // the assembly version on the next line.
                    var lstTexts = Ui.Dialogs(w, () => Click(w, "toolStripButtonAbout"), d => d.Close());

                    Assert.Contains(w.Text + "\n" + typeof(MainWindow).Assembly.GetName().Version, Assert.Single(lstTexts));
                }
            });
        }
    }
}
