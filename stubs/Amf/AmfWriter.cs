// Stand-in for the AMF library's writer: AMF0 remoting envelope, values written as AMF3 after the AVM+ marker (no references).
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace Amf
{
	public class AmfWriter
	{
		private Stream _stream;

		public AmfWriter(Stream stream)
		{
			_stream = stream;
		}

		public void WriteByte(int b)
		{
			_stream.WriteByte((byte)b);
		}

		private void WriteBytes(byte[] b)
		{
			_stream.Write(b, 0, b.Length);
		}

		private void WriteBigEndian(byte[] b)
		{
			if (BitConverter.IsLittleEndian) Array.Reverse(b);
			WriteBytes(b);
		}

		public void WriteInt16(short value) { WriteBigEndian(BitConverter.GetBytes(value)); }
		public void WriteInt32(int value) { WriteBigEndian(BitConverter.GetBytes(value)); }
		public void WriteDouble(double value) { WriteBigEndian(BitConverter.GetBytes(value)); }

		// AMF0 UTF-8 string with a 16-bit length (names, targets).
		public void WriteUtf(string s)
		{
			byte[] b = Encoding.UTF8.GetBytes(s ?? string.Empty);
			WriteInt16((short)b.Length);
			WriteBytes(b);
		}

		public void Write(AmfHeader header)
		{
			WriteUtf(header.Name);
			WriteByte(header.Required ? 1 : 0);
			WriteSized(header.Value);
		}

		public void Write(AmfBody body)
		{
			WriteUtf(body.Target);
			WriteUtf(body.Response);
			WriteSized(body.Content);
		}

		private void WriteSized(object value)
		{
			MemoryStream ms = new MemoryStream();
			new AmfWriter(ms).Write(value);
			WriteInt32((int)ms.Length);
			_stream.Write(ms.GetBuffer(), 0, (int)ms.Length);
		}

		// An AMF0 value: the AVM+ marker, then the value in AMF3.
		public void Write(object value)
		{
			WriteByte(0x11);
			WriteAmf3(value);
		}

		private void WriteU29(int v)
		{
			v &= 0x1FFFFFFF;
			if (v < 0x80) {
				WriteByte(v);
			} else if (v < 0x4000) {
				WriteByte((v >> 7) | 0x80); WriteByte(v & 0x7F);
			} else if (v < 0x200000) {
				WriteByte((v >> 14) | 0x80); WriteByte(((v >> 7) & 0x7F) | 0x80); WriteByte(v & 0x7F);
			} else {
				WriteByte((v >> 22) | 0x80); WriteByte(((v >> 15) & 0x7F) | 0x80); WriteByte(((v >> 8) & 0x7F) | 0x80); WriteByte(v & 0xFF);
			}
		}

		private void WriteString3(string s)
		{
			byte[] b = Encoding.UTF8.GetBytes(s ?? string.Empty);
			WriteU29((b.Length << 1) | 1);
			WriteBytes(b);
		}

		/// <summary>
		/// Strings, objects and arrays are always written inline here, with no reference tables. A
		/// value met twice is written twice, and an object graph with a cycle recurses without end.
		/// The AMF3 format lets a writer point back to earlier strings, objects and traits instead.
		/// </summary>
		public void WriteAmf3(object value)
		{
			if (value == null) { WriteByte(0x01); return; }
			if (value is bool) { WriteByte((bool)value ? 0x03 : 0x02); return; }
			if (value is Enum) value = Convert.ToInt64(value);
			if (value is int || value is short || value is byte || value is sbyte || value is ushort || value is uint || value is long || value is ulong) {
				decimal d = Convert.ToDecimal(value);
				if (d >= -0x10000000 && d <= 0x0FFFFFFF) {
					WriteByte(0x04);
					WriteU29((int)d);
				} else {
					WriteByte(0x05);
					WriteDouble((double)d);
				}
				return;
			}
			if (value is double || value is float || value is decimal) { WriteByte(0x05); WriteDouble(Convert.ToDouble(value)); return; }
			if (value is string || value is char) { WriteByte(0x06); WriteString3(value.ToString()); return; }
			if (value is DateTime) {
				WriteByte(0x08); WriteU29(1);
				WriteDouble((((DateTime)value).ToUniversalTime() - DateTime.UnixEpoch).TotalMilliseconds);
				return;
			}
			if (value is byte[]) {
				byte[] b = (byte[])value;
				WriteByte(0x0C); WriteU29((b.Length << 1) | 1); WriteBytes(b);
				return;
			}
			if (value is Amf3Object) {
				Amf3Object o = (Amf3Object)value;
				WriteByte(0x0A);
				WriteU29(0x0B); // inline traits, dynamic, no sealed members
				WriteString3(o.ClassName);
				foreach (var p in o.Properties) { WriteString3(p.Key); WriteAmf3(p.Value); }
				WriteString3(string.Empty);
				return;
			}
			if (value is Amf3Array) {
				Amf3Array a = (Amf3Array)value;
				WriteArray(a.DenseArray, a.AssociativeArray);
				return;
			}
			if (value is IDictionary) { WriteArray(null, (IDictionary)value); return; }
			if (value is IList) { WriteArray((IList)value, null); return; }
			throw new NotSupportedException("AMF3: cannot write " + value.GetType());
		}

		private void WriteArray(IList dense, IDictionary assoc)
		{
			WriteByte(0x09);
			WriteU29(((dense == null ? 0 : dense.Count) << 1) | 1);
			if (assoc != null) {
				foreach (DictionaryEntry e in assoc) { WriteString3(e.Key.ToString()); WriteAmf3(e.Value); }
			}
			WriteString3(string.Empty);
			if (dense != null) {
				foreach (object v in dense) WriteAmf3(v);
			}
		}
	}
}
