// Stand-in for UnityEngine.Resources and TextAsset: loads from the Resources folder beside the assemblies. A text file (.csv, .txt, .json)
// becomes a TextAsset; a blank placeholder becomes a blank asset: .prefab a game object (a UI one when the file says RectTransform); an
// .asset file names its class on its first line and hands the rest of its text to the asset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }

        public override string ToString()
        {
            return text;
        }
    }

    public static class Resources
    {
        static readonly string[] textExtensions = { ".csv", ".txt", ".json" };
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return Load(path, null);
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        static Object Load(string path, Type type)
        {
            string key = path + "|" + type;
            if (loaded.TryGetValue(key, out Object asset) && asset != null)
            {
                return asset;
            }
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            string file = Directory.Exists(folder)
                ? Directory.GetFiles(folder).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path))
                : null;
            if (file == null)
            {
                return null;
            }
            string extension = Path.GetExtension(file).ToLowerInvariant();
            if (textExtensions.Contains(extension))
            {
                asset = new TextAsset(File.ReadAllText(file));
            }
            else if (extension == ".prefab" || type == typeof(GameObject))
            {
                asset = new GameObject(Path.GetFileName(path), true, File.ReadAllText(file).Trim() == nameof(RectTransform));
            }
            else
            {
                string[] content = File.ReadAllText(file).Split('\n', 2);
                string typeName = content[0].Trim();
                type = typeName.Length == 0 ? type : AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).First(t => t != null);
                asset = (Object)Activator.CreateInstance(type, true);
                (asset as ScriptableObject)?.LoadText(content.Length > 1 ? content[1] : "");
            }
            asset.name = Path.GetFileName(path);
            loaded[key] = asset;
            return asset;
        }
    }
}
