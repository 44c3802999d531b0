/*
 * Serializes a service.method call into a binary AMF envelope and decodes the reply into an
 * AMFResponse, reporting through successHandler or failHandler. The header comes from
 * addCustomHeader when it was called, otherwise from the process-wide values set by
 * addGlobalHeader. RemoteManager calls parsePostData, posts the bytes, then passes the bytes or
 * the error to parseResponse.
 */
using System.IO;
using UnityEngine;
using Amf;

public class AMFRequest : IRequest
{
	
	
	public event OnResponseDelegate successHandler;
	public event OnResponseDelegate failHandler;

	/// <summary>
	/// Shared by all requests and incremented after each serialization, giving response targets
	/// "/1", "/2" and so on.
	/// </summary>
	protected static int _current = 1;
	
	private static string _gOperation = string.Empty;
	private static bool _gRequired = false;
	private static object _gHeaderData = null;

	public static void addGlobalHeader(string operation, bool required, object data)
	{
		AMFRequest._gOperation = operation;
		AMFRequest._gRequired = required;
		AMFRequest._gHeaderData = data;
	}
	
	private string _cOperation;
	private bool _cRequired;
	private object _cHeaderData;


	private bool _customHeader = false;

	public void addCustomHeader(string operation = "", bool required = false, object data = null)
	{
		_cOperation = operation;
		_cRequired = required;
		_cHeaderData = data;

		_customHeader = true;
		
	}


	private string _service;
	private string _method;
	private object _bodyData;
	private AMFResponse _response;
	/// <summary>
	/// Written as the first 16-bit value of the envelope.
	/// </summary>
	private int _type = 3;

	
	public AMFRequest(string service, string method, object data = null)
	{
		_service = service;
		_method = method;
		_bodyData = data;
	}

	public string service
	{
		set
		{
			_service = value;	
		}
		get
		{
			return _service;
		}
	}

	public string method
	{
		set
		{
			_method = value;	
		}
		get
		{
			return _method;
		}
	}

	public int type
	{
		set
		{
			_type = value;	
		}
		get
		{
			return _type;
		}
	}
	 
	/// <summary>
	/// Returning empty leaves RemoteManager posting to its base url unchanged.
	/// </summary>
	public string prepareURL ()
	{
		return string.Empty;
	}
	
	public bool handleError ()
	{
		return true;
	}


	public AMFResponse response
	{
		set
		{
			_response = value;
		}
		get
		{
			return _response;
		}	
	}

	
	
	/// <summary>
	/// Writes type, a header count of 1, the header, a body count of 1, then the body. Example: the
	/// first request for service "User" and method "login" gets target "User.login" and response
	/// "/1", and _current becomes 2.
	/// </summary>
	public byte[] parsePostData ()
	{
		if (_service == null || _method == null)
		{
			throw new UnityException("Need to define propper caller");
		}

		MemoryStream stream = new MemoryStream();
		AmfWriter writer = new AmfWriter(stream);
		
		AmfHeader amfHeader = new AmfHeader();
		AmfBody amfBody = new AmfBody();

		
		if (_customHeader)
		{
			amfHeader.Name = _cOperation;
			amfHeader.Required = _cRequired;
			amfHeader.Value = _cHeaderData;

		} else {
			amfHeader.Name =  _gOperation;
			amfHeader.Required = _gRequired;
			amfHeader.Value = _gHeaderData;
		}

		amfBody.Target = _service + "." + _method;
		amfBody.Response = "/" + _current;
		amfBody.Content =  _bodyData;

		writer.WriteInt16((short)_type);
		//headers
		writer.WriteInt16(1);
		writer.Write(amfHeader);

		//bodies
		writer.WriteInt16(1);
		writer.Write(amfBody);

		_current++;

		byte[] data = stream.ToArray();
		stream.Close();
		
		return data;
	}
	
	/// <summary>
	/// A transport error goes straight to failHandler. Otherwise the response object is reused or
	/// created and filled; a parse exception passes its message to failHandler, and success passes
	/// the response.
	/// </summary>
	public void parseResponse (byte[] data, string error)
	{
		if (error != null)
		{
			if (failHandler != null)
			{
				failHandler(error);
			}
			return;
		} 

		if (_response == null)
		{
			_response = new AMFResponse();
		}	
	

		try 
		{	
			_response.readData(data);
		}
		catch (System.Exception e) 
		{	
			if (failHandler != null)
			{
				failHandler(e.Message);
			}
			return;
		}
		
		if (successHandler != null)
		{	
			successHandler(_response);
		}
	}
}
