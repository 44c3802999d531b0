/*
 * Shop item record read from an AMF3 object by direct casts; every key except quantity must be
 * present with the expected type.
 */
using Amf;

public class ItemVO : BaseData
{
	public int id;
	public string name;
	public string description;
	public int price;
	public int level;
	public int quantity;
	
	public ItemVO()
	{
	}
	
	protected override void fillData(Amf3Object data)
	{
		this.id = (int)data["id"];
		this.name = (string)data["name"];
		this.description = (string)data["description"];
		this.price = (int)data["price"];
		this.level = (int)data["level"];
		// When quantity is absent the field keeps its current value.
		if(data["quantity"] != null)
			this.quantity = (int)data["quantity"];
	}
}
