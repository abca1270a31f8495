using System.Buffers.Binary;
using System.IO;
using System.Text;

namespace Zensaro.Data.Calvin
{
    /// <summary>
    /// Reads the file header and the generic data header (with its parents) of a Calvin file; numbers are big-endian.
    /// </summary>
    public static class CalvinProcessor
    {
        private const byte Magic = 59;
        private const byte Version = 1;

        /// <summary>
        /// Reads the headers and closes the stream; a stream not of this form throws.
        /// </summary>
        public static void OpenCalvinData(Stream stream, out CalvinData data)
        {
            using (BinaryReader reader = new BinaryReader(stream))
            {
                if (reader.ReadByte() != Magic || reader.ReadByte() != Version)
                {
                    throw new InvalidDataException("The file is not a Calvin data file.");
                }
                ReadInt32(reader); // number of data groups
                ReadInt32(reader); // offset of the first data group
                data = new CalvinData { DataHeader = ReadHeader(reader) };
            }
        }

        static GenericDataHeader ReadHeader(BinaryReader reader)
        {
            ReadBytes(reader, ReadInt32(reader)); // data type
            GenericDataHeader header = new GenericDataHeader
            {
                FileIdentifier = Encoding.Latin1.GetString(ReadBytes(reader, ReadInt32(reader)))
            };
            ReadWString(reader); // creation time
            ReadWString(reader); // locale
            for (int count = ReadInt32(reader); count > 0; count--)
            {
                header.Parameters.Add(new Parameter
                {
                    Name = ReadWString(reader),
                    Value = ReadBytes(reader, ReadInt32(reader)),
                    MimeType = ReadWString(reader)
                });
            }
            for (int count = ReadInt32(reader); count > 0; count--)
            {
                header.ParentDataHeaders.Add(ReadHeader(reader));
            }
            return header;
        }

        static string ReadWString(BinaryReader reader)
        {
            return Encoding.BigEndianUnicode.GetString(ReadBytes(reader, 2 * ReadInt32(reader)));
        }

        static int ReadInt32(BinaryReader reader)
        {
            return BinaryPrimitives.ReadInt32BigEndian(ReadBytes(reader, 4));
        }

        static byte[] ReadBytes(BinaryReader reader, int count)
        {
            byte[] bytes = reader.ReadBytes(count);
            if (bytes.Length != count)
            {
                throw new EndOfStreamException("The Calvin data file ends inside its header.");
            }
            return bytes;
        }
    }
}
