// Stand-in for the Unity engine's rendering types: nothing is drawn here. Renderer, Material,
// SpriteRenderer, Sprite, Texture2D, TextMesh, Camera (with ScreenPointToRay) and Animator keep the
// state the game sets and reads.
using System;
using System.Linq;

namespace UnityEngine {
	public enum TextureFormat { ARGB32 }
	public enum FilterMode { Trilinear }

	public class Material : Object {
		public Color color = Color.white;
	}

	public class Renderer : Component {
		[NonSerialized] Material ownMaterial;
		/// <summary>Each renderer gets its own material, as Unity's renderer.material does.</summary>
		public Material material { get { return ownMaterial ?? (ownMaterial = new Material()); } }
	}

	public class SpriteRenderer : Renderer {
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class Texture2D : Object {
		public int width;
		public int height;
		public FilterMode filterMode;

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) {
			this.width = width;
			this.height = height;
		}

		/// <summary>Reads the size from a PNG header; pixels are not kept, nothing is drawn.</summary>
		public bool LoadImage(byte[] data) {
			if (data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			return true;
		}
	}

	public class Sprite : Object {
		public Rect rect;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) {
			return new Sprite { rect = rect, name = texture.name };
		}
	}

	public class TextMesh : Component {
		public string text = string.Empty;
	}

	public class Animator : Behaviour {
	}

	public class Camera : Behaviour {
		public float orthographicSize = 5f;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public float depth;
		public Color backgroundColor;

		/// <summary>The enabled camera tagged MainCamera.</summary>
		public static Camera main {
			get {
				return World.objects.Where(go => go.activeInHierarchy && go.tag == "MainCamera")
					.Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
			}
		}

		/// <summary>Orthographic: the ray starts at the world point under the screen pixel and looks along z.</summary>
		public Ray ScreenPointToRay(Vector3 p) {
			float w = Screen.width * rect.width, h = Screen.height * rect.height;
			float vx = (p.x - Screen.width * rect.x) / w * 2f - 1f;
			float vy = (p.y - Screen.height * rect.y) / h * 2f - 1f;
			Vector3 c = transform.position;
			return new Ray(new Vector3(c.x + vx * orthographicSize * w / h, c.y + vy * orthographicSize, c.z), Vector3.forward);
		}
	}
}
