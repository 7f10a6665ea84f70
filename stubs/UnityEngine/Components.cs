// Stand-in of the Unity engine (camera, renderers, colliders, animation, particles, textures, sprites), not Unity.
// Nothing is drawn or simulated: the components keep the state they are given.
using System;
using System.IO;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public static Camera main { get { return (Camera)Object.FindObjectOfType(typeof(Camera)); } }
	}

	public class SpriteRenderer : Component
	{
		public Sprite sprite;
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
	}

	public struct AnimatorStateInfo
	{
		public float length;
	}

	public class Animator : Behaviour
	{
		/// <summary>Host extra: the last state told to play (Play or CrossFade).</summary>
		public string CurrentState { get; private set; }
		/// <summary>Host extra: the length reported for the current state (there are no clips).</summary>
		public float StateLength = 1f;

		public void Play(string stateName) { CurrentState = stateName; }
		public void CrossFade(string stateName, float transitionDuration) { CurrentState = stateName; }
		public void SetTrigger(string name) { }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { length = StateLength }; }
	}

	public class Animation : Behaviour
	{
		/// <summary>Host extra: the clip playing, null when stopped.</summary>
		public string CurrentClip { get; private set; }

		public void CrossFade(string animation, float fadeLength) { CurrentClip = animation; }
		public void Stop() { CurrentClip = null; }
	}

	public class ParticleSystem : Component
	{
		public void Play() { }
		public void Stop() { }
	}

	public class Material : Object
	{
	}

	public class Sprite : Object
	{
	}

	public enum TextureFormat
	{
		RGBA32
	}

	public class Texture : Object
	{
	}

	/// <summary>Pixels kept as Color, row 0 at the bottom; PNG through StbImageSharp / StbImageWriteSharp.</summary>
	public class Texture2D : Texture
	{
		int w, h;
		Color[] px;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true, false) { }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
		{
			w = width;
			h = height;
			px = new Color[w * h];
		}
		public int width { get { return w; } }
		public int height { get { return h; } }
		public Color[] GetPixels() { return (Color[])px.Clone(); }
		public void SetPixels(Color[] colors) { Array.Copy(colors, px, Math.Min(colors.Length, px.Length)); }
		public void Apply(bool updateMipmaps = true) { }

		public bool LoadImage(byte[] data)
		{
			StbImageSharp.ImageResult r;
			try { r = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
			catch (Exception) { return false; }
			w = r.Width;
			h = r.Height;
			px = new Color[w * h];
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					int i = ((h - 1 - y) * w + x) * 4;
					px[y * w + x] = new Color32(r.Data[i], r.Data[i + 1], r.Data[i + 2], r.Data[i + 3]);
				}
			return true;
		}

		public byte[] EncodeToPNG()
		{
			byte[] data = new byte[w * h * 4];
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					Color32 c = px[y * w + x];
					int i = ((h - 1 - y) * w + x) * 4;
					data[i] = c.r;
					data[i + 1] = c.g;
					data[i + 2] = c.b;
					data[i + 3] = c.a;
				}
			using (MemoryStream ms = new MemoryStream())
			{
				new StbImageWriteSharp.ImageWriter().WritePng(data, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
				return ms.ToArray();
			}
		}
	}
}
