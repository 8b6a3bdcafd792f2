// Stand-in for Unity's assets and loading: ScriptableObject, TextAsset, Resources (data assets are
// read from the game's JSON data files under src/Resources/), AsyncOperation and SceneManager.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Loads assets from Resources/ text embedded in loaded assemblies, not from Unity asset files:
    /// a TextAsset gets the raw text, and any other type is created as a ScriptableObject populated
    /// from JSON. Scene loading always takes three frames, with progress 0.5, then 0.9, then done.
    /// </summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = type.Name;
            return so;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset()
        {
        }

        public TextAsset(string text) => this.text = text;

        public string text { get; }
    }

    public static class Resources
    {
        /// <summary>A data file shipped with the game: Resources/&lt;path&gt;.json or .txt, embedded in a loaded assembly.</summary>
        public static string ReadText(string path)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
            {
                foreach (var ext in new[] { ".json", ".txt" })
                {
                    using var stream = assembly.GetManifestResourceStream("Resources/" + path + ext);
                    if (stream != null)
                    {
                        return new StreamReader(stream).ReadToEnd();
                    }
                }
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type type)
        {
            var text = ReadText(path);
            if (text == null)
            {
                return null;
            }
            if (type == typeof(TextAsset))
            {
                return new TextAsset(text) { name = path };
            }
            var asset = ScriptableObject.CreateInstance(type);
            asset.name = Path.GetFileName(path);
            JsonConvert.PopulateObject(text, asset, DataFiles.Settings);
            Placeholders.FillAsset(asset);
            return asset;
        }

        public static Object[] FindObjectsOfTypeAll(Type type) => Object.FindObjectsOfTypeAll(type);
    }

    /// <summary>Reads data files the way Unity serializes: public and [SerializeField] fields, enums by name; object references are null entries that the engine fills with blank assets.</summary>
    internal static class DataFiles
    {
        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            Converters = { new StringEnumConverter() },
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        private sealed class FieldResolver : DefaultContractResolver
        {
            protected override System.Collections.Generic.IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                if (type.Assembly == typeof(Object).Assembly && !typeof(Object).IsAssignableFrom(type))
                {
                    return base.CreateProperties(type, memberSerialization);
                }
                return Serialized.Fields(type)
                    .Select(f =>
                    {
                        var p = CreateProperty(f, memberSerialization);
                        p.Readable = p.Writable = true;
                        return p;
                    })
                    .ToList();
            }
        }
    }

    /// <summary>
    /// Unlike Unity's AsyncOperation, there is no allowSceneActivation, priority or completed
    /// event, only isDone and progress.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads over a few frames, reporting progress; the host builds the scene's objects.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            Engine.StartCoroutine(Load(op, sceneName));
            return op;
        }

        private static System.Collections.IEnumerator Load(AsyncOperation op, string sceneName)
        {
            yield return null;
            op.progress = 0.5f;
            yield return null;
            op.progress = 0.9f;
            yield return null;
            Engine.LoadScene(sceneName);
            op.progress = 1f;
            op.isDone = true;
        }
    }
}
