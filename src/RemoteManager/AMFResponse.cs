/*
 * Decodes an AMF reply: the type, every header (only the last one is kept), then the first body if
 * the count is above zero.
 */
using System.IO;
using Amf;

public class AMFResponse
{
		
	protected AmfHeader _header;
	protected AmfBody _body;

	protected int _type;
	
	public AMFResponse()
	{
		
	} 
	
	public void readData(byte[] data)
	{
		MemoryStream stream = new MemoryStream(data);
		AmfParser reader = new AmfParser(stream);
		
		_type = (int) reader.ReadInt16();
		
		short headersCount = reader.ReadInt16();
		for (int i = 0; i < headersCount; i++) 
		{
			_header = AmfHeader.Read(reader);
		}
	
		short bodyCount = reader.ReadInt16();
		if (bodyCount > 0) 
		{ 
			_body = AmfBody.Read(reader);
		}
		
		stream.Close();
	}
	
	
	public AmfHeader header
	{
		get {return _header;}
	}
	
	public AmfBody body
	{
		get {return _body;}
	}
	
	public int type
	{
		get {return _type;}
	}
}
