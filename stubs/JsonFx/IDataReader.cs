// Stand-in for JsonFx (JsonFx.Json): the data reader interface that the project's XmlDataReader implements.
using System;
using System.IO;

namespace JsonFx.Json
{
    public interface IDataReader
    {
        string ContentType { get; }

        object Deserialize(TextReader input, Type type);
    }
}
