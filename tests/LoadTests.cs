/*
 * Loads KinFile output through CKinematic.Load from a file in Ui.Dir and checks what it read: the
 * bounding box, whether edges exist, the times and the collisions, and the error given for each
 * kind of broken file. Load hands in a new OpenGL on which CreateFromWindow is never called.
 */
using System;
using System.IO;
using SharpGL;
using Xunit;

namespace KinViewer.Tests
{
    public class LoadTests
    {
        static CKinematic Load(KinFile file)
        {
            CKinematic kinematic = new CKinematic();
            using (CMyFileStream s = new CMyFileStream(file.Write(Path.Combine(Ui.Dir, "load.mkin")), FileMode.Open, FileAccess.Read))
                kinematic.Load(s, new OpenGL());
            return kinematic;
        }

        static CBox Box(CKinematic kinematic)
        {
            CBox box = new CBox();
            kinematic.Box(box);
            return box;
        }

        [Fact]
        public void Load_ReadsBodiesStaticBodiesStatusesAndCollisions()
        {
            CKinematic kinematic = Load(new KinFile { Edges = true, Other = true, Collisions = true });
            CBox box = Box(kinematic);

            // x runs from 0 to 100 and y from -60 because of the static box, y up to 30 from the
            // first box, z from -10 (static box) to 20.
            Assert.Equal(new double[] { 0, -60, -10, 100, 30, 20 }, new[] { box.XMin, box.YMin, box.ZMin, box.XMax, box.YMax, box.ZMax });
            Assert.True(kinematic.HasEdges);
            Assert.Equal(100, kinematic.StepSizeMs);
            Assert.Equal(0, kinematic.StartMs);
            // 40 steps of 100 ms, less one: 3900.
            Assert.Equal(3900, kinematic.EndTimeMs);
            Assert.Equal(2, kinematic.m_aCollisions.Length);
            // The second record, at 1000 ms, holds (50, 10, 0) and (60, 20, 10); x of its second
            // point is 60.
            Assert.Equal(1000u, kinematic.m_aCollisions[1].ulTimeMs);
            Assert.Equal(60.0, kinematic.m_aCollisions[1].m_aPoints[1].x);
            Assert.False(Load(new KinFile()).HasEdges);
            // Without a Collisions section the array stays null rather than empty.
            Assert.Null(Load(new KinFile()).m_aCollisions);
        }

        [Fact]
        public void MegaBody_ReadsLongIndicesAndSkipsFourIntsWhenNodesIsNotNext()
        {
            // Edges are on in both files; one reads 4-byte indices, the other has four stray ints
            // before Nodes.
            foreach (KinFile file in new[] { new KinFile { Long = true, Edges = true }, new KinFile { JunkBeforeNodes = true, Edges = true } })
            {
                CKinematic kinematic = Load(file);
                Assert.True(kinematic.HasEdges);
                // 80 is the second box's 60 + 20 at rest, although its statuses move it up to 39
                // further in x.
                Assert.Equal(80, Box(kinematic).XMax);
                Assert.Equal(3900, kinematic.EndTimeMs);
            }
        }

        [Fact]
        public void Load_RejectsWrongTagZeroStepIndexOutOfRangeAndCutFile()
        {
            Exception Fails(KinFile file) => Record.Exception(() => Load(file));

            // KinFile puts the Nonsense tag ahead of the whole file, where AllKinBodyMesh is
            // expected.
            Assert.Equal("Corrupt file (Expected <AllKinBodyMesh>)", Fails(new KinFile().Tag("Nonsense")).Message);
            // Step size 0 means no statuses, and the loader refuses the file with
            // InvalidDataException.
            Assert.IsType<InvalidDataException>(Fails(new KinFile { StepSizeMs = 0 }));
            Assert.Equal("Index out of range in kinematics file", Fails(new KinFile { IndexOffset = 8 }).Message);
            // 2000 bytes leave the file cut inside the statuses.
            Assert.Equal("unexpected EOF", Fails(new KinFile { Length = 2000 }).Message);
        }
    }
}
