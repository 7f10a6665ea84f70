using System.Collections.Generic;
using UnityEngine;

namespace Mimenia.SDK.Networking
{
	public enum FileParam
	{
		DESCR,
		ACTION
	}

	/// <summary>
	/// A downloaded banner: its picture and the parameters sent with it.
	/// </summary>
	public class LoadedFile
	{
		public Texture asTexture;
		public readonly Dictionary<FileParam, string> Params = new Dictionary<FileParam, string>();

		public LoadedFile(Texture _texture)
		{
			asTexture = _texture;
		}

		public string GetValue(FileParam _param)
		{
			string value;
			return Params.TryGetValue(_param, out value) ? value : string.Empty;
		}
	}
}
