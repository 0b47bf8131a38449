// Stand-in for UnityEngine.Material, Texture, Sprite (Unity engine): values kept, nothing drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        internal readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        internal Material(string name) { this.name = name; }
        public Material(Material source) { name = source.name; foreach (var p in source.properties) properties[p.Key] = p.Value; }

        public void SetTexture(string name, Texture value) { properties[name] = value; }
        public void SetFloat(string name, float value) { properties[name] = value; }
    }

    public class Texture : Object { }

    public sealed class Sprite : Object { }
}
