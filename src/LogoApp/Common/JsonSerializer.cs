/*
 * Wraps Newtonsoft.Json for one type. Null-valued members are left out, and both methods hide any
 * exception, returning an empty string or default(T).
 */
using Newtonsoft.Json;
using System;

namespace AlvoDex.LogoApp.Common
{
    public static class JsonSerializer<T>
    {
        public static string Serialize(T obj)
        {
            try
            {
                return JsonConvert.SerializeObject(obj, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            }
            catch (Exception)
            { }
            return string.Empty;
        }

        public static T DeSerialize(string json)
        {
            try
            {
                // With NullValueHandling.Ignore, a JSON null leaves the member at its default
                // instead of assigning null.
                return JsonConvert.DeserializeObject<T>(json, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            }
            catch (Exception)
            { }
            return default(T);
        }
    }
}
