/*
 * Implements the JSON library's data-reader interface for XML. It deserializes text into an object
 * of a requested type with XmlSerializer, using the reader settings passed to the constructor, and
 * reports the XML MIME type as its content type. CreateSettings builds a default settings object
 * suited to that constructor.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace JsonFx.Xml
{
	public class XmlDataReader : Json.IDataReader
	{
		#region Constants

		public const string XmlMimeType = "application/xml";

		#endregion Constants

		#region Fields

		private readonly XmlReaderSettings Settings;
		private readonly XmlSerializerNamespaces Namespaces;

		#endregion Fields

		#region Init

		public XmlDataReader(XmlReaderSettings settings, XmlSerializerNamespaces namespaces)
		{
			if (settings == null)
			{
				throw new ArgumentNullException("settings");
			}
			this.Settings = settings;
			// When no namespaces are supplied, a collection mapping the empty prefix to the empty
			// namespace is used.
			if (namespaces == null)
			{
				namespaces = new XmlSerializerNamespaces();
				namespaces.Add(String.Empty, String.Empty);
			}
			this.Namespaces = namespaces;
		}

		#endregion Init

		#region IDataReader Members

		public string ContentType
		{
			get { return XmlMimeType; }
		}

		public object Deserialize(TextReader input, Type type)
		{
			XmlReader reader = XmlReader.Create(input, this.Settings);
			// Skips any leading declaration, comments or whitespace to reach the root element
			// before the serializer reads.
			reader.MoveToContent();

			XmlSerializer serializer = new XmlSerializer(type);
			return serializer.Deserialize(reader);
		}

		#endregion IDataReader Members

		public static XmlReaderSettings CreateSettings()
		{
			XmlReaderSettings settings = new XmlReaderSettings();
			// Leaves the caller's TextReader open after reading; Auto conformance accepts both
			// whole documents and fragments.
			settings.CloseInput = false;
			settings.ConformanceLevel = ConformanceLevel.Auto;
			settings.IgnoreComments = true;
			settings.IgnoreWhitespace = true;
			settings.IgnoreProcessingInstructions = true;

			return settings;
		}
	}
}
