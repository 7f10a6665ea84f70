using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mimenia.SDK.GUI
{
	public enum MaterialType
	{
		Grayscale,
		Additive
	}

	/// <summary>
	/// The shared interface materials, one of each type, made on first use.
	/// </summary>
	public static class Materials
	{
		private static readonly Dictionary<MaterialType, Material> materials = new Dictionary<MaterialType, Material>();

		public static Material Get(MaterialType _type)
		{
			Material m;
			if (!materials.TryGetValue(_type, out m) || m == null)
			{
				m = (Material)Activator.CreateInstance(typeof(Material), true);
				m.name = "UI/" + _type;
				materials[_type] = m;
			}
			return m;
		}
	}
}
