// Stand-in for Polenter.Serialization (SharpSerializer), which no registry here serves. The work
// is handed on to Newtonsoft.Json, writing type names so that an object is read back as its own
// type. Binary mode is accepted but the data is written as JSON either way.
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace Polenter.Serialization
{
    public class SharpSerializer
    {
        readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All });

        public SharpSerializer(bool binarySerialization)
        {
        }

        public void Serialize(object data, Stream stream)
        {
            using (var writer = new StreamWriter(stream, new UTF8Encoding(false), 1024, true))
                serializer.Serialize(writer, data);
        }

        public object Deserialize(Stream stream)
        {
            try
            {
                using (var reader = new StreamReader(stream, Encoding.UTF8, false, 1024, true))
                using (var jsonReader = new JsonTextReader(reader))
                    return serializer.Deserialize(jsonReader);
            }
            catch (Exception exception)
            {
                throw new Core.DeserializingException(exception.Message, exception);
            }
        }
    }
}

namespace Polenter.Serialization.Core
{
    public class DeserializingException : Exception
    {
        public DeserializingException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
