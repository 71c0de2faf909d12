using System.Collections.Generic;
using LitJson;
using Xunit;

// What every job rests on: the server's replies as DogProtocol parses them, the data tables DogDatabase loads, the dog's AI tree.
public class FoundationTests
{
	/// <summary>
	/// The reply's fields are read by key path; an absent key throws rather than giving null, and a
	/// string value refuses an int cast.
	/// </summary>
	[Fact]
	public void GetCommandParsesAReplyAndRefusesWhatIsNotThere()
	{
		CmdBase cmd = DogProtocol.GetCommand("{\"status\":1,\"info\":\"no money\",\"data\":{\"pets\":[{\"petId\":7}],\"name\":\"Rex\"}}");
		Assert.Equal(1, cmd.status);
		Assert.Equal("no money", cmd.info);
		Assert.Equal(7, (int)cmd.data["pets"][0]["petId"]);
		Assert.Equal(1, cmd.data["pets"].Count);
		Assert.Throws<KeyNotFoundException>(() => cmd.data["money"]);
		Assert.Throws<System.InvalidCastException>(() => (int)cmd.data["name"]);
	}

	[Fact]
	public void TheTablesLoadAsTheirFilesSay()
	{
		using (Game g = new Game())
		{
			ItemBase food = g.Db.getItemBase(1001);
			Assert.Equal(1, food.type);
			Assert.Equal(100, food.price);
			Assert.Equal("哈士奇", g.Db.DogTypeList[2].typeName);
			Assert.Equal("给狗狗喂一次食物", g.Db.getTaskBase(10010).content);
			// This fails unless the server has seeded users and its own table prices item 1001 at
			// 100, the same as the client table.
			Assert.Equal(100, g.Server.Users.Count > 0 ? DogServer.Tables.Item(1001).Price : 0);
		}
	}
}
