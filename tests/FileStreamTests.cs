/*
 * Exercises CMyFileStream's reading of tagged strings on byte streams built with KinFile, and
 * CKinStatus's turning of a quaternion into a matrix. Open writes the bytes to a file in Ui.Dir
 * and reopens it for reading, so each check reads a real file.
 */
using System;
using System.IO;
using Xunit;

namespace KinViewer.Tests
{
    public class FileStreamTests
    {
        static CMyFileStream Open(KinFile file)
        {
            string strPath = Path.Combine(Ui.Dir, "tags.bin");
            File.WriteAllBytes(strPath, file.Bytes());
            return new CMyFileStream(strPath, FileMode.Open, FileAccess.Read);
        }

        [Fact]
        public void TaggedStrings_NeedTheMagicByteAndRewindOrNameTheExpectedTags()
        {
            // A tag begins with the byte 243 that KinFile.Tag writes; an int 0 in its place is
            // rejected.
            using (CMyFileStream s = Open(new KinFile().Int(0)))
                Assert.Equal("Corrupt file (string expected)", Assert.ThrowsAny<Exception>(() => s.ReadString()).Message);

            using (CMyFileStream s = Open(new KinFile().Tag("Nodes").Tag("long")))
            {
                // A tag that does not match leaves the stream where it was.
                Assert.False(s.ReadOptionalString("Polygons"));
                Assert.Equal(0, s.Position);
                Assert.True(s.ReadOptionalString("Nodes"));
                // The match consumes the marker, the length byte and the five letters of Nodes: 7
                // bytes.
                Assert.Equal(7, s.Position);
                // The result is the index of the tag found among the candidates, here 1 for long.
                Assert.Equal(1, s.ReadOneOfMandatoryStrings("Short", "long"));
            }

            using (CMyFileStream s = Open(new KinFile().Tag("Floats")))
                Assert.Equal("Corrupt file (Expected one of {StepSize OtherBodyMesh }",
                    Assert.ThrowsAny<Exception>(() => s.ReadOneOfMandatoryStrings("StepSize", "OtherBodyMesh")).Message);
        }

        [Fact]
        public void KinStatus_TurnsTheQuaternionIntoAColumnMajorRotation()
        {
            // 90 degrees about z: x goes to y.
            CKinStatus status = new CKinStatus();
            // With the scalar first, (√½, 0, 0, √½) is cos 45° and sin 45° about z, a 90° turn;
            // read scalar last it would turn about x instead.
            float fHalf = (float)Math.Sqrt(0.5);
            status.m_adQuaternion = new[] { fHalf, 0, 0, fHalf };
            float[] af = new float[16];

            status.ConvertQuaternionToRotMatrix(af);

            // Column-major: the first four values are the image of x, (0, 1, 0), the next four the
            // image of y, (-1, 0, 0).
            Assert.Equal(new float[] { 0, 1, 0, 0, -1, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 }, af, new Near());
        }

        /// <summary>
        /// Compares floats to within 1e-6, since the square roots leave rounding in the matrix.
        /// </summary>
        class Near : System.Collections.Generic.IEqualityComparer<float>
        {
            public bool Equals(float a, float b) { return Math.Abs(a - b) < 1e-6; }
            public int GetHashCode(float f) { return 0; }
        }
    }
}
