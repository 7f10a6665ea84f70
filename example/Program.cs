using System;
using System.IO;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.GUI;

/// <summary>
/// Starts the game headless: the scene, the player's city, some frames, then a short account. The city is saved in
/// the folder given as the first argument, else in the user's local application data.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		Scene.Build(args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), CurrentBundle.identifier));
		Console.WriteLine("city: " + (File.Exists(Player.SavePath) ? "loaded from " : "new, saved to ") + Player.SavePath);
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
