/*
 * Reads and writes a dBase III table of character fields by handling the whole file as one byte
 * image. The constructor fixes the field list: the caller's list for a new file, or the list
 * parsed from an existing header. ReadAll and Write both lay out records in that order. Write
 * builds the header, descriptors and records in memory and replaces the file in one call; Append
 * reads everything, adds one record and rewrites it all.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace MISAREN.DCOM.DBFile
{
    /// <summary>
    /// dBase III的一个字符型字段
    /// </summary>
    public class DbfField
    {
        public string Name;
        public int Length;

        public DbfField(string _name, int _length)
        {
            Name = _name;
            Length = _length;
        }
    }

    /// <summary>
    /// 一条记录：删除标记和各字段的值(去掉尾部空格)
    /// </summary>
    public class DbfRecord
    {
        public bool Deleted;
        /// <summary>
        /// Keyed by field name; Write treats a missing key as an empty value.
        /// </summary>
        public Dictionary<string, string> Values = new Dictionary<string, string>();

        public string this[string _field]
        {
            get { return Values[_field]; }
            set { Values[_field] = value; }
        }
    }

    /// <summary>
    /// dBase III文件：32字节文件头(版本3、日期、记录数、文件头长度、记录长度)，每个字段32字节的
    /// 字段描述，0x0D结束；每条记录为删除标记(' '或'*')加定长字段，文件以0x1A结束。只有字符型(C)字段，
    /// 文字按GBK编码。
    /// </summary>
    public class DbfFile
    {
        private static readonly Encoding gbk = Encoding.GetEncoding(936);
        private readonly string path;
        private readonly DbfField[] fields;

        /// <summary>
        /// 打开文件，没有时按给定的字段建立空文件；已有文件的字段从文件读取
        /// </summary>
        public DbfFile(string _path, DbfField[] _fields)
        {
            path = _path;
            if (!File.Exists(path))
            {
                // A new file gets a header and no records, so later ReadAll calls find a valid
                // header.
                fields = _fields;
                Write(new List<DbfRecord>());
            }
            else
            {
                // For an existing file the passed fields are ignored; the header decides names and
                // widths.
                fields = readFields(File.ReadAllBytes(path));
            }
        }

        public string FilePath
        {
            get { return path; }
        }

        private int recordLength
        {
            get
            {
                // Starts at 1 for the deletion-flag byte, so fields of 10 and 20 bytes give 31.
                int length = 1;
                foreach (DbfField field in fields) length += field.Length;
                return length;
            }
        }

        private static DbfField[] readFields(byte[] _data)
        {
            int headerLength = BitConverter.ToUInt16(_data, 8);
            List<DbfField> list = new List<DbfField>();
            // Descriptors are 32 bytes each from offset 32; the scan stops at the 0x0D terminator
            // or at the header length read from bytes 8-9.
            for (int offset = 32; offset + 32 <= headerLength && _data[offset] != 0x0D; offset += 32)
            {
                list.Add(new DbfField(Encoding.ASCII.GetString(_data, offset, 11).TrimEnd('\0'), _data[offset + 16]));
            }
            return list.ToArray();
        }

        public List<DbfRecord> ReadAll()
        {
            byte[] data = File.ReadAllBytes(path);
            // The count, header length and record length are read little-endian from the file's
            // own header.
            int count = BitConverter.ToInt32(data, 4);
            int headerLength = BitConverter.ToUInt16(data, 8);
            int length = BitConverter.ToUInt16(data, 10);
            List<DbfRecord> records = new List<DbfRecord>();
            for (int i = 0; i < count; i++)
            {
                // With a 97-byte header and 31-byte records, record 2 starts at byte 159.
                int offset = headerLength + i * length;
                DbfRecord record = new DbfRecord { Deleted = data[offset] == (byte)'*' };
                int position = offset + 1;
                foreach (DbfField field in fields)
                {
                    // Trailing spaces and nulls are removed, so a value that itself ends in spaces
                    // does not read back unchanged.
                    record.Values[field.Name] = gbk.GetString(data, position, field.Length).TrimEnd(' ', '\0');
                    position += field.Length;
                }
                records.Add(record);
            }
            return records;
        }

        /// <summary>
        /// 用给定的记录重写整个文件；过长的值按字段宽度截断
        /// </summary>
        public void Write(List<DbfRecord> _records)
        {
            // A 32-byte header, 32 bytes per descriptor and a 0x0D terminator, so two fields give
            // 97.
            int headerLength = 32 + 32 * fields.Length + 1;
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                DateTime now = DateTime.Now;
                writer.Write((byte)0x03);
                writer.Write((byte)(now.Year - 1900));
                writer.Write((byte)now.Month);
                writer.Write((byte)now.Day);
                writer.Write(_records.Count);
                writer.Write((ushort)headerLength);
                writer.Write((ushort)recordLength);
                writer.Write(new byte[20]);
                foreach (DbfField field in fields)
                {
                    byte[] name = new byte[11];
                    // At most 10 characters are copied, which leaves a null in the 11-byte name
                    // area for readFields to trim.
                    Encoding.ASCII.GetBytes(field.Name, 0, Math.Min(10, field.Name.Length), name, 0);
                    writer.Write(name);
                    writer.Write((byte)'C');
                    writer.Write(new byte[4]);
                    writer.Write((byte)field.Length);
                    writer.Write((byte)0);
                    writer.Write(new byte[14]);
                }
                writer.Write((byte)0x0D);
                foreach (DbfRecord record in _records)
                {
                    writer.Write(record.Deleted ? (byte)'*' : (byte)' ');
                    foreach (DbfField field in fields)
                    {
                        string value;
                        record.Values.TryGetValue(field.Name, out value);
                        byte[] bytes = gbk.GetBytes(value ?? "");
                        byte[] cell = new byte[field.Length];
                        // Each cell is exactly field.Length bytes: shorter values are padded with
                        // spaces and longer ones are cut at the width.
                        for (int i = 0; i < cell.Length; i++) cell[i] = i < bytes.Length ? bytes[i] : (byte)' ';
                        writer.Write(cell);
                    }
                }
                writer.Write((byte)0x1A);
                // The image is built in memory first, so the file is replaced by a single write.
                File.WriteAllBytes(path, stream.ToArray());
            }
        }

        public void Append(DbfRecord _record)
        {
            List<DbfRecord> records = ReadAll();
            records.Add(_record);
            Write(records);
        }
    }
}
