using System.Linq;
using Mimenia.SDK;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
	[Fact]
	public void ExampleSceneLoadsTheStartingCity()
	{
		Scene.Build();
		Player.Load();
		Scene.Frames(5);
		Player p = Player.Current;
		Assert.Same(p, Player.Active);
		Assert.True(p.Loaded);
		Assert.Equal(500, p.Items.ItemCount(1));
		Assert.Contains("railway", p.Entities.GetEntities().Select(e => e.EntityData.name));
		Assert.NotNull(p.Entities.GetEntity<EntityPort>().ViewObject);
	}
}
