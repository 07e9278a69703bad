// Stand-in for the tabtoy runtime's binary reader: reads the config tables in
// src/Resources/TabtoyDataBaseBin for the generated Deserialize methods in src/DataBase.
//
// The binary format (all numbers little-endian):
//   file    = header, then the table's fields until the end of the file
//   header  = the 6 ASCII bytes "TABTOY", then int32 version 1
//   field   = int32 tag, then the value
//   tag     = (type << 16) | field index; the index is the field's place in its class
//             (SringID 0, Name 1, ...), the type one of:
//               1 int32   4 bytes
//               2 int64   8 bytes
//               5 float   4 bytes IEEE 754
//               6 string  int32 byte count, then that many bytes of UTF-8
//              10 struct  int32 byte count, then that many bytes of the struct's fields
//   list    = the same tag repeated, one field for each element (a table file is one
//             list of row structs: tag 0xA0000 once per row)
// A reader's fields end where its file or its struct ends; ReadTag answers -1 there.
using System.IO;
using System.Text;

namespace tabtoy
{
	public delegate void DeserializeHandler<T>(T ins, DataReader reader);

	public class DataReader
	{
		static readonly byte[] Magic = Encoding.ASCII.GetBytes("TABTOY");
		const int Version = 1;

		BinaryReader reader;
		long end;

		public DataReader(Stream stream)
			: this(new BinaryReader(stream, Encoding.UTF8), stream.Length)
		{
		}

		DataReader(BinaryReader reader, long end)
		{
			this.reader = reader;
			this.end = end;
		}

		/// <summary>
		/// Reads the file header; false when the stream does not start with it.
		/// </summary>
		public bool ReadHeader()
		{
			if (end - reader.BaseStream.Position < Magic.Length + 4)
			{
				return false;
			}
			byte[] magic = reader.ReadBytes(Magic.Length);
			for (int i = 0; i < Magic.Length; i++)
			{
				if (magic[i] != Magic[i])
				{
					return false;
				}
			}
			return reader.ReadInt32() == Version;
		}

		/// <summary>
		/// The next field's tag, or -1 at the end of this file or struct.
		/// </summary>
		public int ReadTag()
		{
			if (reader.BaseStream.Position >= end)
			{
				return -1;
			}
			return reader.ReadInt32();
		}

		public int ReadInt32()
		{
			return reader.ReadInt32();
		}

		public long ReadInt64()
		{
			return reader.ReadInt64();
		}

		public float ReadFloat()
		{
			return reader.ReadSingle();
		}

		public string ReadString()
		{
			return Encoding.UTF8.GetString(reader.ReadBytes(ReadCount()));
		}

		/// <summary>
		/// Reads one struct: a new T filled by the handler from the struct's bytes only.
		/// </summary>
		public T ReadStruct<T>(DeserializeHandler<T> handler) where T : new()
		{
			int count = ReadCount();
			long structEnd = reader.BaseStream.Position + count;
			T ins = new T();
			handler(ins, new DataReader(reader, structEnd));
			reader.BaseStream.Position = structEnd;
			return ins;
		}

		// A byte count that runs past the end of this reader means a broken file.
		int ReadCount()
		{
			int count = reader.ReadInt32();
			if (count < 0 || count > end - reader.BaseStream.Position)
			{
				throw new EndOfStreamException("tabtoy: length " + count + " runs past the data");
			}
			return count;
		}
	}
}
