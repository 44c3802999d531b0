// Stand-in for the AMF library's reader: AMF0 values (and the AVM+ switch to AMF3), with AMF3 string/object/trait references.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Amf
{
	public class AmfParser
	{
		private class Traits
		{
			public string ClassName;
			public bool Externalizable;
			public bool Dynamic;
			public string[] Members;
		}

		private Stream _stream;
		private List<object> _amf0Refs = new List<object>();
		private List<string> _stringRefs = new List<string>();
		private List<object> _objectRefs = new List<object>();
		private List<Traits> _traitRefs = new List<Traits>();

		public AmfParser(Stream stream)
		{
			_stream = stream;
		}

		public int ReadByte()
		{
			int b = _stream.ReadByte();
			if (b < 0) throw new EndOfStreamException("AMF: unexpected end of data");
			return b;
		}

		private byte[] ReadBytes(int count)
		{
			byte[] b = new byte[count];
			int read = 0;
			while (read < count) {
				int n = _stream.Read(b, read, count - read);
				if (n <= 0) throw new EndOfStreamException("AMF: unexpected end of data");
				read += n;
			}
			return b;
		}

		private byte[] ReadBigEndian(int count)
		{
			byte[] b = ReadBytes(count);
			if (BitConverter.IsLittleEndian) Array.Reverse(b);
			return b;
		}

		public short ReadInt16() { return BitConverter.ToInt16(ReadBigEndian(2), 0); }
		public int ReadInt32() { return BitConverter.ToInt32(ReadBigEndian(4), 0); }
		public double ReadDouble() { return BitConverter.ToDouble(ReadBigEndian(8), 0); }

		public string ReadUtf()
		{
			return Encoding.UTF8.GetString(ReadBytes((ushort)ReadInt16()));
		}

		// An AMF0 value (the AVM+ marker 0x11 switches to AMF3 for that value).
		public object ReadValue()
		{
			int marker = ReadByte();
			switch (marker) {
			case 0x00: return ReadDouble();
			case 0x01: return ReadByte() != 0;
			case 0x02: return ReadUtf();
			case 0x03: return ReadAmf0Object(new Amf3Object());
			case 0x05: case 0x06: return null;
			case 0x07: return _amf0Refs[(ushort)ReadInt16()];
			case 0x08: {
				Amf3Array a = new Amf3Array();
				_amf0Refs.Add(a);
				ReadInt32();
				for (string key = ReadUtf(); key.Length > 0; key = ReadUtf()) a.AssociativeArray[key] = ReadValue();
				ReadByte(); // object-end marker
				return a;
			}
			case 0x0A: {
				Amf3Array a = new Amf3Array();
				_amf0Refs.Add(a);
				int n = ReadInt32();
				for (int i = 0; i < n; i++) a.DenseArray.Add(ReadValue());
				return a;
			}
			case 0x0B: {
				double ms = ReadDouble();
				ReadInt16();
				return DateTime.UnixEpoch.AddMilliseconds(ms);
			}
			case 0x0C: case 0x0F: return Encoding.UTF8.GetString(ReadBytes(ReadInt32()));
			case 0x10: {
				Amf3Object o = new Amf3Object();
				o.ClassName = ReadUtf();
				return ReadAmf0Object(o);
			}
			case 0x11:
				_stringRefs.Clear(); _objectRefs.Clear(); _traitRefs.Clear();
				return ReadAmf3();
			default: throw new NotSupportedException("AMF0: marker " + marker);
			}
		}

		private Amf3Object ReadAmf0Object(Amf3Object o)
		{
			_amf0Refs.Add(o);
			for (string key = ReadUtf(); key.Length > 0; key = ReadUtf()) o[key] = ReadValue();
			ReadByte(); // object-end marker
			return o;
		}

		private int ReadU29()
		{
			int r = 0;
			for (int i = 0; i < 3; i++) {
				int b = ReadByte();
				if (b < 0x80) return (r << 7) | b;
				r = (r << 7) | (b & 0x7F);
			}
			return (r << 8) | ReadByte();
		}

		private string ReadString3()
		{
			int h = ReadU29();
			if ((h & 1) == 0) return _stringRefs[h >> 1];
			int len = h >> 1;
			if (len == 0) return string.Empty;
			string s = Encoding.UTF8.GetString(ReadBytes(len));
			_stringRefs.Add(s);
			return s;
		}

		// An AMF3 value: integers are boxed as int, doubles as double, booleans as bool.
		public object ReadAmf3()
		{
			int marker = ReadByte();
			int h;
			switch (marker) {
			case 0x00: case 0x01: return null;
			case 0x02: return false;
			case 0x03: return true;
			case 0x04: {
				int v = ReadU29();
				return (v & 0x10000000) != 0 ? v - 0x20000000 : v;
			}
			case 0x05: return ReadDouble();
			case 0x06: return ReadString3();
			case 0x07: case 0x0B: {
				h = ReadU29();
				if ((h & 1) == 0) return _objectRefs[h >> 1];
				string x = Encoding.UTF8.GetString(ReadBytes(h >> 1));
				_objectRefs.Add(x);
				return x;
			}
			case 0x08: {
				h = ReadU29();
				if ((h & 1) == 0) return _objectRefs[h >> 1];
				object d = DateTime.UnixEpoch.AddMilliseconds(ReadDouble());
				_objectRefs.Add(d);
				return d;
			}
			case 0x09: {
				h = ReadU29();
				if ((h & 1) == 0) return _objectRefs[h >> 1];
				Amf3Array a = new Amf3Array();
				_objectRefs.Add(a);
				for (string key = ReadString3(); key.Length > 0; key = ReadString3()) a.AssociativeArray[key] = ReadAmf3();
				for (int i = 0, n = h >> 1; i < n; i++) a.DenseArray.Add(ReadAmf3());
				return a;
			}
			case 0x0A: return ReadObject3();
			case 0x0C: {
				h = ReadU29();
				if ((h & 1) == 0) return _objectRefs[h >> 1];
				byte[] b = ReadBytes(h >> 1);
				_objectRefs.Add(b);
				return b;
			}
			default: throw new NotSupportedException("AMF3: marker " + marker);
			}
		}

		private object ReadObject3()
		{
			int h = ReadU29();
			if ((h & 1) == 0) return _objectRefs[h >> 1];
			Traits t;
			if ((h & 2) == 0) {
				t = _traitRefs[h >> 2];
			} else {
				t = new Traits();
				t.Externalizable = (h & 4) != 0;
				t.Dynamic = (h & 8) != 0;
				t.ClassName = ReadString3();
				t.Members = new string[h >> 4];
				for (int i = 0; i < t.Members.Length; i++) t.Members[i] = ReadString3();
				_traitRefs.Add(t);
			}
			Amf3Object o = new Amf3Object();
			o.ClassName = t.ClassName;
			int index = _objectRefs.Count;
			_objectRefs.Add(o);
			// Every externalizable class is read here as one nested AMF3 value, and that value
			// replaces the object, in the reference table as well. In the AMF3 format the payload
			// of an externalizable class is laid out by that class's own code, so this reading
			// matches only classes whose payload is a single value.
			if (t.Externalizable) {
				// flex ArrayCollection / ObjectProxy: the wrapped value stands for the object
				object inner = ReadAmf3();
				_objectRefs[index] = inner;
				return inner;
			}
			foreach (string m in t.Members) o[m] = ReadAmf3();
			if (t.Dynamic) {
				for (string key = ReadString3(); key.Length > 0; key = ReadString3()) o[key] = ReadAmf3();
			}
			return o;
		}
	}
}
