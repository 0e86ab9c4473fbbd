// A stand-in for the ZeroDep JSON library, which no registry serves: it hands on to Newtonsoft.Json.
namespace ZeroDep
{
    public static class Json
    {
        public static T Deserialize<T>(string json)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json);
        }
    }
}
