using System.Linq;
using Mimenia.SDK;
using Xunit;

public class StartTests
{
	[Fact]
	public void ExampleSceneLoadsTheStartingCity()
	{
		Player p = TestScene.Load();
		Assert.Same(p, Player.Active);
		Assert.True(p.Loaded);
		// The example city starts with 500 of item 1.
		Assert.Equal(500, p.Items.ItemCount(1));
		// Compares only the first ten entities, in load order.
		Assert.Equal(new[] { "railway", "train1", "train2", "port", "portPlane", "post", "billboard", "farm", "aviary1", "aviary2" },
			p.Entities.GetEntities().Select(e => e.EntityData.name).Take(10));
	}
}
