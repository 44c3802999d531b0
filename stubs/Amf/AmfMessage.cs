// Stand-in for the AMF library's remoting envelope parts (AMF0 packet header and body), written from AMFRequest/AMFResponse.
namespace Amf
{
	public class AmfHeader
	{
		public string Name = string.Empty;
		public bool Required;
		public object Value;

		public static AmfHeader Read(AmfParser parser)
		{
			AmfHeader h = new AmfHeader();
			h.Name = parser.ReadUtf();
			h.Required = parser.ReadByte() != 0;
			parser.ReadInt32(); // length, may be -1
			h.Value = parser.ReadValue();
			return h;
		}
	}

	public class AmfBody
	{
		public string Target = string.Empty;
		public string Response = string.Empty;
		public object Content;

		public static AmfBody Read(AmfParser parser)
		{
			AmfBody b = new AmfBody();
			b.Target = parser.ReadUtf();
			b.Response = parser.ReadUtf();
			parser.ReadInt32(); // length, may be -1
			b.Content = parser.ReadValue();
			return b;
		}
	}
}
