/*
 * Reads and writes primitive values, byte arrays and marked strings as raw bytes through the
 * FileStream it extends. Each fixed-size value is copied byte for byte from its own memory, so the
 * file holds the machine's native byte order. The fixed-size writes report failure by returning
 * false, while every read throws when the file ends too early. A string is stored as a marker
 * byte, a one-byte length and one byte per character. ReadOptionalString rewinds Position when the
 * expected string is absent, so callers can probe for optional tags.
 */
using System;
using System.IO;
using System.Text;

namespace KinViewer
{
    public class CMyFileStream : FileStream
    {
        public CMyFileStream(String strFileName, FileMode mode, FileAccess access)
            : base(strFileName, mode, access)
        {
        }

        /// <summary>
        /// Marker byte that must come before each string read by ReadString; any other byte there
        /// makes the read throw.
        /// </summary>
        const byte cm_iStringMagic = 243;

        //	Write functions

        unsafe private Boolean WriteSomething(void* pab, int iCnt)
        {
            Boolean f = true;

            try
            {
                // Copies iCnt bytes from the caller's variable into a managed buffer that
                // FileStream.Write can take; any exception during the write becomes a false return
                // instead of propagating.
                byte[] ab = new byte[iCnt];

                int i;
                for (i = 0; i < iCnt; i++)
                    ab[i] = ((byte*)pab)[i];

                Write(ab, 0, ab.Length);
            }
            catch (System.Exception)
            {
                f = false;
            }

            return f;
        }

        //  Read functions

        unsafe private void ReadSomething(void* pab, int iCnt)
        {
            byte[] ab = new byte[iCnt];
            // Read may return fewer bytes than asked at the end of the file; that case throws
            // below rather than handing back a partly filled value.
            int iCntRead = Read(ab, 0, iCnt);

            int i;
            for (i = 0; i < iCnt; i++)
                ((byte*)pab)[i] = ab[i];

            if (iCntRead < iCnt)
                throw new System.Exception("unexpected EOF");
        }

        unsafe public Boolean WriteInt32(int i)
        {
            // Writes the four bytes of the int in native order, e.g. 1 on a little-endian machine
            // becomes 01 00 00 00.
            return WriteSomething(&i, 4);
        }

        unsafe public int ReadInt32()
        {
            int i = 0;
            ReadSomething(&i, 4);

            return i;
        }

        unsafe public Boolean WriteDouble(double x)
        {
            return WriteSomething(&x, 8);
        }

        unsafe public double ReadDouble()
        {
            double x = 0;
            ReadSomething(&x, 8);

            return x;
        }

        unsafe public float ReadFloat()
        {
            float x = 0;
            ReadSomething(&x, 4);

            return x;
        }

        /// <summary>
        /// A Char is stored as its 16-bit code unit, taking two bytes.
        /// </summary>
        public Boolean WriteChar(Char i)
        {
            return WriteInt16((short)i);
        }

        unsafe public Boolean WriteInt16(short i)
        {
            return WriteSomething(&i, 2);
        }

        public Char ReadChar()
        {
            return (Char)ReadInt16();
        }

        unsafe public short ReadInt16()
        {
            short i = 0;
            ReadSomething(&i, 2);

            return i;
        }

        unsafe public ushort ReadUInt16()
        {
            ushort ui = 0;
            ReadSomething(&ui, 2);

            return ui;
        }

        unsafe public byte ReadUInt8()
        {
            byte ui = 0;
            ReadSomething(&ui, 1);

            return ui;
        }

        public Boolean ReadBool()
        {
            // Booleans take two bytes; any non-zero short reads as true, and WriteBool writes 1 or
            // 0.
            return ReadInt16() != 0;
        }

        public Boolean WriteBool(Boolean bValue)
        {
            return WriteInt16((short)(bValue ? 1 : 0));
        }

        public byte[] ReadByteArray()
        {
            // Reads the Int32 length prefix that WriteByteArray writes, then that many bytes.
            int iCnt = ReadInt32();
            return ReadByteArray(iCnt);
        }

        /// <summary>
        /// Like the other reads, throws when the file ends before all bytes are read.
        /// </summary>
        public byte[] ReadByteArray(int iCntBytes)
        {
            byte[] aBytes = new byte[iCntBytes];

            // A count of zero returns an empty array without touching the stream; a negative count
            // throws at the array allocation.
            if (iCntBytes > 0 && Read(aBytes, 0, iCntBytes) < iCntBytes)
                throw new System.Exception("unexpected EOF");

            return aBytes;
        }

        public void WriteByteArray(byte[] aBytes)
        {
            // Length prefix, then the raw bytes; unlike the fixed-size writes, exceptions from
            // Write are not caught here.
            WriteInt32(aBytes.Length);
            Write(aBytes, 0, aBytes.Length);
        }

        public String ReadString()
        {
            StringBuilder sb = null;
            if (ReadUInt8() != cm_iStringMagic)
            {
                throw new System.Exception("Corrupt file (string expected)");
            }

            byte ui;
            // The length is one byte, so a string holds at most 255 characters, each byte becoming
            // one char; e.g. marker, 3, 'a', 'b', 'c' gives "abc", and a length of 0 gives "".
            if ((ui = ReadUInt8()) > 0)
                for (sb = new StringBuilder(ui); ui-- > 0; sb.Append((char)ReadUInt8()));

            return sb == null ? "" : sb.ToString();
        }

        public void ReadMandatoryString(String strNeeded)
        {
            string str = ReadString();

            // Ordinal, case-sensitive comparison.
            if (strNeeded != str)
            {
                throw new System.Exception(String.Format("Corrupt file (Expected <{0}>)", strNeeded));
            }
        }

        public Boolean ReadOptionalString(String strWanted)
        {
            Boolean f = true;

            // A wrong marker, a different string or an early end of file all land in the catch
            // below, which puts the stream back where this read began.
            long iPos = Position;

            try
            {
                ReadMandatoryString(strWanted);
            }
            catch
            {
                Position = iPos;
                f = false;
            }

            return f;
        }

        public int ReadOneOfMandatoryStrings(params string[] strNeeded)
        {
            string str = ReadString();

            // Returns the index of the first match; on no match the message lists every candidate,
            // each followed by a space.
            for (int i = 0; i < strNeeded.Length; i++)
                if (strNeeded[i] == str)
                    return i;

            StringBuilder sb = new StringBuilder();

            sb.Append("Corrupt file (Expected one of {");
            foreach (string strOne in strNeeded)
            {
                sb.Append(strOne);
                sb.Append(' ');
            }
            sb.Append('}');

            throw new System.Exception(sb.ToString());
        }

        internal uint ReadUInt32()
        {
            // Reinterprets the bits, e.g. an Int32 of -1 comes back as 4294967295.
            return (uint)ReadInt32();
        }
    }
}
