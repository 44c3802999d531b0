using System.Collections.Generic;
using System.IO;
using Amf;
using Xunit;

// The game's value objects filled from AMF3 data that went through the AMF envelope both ways.
public class AmfDataTests
{
	static object RoundTrip(object content)
	{
		MemoryStream stream = new MemoryStream();
		AmfWriter writer = new AmfWriter(stream);
		writer.WriteInt16(3);
		writer.WriteInt16(0);
		writer.WriteInt16(1);
		writer.Write(new AmfBody { Target = "/1/onResult", Response = "", Content = content });
		stream.Position = 0;
		AmfParser parser = new AmfParser(stream);
		parser.ReadInt16();
		parser.ReadInt16();
		parser.ReadInt16();
		return AmfBody.Read(parser).Content;
	}

	static Amf3Object Obj(params object[] pairs)
	{
		Amf3Object o = new Amf3Object();
		for (int i = 0; i < pairs.Length; i += 2)
			o[(string)pairs[i]] = pairs[i + 1];
		return o;
	}

	[Fact]
	public void ItemIsFilledWithOptionalQuantity()
	{
		Amf3Array items = new Amf3Array();
		items.DenseArray.Add(Obj("id", 7, "name", "boost_undo", "description", "Undo", "price", 300, "level", 2, "quantity", 4));
		items.DenseArray.Add(Obj("id", 8, "name", "boost_elf", "description", "Elf", "price", 500, "level", 5));
		Amf3Array back = (Amf3Array)RoundTrip(items);

		ItemVO first = new ItemVO();
		first.FillData(back.DenseArray[0]);
		ItemVO second = new ItemVO();
		second.FillData(back.DenseArray[1]);

		Assert.Equal(("boost_undo", 300, 2, 4), (first.name, first.price, first.level, first.quantity));
		Assert.Equal((8, "boost_elf", 0), (second.id, second.name, second.quantity));
	}
}
