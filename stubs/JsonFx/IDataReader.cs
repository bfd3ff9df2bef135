// Stand-in for JsonFx (JsonFx.Json): the data reader interface that the project's XmlDataReader implements.

namespace JsonFx.Json
{
    public interface IDataReader
    {
    }
}
