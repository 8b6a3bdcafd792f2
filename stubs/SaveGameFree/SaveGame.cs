// Stand-in for Save Game Free (BayatGames.SaveGameFree.SaveGame): one plain JSON file per key under Application.persistentDataPath.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using BayatGames.SaveGameFree.Encoders;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace BayatGames.SaveGameFree
{
    public static class SaveGame
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityLikeResolver(),
            Formatting = Formatting.Indented
        };

        /// <summary>
        /// When true, the text goes through Encoder on the way to and from disk (the encoder hands it back unchanged).
        /// </summary>
        public static bool Encode { get; set; }

        public static string EncodePassword { get; set; } = string.Empty;

        public static SaveGameEncoder Encoder { get; } = new SaveGameEncoder();

        public static void Save<T>(string identifier, T obj)
        {
            var path = PathOf(identifier);
            Directory.CreateDirectory(Path.GetDirectoryName(path));

            var text = JsonConvert.SerializeObject(obj, Settings);
            if (Encode)
                text = Encoder.Encode(text, EncodePassword);

            File.WriteAllText(path, text);
        }

        public static T Load<T>(string identifier)
        {
            var path = PathOf(identifier);
            if (!File.Exists(path))
                return default(T);

            var text = File.ReadAllText(path);
            if (Encode)
                text = Encoder.Decode(text, EncodePassword);

            return JsonConvert.DeserializeObject<T>(text, Settings);
        }

        public static bool Exists(string identifier)
        {
            return File.Exists(PathOf(identifier));
        }

        private static string PathOf(string identifier)
        {
            return Path.Combine(Application.persistentDataPath, identifier);
        }

        /// <summary>
        /// Like Unity's serializer, builds objects without calling a constructor when the type has
        /// no parameterless one (e.g. ItemInstanceData), then fills in the saved members.
        /// </summary>
        private sealed class UnityLikeResolver : DefaultContractResolver
        {
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var contract = base.CreateObjectContract(objectType);

                if (contract.DefaultCreator == null && !objectType.IsAbstract)
                    contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);

                return contract;
            }
        }
    }
}
