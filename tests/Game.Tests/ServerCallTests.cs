using Amf;
using GameServerStandIn;
using UnityEngine;
using Xunit;

// The game's own AMF request path (AMFRequest, RemoteManager, AMFResponse) against the server stand-in.
public class ServerCallTests
{
	static object Call(RemoteManager remote, string service, string method, Amf3Array args)
	{
		object reply = null;
		AMFRequest request = new AMFRequest(service, method, args);
		request.successHandler += data => reply = ((AMFResponse)data).body.Content;
		request.failHandler += data => reply = "failed: " + data;
		remote.Call(request);
		Engine.Settle();
		return reply;
	}

	[Fact]
	public void StartLevelTakesALifeAndRemoveLifeAnswersTypedLives()
	{
		GameServer server = TestGame.Fresh();
		User user = server.State.Guest("device-1");
		Amf3Object header = new Amf3Object();
		header["userId"] = user.Id;
		header["userType"] = "mobi";
		AMFRequest.addGlobalHeader("data", false, header);
		RemoteManager remote = new GameObject("remote").AddComponent<RemoteManager>();
		remote.url = server.Url + "/gateway.php";

		Amf3Array start = new Amf3Array();
		start.DenseArray.Add(new Amf3Array());
		start.DenseArray.Add(false);
		start.DenseArray.Add(new Amf3Array());
		Assert.IsNotType<string>(Call(remote, "LevelService", "startLevel", start));
		Assert.Equal(4, (int)user.Lives);

		Amf3Array lives = (Amf3Array)Resolver.Resolve(Call(remote, "LiveService", "removeLife", new Amf3Array()), "lives");
		Assert.IsType<double>(lives.AssociativeArray["lives"]);
		Assert.Equal(3.0, System.Math.Floor((double)lives.AssociativeArray["lives"]));
		Assert.Equal(5, (int)lives.AssociativeArray["lifeSlots"]);
	}
}
