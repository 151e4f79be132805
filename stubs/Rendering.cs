// Plain stand-in for Unity's rendering (Camera, Texture, RenderTexture, Sprite, Material, Renderer,
// MeshRenderer, SpriteRenderer, Canvas, Animator, AnimationClip), written from the game's callers:
// values are kept, nothing is drawn.
using System;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class Texture : Object { }

    public class RenderTexture : Texture
    {
        public RenderTexture(int _width, int _height, int _depth) { }

        public void Release() { }
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;

        public Material() { }

        public Material(Material _source)
        {
            name = _source.name;
            color = _source.color;
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>Screen width over height.</summary>
        public float aspect => (float)Screen.width / Screen.height;
        public RenderTexture targetTexture { get; set; }
    }

    public class Renderer : Component
    {
        [NonSerialized] bool ownMaterial;

        public Material sharedMaterial { get; set; }

        /// <summary>
        /// The renderer's own copy of its material, made on first use.
        /// </summary>
        public Material material
        {
            get
            {
                if (!ownMaterial && sharedMaterial != null) sharedMaterial = new Material(sharedMaterial);
                ownMaterial = true;
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                ownMaterial = true;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Canvas : Behaviour { }

    public class AnimationClip : Object
    {
        /// <summary>Settable stand-in, in seconds.</summary>
        public float length { get; set; }
    }

    public class Animator : Behaviour
    {
        /// <summary>Stand-in: the state Play was last given.</summary>
        public string state { get; private set; }

        public void Play(string _stateName) { state = _stateName; }
    }
}
