// Stand-in for PlayFab's plugin registry (PluginManager, PluginContract, ISerializerPlugin): the JSON serializer plugin, over Newtonsoft.Json.
using Newtonsoft.Json;

namespace PlayFab
{
    public enum PluginContract
    {
        PlayFab_Serializer
    }

    public interface ISerializerPlugin
    {
        T DeserializeObject<T>(string serialized);
        string SerializeObject(object obj);
    }

    public static class PluginManager
    {
        /// <summary>
        /// Backed by Newtonsoft.Json here, while PlayFab's default serializer plugin wraps its
        /// bundled SimpleJson.
        /// </summary>
        private static readonly ISerializerPlugin Serializer = new JsonSerializerPlugin();

        public static T GetPlugin<T>(PluginContract contract) where T : class
        {
            return contract == PluginContract.PlayFab_Serializer ? Serializer as T : null;
        }

        private class JsonSerializerPlugin : ISerializerPlugin
        {
            public T DeserializeObject<T>(string serialized)
            {
                return JsonConvert.DeserializeObject<T>(serialized);
            }

            public string SerializeObject(object obj)
            {
                return JsonConvert.SerializeObject(obj);
            }
        }
    }
}
