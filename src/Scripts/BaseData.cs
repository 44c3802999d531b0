/*
 * Base for value objects filled from server payloads. FillData checks whether the input is an AMF3
 * array, an AMF3 object or a JSON object and hands it to the matching protected fillData overload,
 * which subclasses override; any other type throws.
 */
using UnityEngine;
using System;
using System.Reflection;
using Amf;


[System.Serializable]
public class BaseData
{
	public BaseData()
	{
	}
	
	public virtual void FillData(object data)
	{
		if( data is Amf3Array ) {
			fillData((Amf3Array)data);
		} else if ( data is Amf3Object ) {
			fillData((Amf3Object)data);
		} else if ( data is JSONObject ) {
			fillData((JSONObject)data);
		} else {
			throw new Exception("Wrong data type");
		}
	}
	
	protected virtual void fillData(Amf3Array data){}
	
	protected virtual void fillData(Amf3Object data){}
	
	protected virtual void fillData(JSONObject data){}
	
	public void setProperty(string name, object property)
	{
		MemberInfo[] member_info = GetType().GetMember(name);
	}
	
	public BaseData Clone()
	{
		// MemberwiseClone makes a shallow copy, so arrays, lists and dictionaries stay shared with
		// the original.
		return (BaseData)this.MemberwiseClone();
	}
	
	protected T valid<T>(T value)
	{
		if( value == null )
		{
			return default(T);
		}
		return value;
	}
}
