/*
 * Gift record filled from an AMF3 object; only the label, lower-cased, the quantity and the
 * timestamp are read, and the remaining fields keep their defaults here.
 */
using System;
using Amf;

public class GiftVO : BaseData
{
	public string request_id;
	public UserVO sender;
	public string name;
	public string label;
	public string label_long;
	public int quantity;
	public bool accepted;
	public double timestamp;
	public double localTimeCounterFinish;
	public double max_quantity;
	public double cooldown;
	public bool countdown;
	
	public GiftVO()
	{
	}
	
	protected override void fillData(Amf3Object data)
	{
		this.label = (string)data["label"];
		this.label = this.label.ToLower();
		
		// A missing quantity becomes 0 instead of failing the int cast.
		if(data["quantity"] != null)
		{
			this.quantity = (int)data["quantity"];
		}
		else
		{
			this.quantity = 0;
		}
		this.timestamp = Convert.ToDouble(data["timestamp"]);
	}
}
