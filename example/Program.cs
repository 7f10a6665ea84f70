using System;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.GUI;

/// <summary>
/// Starts the game headless: the scene, the player's city, some frames, then a short account.
/// </summary>
public static class Program
{
	public static void Main()
	{
		Scene.Build();
		Player.Load();
		Scene.Frames(50);
		Player p = Player.Current;
		Console.WriteLine("level: " + p.level);
		Console.WriteLine("storage: " + string.Join(", ", DataManager.items.entries.Cast<ItemData>().Where(d => p.Items.ItemCount(d.id) > 0).Select(d => d.name + " " + p.Items.ItemCount(d.id))));
		Console.WriteLine("entities: " + string.Join(", ", p.Entities.GetEntities().Select(e => e.EntityData.name)));
		Console.WriteLine("open windows: " + string.Join(", ", GUIManager.Instance.GetComponentsInChildren<WindowBase>(true).Where(w => w.IsOpened).Select(w => w.GetType().Name)));
		p.Save();
	}
}
