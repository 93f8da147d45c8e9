// Stand-in for Unity's rendering objects (Renderer, MeshRenderer, Material, Shader, Texture,
// Texture2D): draws nothing; each keeps the settings the scripts give it.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		bool _enabled = true;
		Material _material;

		public bool enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		// The renderer's own material (a blank one until one is set).
		public Material material
		{
			get
			{
				if (_material == null) {
					_material = new Material();
					_material.name = (gameObject != null ? gameObject.name : string.Empty) + " (Instance)";
				}
				return _material;
			}
			set { _material = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Material : Object
	{
		Shader _shader;

		public Material()
		{
		}

		public Color color { get; set; } = Color.white;

		public Texture mainTexture { get; set; }

		public Shader shader
		{
			get
			{
				if (_shader == null) _shader = Shader.Find("Diffuse");
				return _shader;
			}
			set { _shader = value; }
		}
	}

	// Shader.Find gives the one shader of that name (a blank one: there is no shader code here).
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();

		public Shader()
		{
		}

		public static Shader Find(string name)
		{
			if (name == null) return null;
			Shader shader;
			if (!_shaders.TryGetValue(name, out shader) || shader == null) {
				shader = new Shader();
				shader.name = name;
				_shaders[name] = shader;
			}
			return shader;
		}

		internal static void ResetStatics()
		{
			_shaders.Clear();
		}
	}

	// A blank texture has no pixels: 0 x 0.
	public class Texture : Object
	{
		public Texture()
		{
		}

		public int width { get; internal set; }

		public int height { get; internal set; }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D()
		{
		}
	}
}
