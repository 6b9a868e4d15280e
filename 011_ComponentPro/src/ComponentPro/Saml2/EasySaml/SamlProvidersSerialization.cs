namespace ComponentPro.Saml2.EasySaml
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;

    /// <summary>
    /// Reads and writes the providers configuration as JSON (with the NuGet package Newtonsoft.Json). A property of a
    /// type that JSON cannot create by itself (an interface such as IProviderConfigCollection) is read by the handler
    /// registered for that type.
    /// </summary>
    public static class SamlProvidersSerialization
    {
        private static readonly Dictionary<Type, Func<Reader, Type, object>> handlers = new Dictionary<Type, Func<Reader, Type, object>>();

        /// <summary>
        /// The JSON value being read, handed to a property type handler.
        /// </summary>
        public sealed class Reader
        {
            private readonly JsonReader reader;
            private readonly JsonSerializer serializer;

            internal Reader(JsonReader reader, JsonSerializer serializer)
            {
                this.reader = reader;
                this.serializer = serializer;
            }

            public T Deserialize<T>()
            {
                return serializer.Deserialize<T>(reader);
            }
        }

        private sealed class HandlerConverter : JsonConverter
        {
            public override bool CanWrite
            {
                get { return false; }
            }

            public override bool CanConvert(Type objectType)
            {
                lock (handlers)
                    return handlers.ContainsKey(objectType);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                Func<Reader, Type, object> handler;
                lock (handlers)
                    handler = handlers[objectType];
                return handler(new Reader(reader, serializer), objectType);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }

        public static void RegisterPropertyTypeHandler<T>(Func<Reader, Type, object> handler)
        {
            lock (handlers)
                handlers[typeof(T)] = handler;
        }

        private static JsonSerializerSettings Settings(IContractResolver contractResolver)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.ContractResolver = contractResolver;
            settings.Converters.Add(new HandlerConverter());
            settings.Formatting = Formatting.Indented;
            settings.NullValueHandling = NullValueHandling.Ignore;
            return settings;
        }

        public static T Deserialize<T>(string json, IContractResolver contractResolver)
        {
            return JsonConvert.DeserializeObject<T>(json, Settings(contractResolver));
        }

        public static string Serialize(object value, IContractResolver contractResolver)
        {
            return JsonConvert.SerializeObject(value, Settings(contractResolver));
        }
    }

    /// <summary>
    /// Which configuration properties are read and written: the public ones; on writing only those that can be read
    /// back (with a setter).
    /// </summary>
    public class ProviderConfigContractResolver : DefaultContractResolver
    {
        public static readonly ProviderConfigContractResolver Deserializing = new ProviderConfigContractResolver(false);
        public static readonly ProviderConfigContractResolver Serializing = new ProviderConfigContractResolver(true);

        private readonly bool serializing;

        protected ProviderConfigContractResolver(bool serializing)
        {
            this.serializing = serializing;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            if (serializing && !property.Writable)
                property.ShouldSerialize = o => false;
            return property;
        }
    }
}
