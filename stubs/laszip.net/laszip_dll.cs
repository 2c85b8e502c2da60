// Stand-in for laszip.net's laszip_dll: reads the header, variable length records and point records of uncompressed LAS 1.0-1.4 files; compressed (LAZ) files are refused.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace laszip.net
{
    public class laszip_vlr
    {
        public byte[] data;
    }

    public class laszip_header
    {
        public uint number_of_point_records;
        public double max_x, min_x, max_y, min_y, max_z, min_z;
        public ulong extended_number_of_point_records;
        public laszip_vlr[] vlrs;
    }

    public class laszip_point
    {
        public byte classification;
        /// <summary>Red, green and blue (the fourth, near infrared, is not read); zero for point formats without colour.</summary>
        public readonly ushort[] rgb = new ushort[4];
    }

    public class laszip_dll
    {
        public readonly laszip_header header = new laszip_header();
        public readonly laszip_point point = new laszip_point();

        private BinaryReader reader;
        private byte[] record;
        private byte pointFormat;
        private double xScale, yScale, zScale, xOffset, yOffset, zOffset;
        private double x, y, z;

        /// <summary>
        /// Reads the public header block and the variable length records and positions the stream at
        /// the first point record. is_compressed tells whether the points are LAZ compressed, which
        /// this reader refuses with a NotSupportedException.
        /// </summary>
        public int laszip_open_reader(Stream stream, ref bool is_compressed)
        {
            reader = new BinaryReader(stream, Encoding.ASCII, true);
            if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "LASF")
                throw new InvalidDataException("Not a LAS file (the file signature 'LASF' is missing).");
            reader.ReadBytes(20); // file source id, global encoding, project GUID
            reader.ReadByte(); // version major
            byte versionMinor = reader.ReadByte();
            reader.ReadBytes(64 + 4); // system identifier, generating software, creation day and year
            ushort headerSize = reader.ReadUInt16();
            uint offsetToPointData = reader.ReadUInt32();
            uint vlrCount = reader.ReadUInt32();
            pointFormat = reader.ReadByte();
            ushort recordLength = reader.ReadUInt16();
            header.number_of_point_records = reader.ReadUInt32();
            reader.ReadBytes(20); // legacy number of points by return
            xScale = reader.ReadDouble();
            yScale = reader.ReadDouble();
            zScale = reader.ReadDouble();
            xOffset = reader.ReadDouble();
            yOffset = reader.ReadDouble();
            zOffset = reader.ReadDouble();
            header.max_x = reader.ReadDouble();
            header.min_x = reader.ReadDouble();
            header.max_y = reader.ReadDouble();
            header.min_y = reader.ReadDouble();
            header.max_z = reader.ReadDouble();
            header.min_z = reader.ReadDouble();
            if (versionMinor >= 4 && headerSize >= 375)
            {
                reader.ReadBytes(8 + 8 + 4); // start of waveform data, start of first EVLR, number of EVLRs
                header.extended_number_of_point_records = reader.ReadUInt64();
            }

            // LASzip marks compressed point data by setting bit 7 (or 6) of the point format.
            is_compressed = (pointFormat & 0xC0) != 0;
            if (is_compressed)
                throw new NotSupportedException("Compressed LAS files (LAZ) are not supported; decompress the file to LAS first.");

            stream.Seek(headerSize, SeekOrigin.Begin);
            var vlrs = new List<laszip_vlr>();
            for (uint i = 0; i < vlrCount; i++)
            {
                reader.ReadBytes(2 + 16 + 2); // reserved, user id, record id
                ushort length = reader.ReadUInt16();
                reader.ReadBytes(32); // description
                vlrs.Add(new laszip_vlr { data = reader.ReadBytes(length) });
            }
            header.vlrs = vlrs.ToArray();

            stream.Seek(offsetToPointData, SeekOrigin.Begin);
            record = new byte[recordLength];
            return 0;
        }

        /// <summary>
        /// Reads the next point record into point.
        /// </summary>
        public int laszip_read_point()
        {
            if (reader.Read(record, 0, record.Length) != record.Length)
                throw new EndOfStreamException("The LAS file ends before its last point record.");
            var r = record.AsSpan();
            x = BitConverter.ToInt32(r.Slice(0, 4)) * xScale + xOffset;
            y = BitConverter.ToInt32(r.Slice(4, 4)) * yScale + yOffset;
            z = BitConverter.ToInt32(r.Slice(8, 4)) * zScale + zOffset;
            int format = pointFormat;
            // Formats 0-5 keep the class in the low five bits of byte 15, formats 6-10 in byte 16.
            point.classification = format < 6 ? (byte)(r[15] & 0x1F) : r[16];
            int rgbOffset = format switch
            {
                2 => 20,
                3 or 5 => 28,
                7 or 8 or 10 => 30,
                _ => -1
            };
            if (rgbOffset >= 0)
            {
                point.rgb[0] = BitConverter.ToUInt16(r.Slice(rgbOffset, 2));
                point.rgb[1] = BitConverter.ToUInt16(r.Slice(rgbOffset + 2, 2));
                point.rgb[2] = BitConverter.ToUInt16(r.Slice(rgbOffset + 4, 2));
            }
            return 0;
        }

        /// <summary>
        /// The current point's coordinates, scaled and offset as the header says.
        /// </summary>
        public int laszip_get_coordinates(double[] coordinates)
        {
            coordinates[0] = x;
            coordinates[1] = y;
            coordinates[2] = z;
            return 0;
        }

        public int laszip_close_reader()
        {
            reader?.Dispose();
            reader = null;
            return 0;
        }
    }
}
