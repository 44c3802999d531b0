/*
 * Round-trips AMF3 values through an AMF envelope and fills the game's value objects from what
 * comes back. RoundTrip writes three Int16 values and one body with AmfWriter, rewinds the stream,
 * and has AmfParser read the same three values before AmfBody.Read, so the reads line up with the
 * writes. Obj builds the AMF3 objects that the bodies carry. The fill tests then check item,
 * level, area and user fields, and the last test reads a request's own post data in the order it
 * is laid out.
 */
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
		// Without rewinding, the parser would start at the end of what was written.
		stream.Position = 0;
		AmfParser parser = new AmfParser(stream);
		parser.ReadInt16();
		parser.ReadInt16();
		parser.ReadInt16();
		return AmfBody.Read(parser).Content;
	}

	/// <summary>
	/// Pairs alternate name and value: Obj("id", 7, "name", "Elf") sets o["id"] = 7 and o["name"] =
	/// "Elf". An odd count fails on pairs[i + 1].
	/// </summary>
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
		// This item has no quantity field, and the test expects quantity 0 for it.
		items.DenseArray.Add(Obj("id", 8, "name", "boost_elf", "description", "Elf", "price", 500, "level", 5));
		Amf3Array back = (Amf3Array)RoundTrip(items);

		ItemVO first = new ItemVO();
		first.FillData(back.DenseArray[0]);
		ItemVO second = new ItemVO();
		second.FillData(back.DenseArray[1]);

		Assert.Equal(("boost_undo", 300, 2, 4), (first.name, first.price, first.level, first.quantity));
		Assert.Equal((8, "boost_elf", 0), (second.id, second.name, second.quantity));
	}

	[Fact]
	public void LevelIsFilledAndItsPropertiesParsed()
	{
		Amf3Array stars = new Amf3Array();
		stars.DenseArray.AddRange(new object[] { 1000, 2000, 3000 });
		string properties = "{\"mode\":\"puzzle\",\"cards_deck\":\"20\",\"i_b_percent\":[\"0\",\"0\",\"0\"],\"i_b_moves\":\"5\",\"i_b_time\":\"10\","
			+ "\"i_b_strength\":[\"1\",\"1\"],\"tasks\":[\"1\"],\"tasks_values\":[\"3\"],"
			+ "\"cards\":[[0,100,50,0,\"false\",\"false\",[],1,\"\"],[1,100,100,0,\"true\",\"true\",[0],2,\"sand\"]]}";
		LevelVO level = new LevelVO();
		level.FillData(RoundTrip(Obj("number", 3, "area", 1, "stars", stars, "properties", properties)));
		// Tasks and cards are asserted only after this call, which follows FillData.
		level.InitLevelData();

		Assert.Equal((3, 1, 3000), (level.number, level.area, level.stars[2]));
		// From tasks ["1"] and tasks_values ["3"], both arrays are expected with a leading 0.
		Assert.Equal(new[] { 0, 1 }, level.tasks);
		Assert.Equal(new[] { 0, 3 }, level.tasks_values);
		Assert.Equal(2, level.cards.Count);
		Assert.Equal(new[] { 0 }, level.cards[1].childs_ids);
		Assert.True(level.cards[1].sand_mode && level.cards[1].face_up && !level.cards[0].activated);
	}

	[Fact]
	public void AreaAndUserAreFilledWithHighScores()
	{
		AreaVO area = new AreaVO();
		area.FillData(RoundTrip(Obj("number", 2, "name", "Jungle", "description", "", "coinPrize", 100, "cashPrize", 0, "owned", true)));
		UserVO user = new UserVO();
		user.FillData(RoundTrip(Obj("userId", "100002", "username", "Anna Smith", "treasures", 1, "overallScore", 9000, "maxLevel", 3, "highScores", "5000-3,4000-2")));

		Assert.Equal((2, "Jungle", 100, true, 0), (area.number, area.name, area.coin_prize, area.owned, area.the_value));
		Assert.Equal(("100002", 3, 9000), (user.user_id, user.max_level, user.overall_score));
		// The second entry of "5000-3,4000-2" is expected to split into score 4000 and 2 stars.
		Assert.Equal((4000, 2), (user.hi_scores[1], user.stars[1]));
	}

	[Fact]
	public void ARequestPostsItsMessageAndNothingAfterIt()
	{
		byte[] data = new AMFRequest("InitService", "game", new Amf3Array()).parsePostData();
		MemoryStream stream = new MemoryStream(data);
		AmfParser parser = new AmfParser(stream);
		// Read in the order the post data is laid out: two Int16 values, a header, one more Int16,
		// then the body.
		parser.ReadInt16();
		parser.ReadInt16();
		AmfHeader.Read(parser);
		parser.ReadInt16();
		Assert.Equal("InitService.game", AmfBody.Read(parser).Target);
		// A position equal to the data length means no bytes follow the body.
		Assert.Equal(data.Length, stream.Position);
	}
}
