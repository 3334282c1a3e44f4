/*
 * Serializes any object to indented XML text without an XML declaration, then widens one
 * default-namespace declaration with three extra prefixed declarations. The constructors set the
 * content type and UTF-8, and the Encoding property reads and writes the shared writer settings,
 * so a change affects every later Serialize call.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

using RestSharp.Serialization;
using RestSharp.Serialization.Xml;
using RestSharp.Serializers;

namespace FENSANIX.DalviTra.IntegrationService.Client.Core
{
	public sealed class CustomXmlSerializer : ISerializer, IXmlSerializer, IWithRootElement
	{
		#region Fields (2)

		private const string Revision = "2.0.0";
		/// <summary>
		/// Shared by every Serialize call. Encoding has no backing field of its own and lives here.
		/// </summary>
		private readonly XmlWriterSettings _xmlWriterSettings = new XmlWriterSettings
		{
			Indent = true,
			NewLineHandling = NewLineHandling.None,
			OmitXmlDeclaration = true
		};

		#endregion Fields

		#region Constructors (2)

		public CustomXmlSerializer()
		{
			ContentType = "application/xml";
			Encoding = Encoding.UTF8;
		}

		public CustomXmlSerializer(string @namespace): this()
		{
			Namespace = @namespace;
		}

		#endregion Constructors

		#region Properties (5)

		public string ContentType { get; set; }

		public string DateFormat { get; set; }

		public Encoding Encoding
		{
			get { return _xmlWriterSettings.Encoding; }
			set { _xmlWriterSettings.Encoding = value; }
		}

		public string Namespace { get; set; }

		public string RootElement { get; set; }

		#endregion Properties

		#region Methods (1)

		public string Serialize(object obj)
		{
			// obj must not be null, because its runtime type picks the serializer. Namespace
			// becomes the default namespace of the emitted XML.
			var xmlSerializer = new System.Xml.Serialization.XmlSerializer(obj.GetType(), Namespace);
			using (var stringWriter = new StringWriter())
			using (var xmlWriter = XmlWriter.Create(stringWriter, _xmlWriterSettings))
			{
				xmlSerializer.Serialize(xmlWriter, obj);

				// Flushing pushes buffered output into the StringWriter before its text is read.
				xmlWriter.Flush();

				var result = stringWriter.ToString();

				const string defaultNamespace = @"xmlns=""http://tempuri.org/""";
				const string customNamespace = @"xmlns:rev=""" + Revision + @"""";
				// A new GUID (format D, 36 hyphenated characters) and the current UTC time in
				// round-trip form are made on each call. Serializing the same object twice
				// therefore gives different text.
				var serviceInstanceIdentifier = string.Format(CultureInfo.CurrentCulture, @"xmlns:rid=""{0:D}""", Guid.NewGuid());
				var utcTimestamp = string.Format(CultureInfo.CurrentCulture, @"xmlns:utc=""{0:o}""", DateTime.UtcNow);

				var namespaces = defaultNamespace + " " +
					customNamespace + " " + serviceInstanceIdentifier + " " + utcTimestamp;
				// Replace acts only where this exact declaration text appears, and acts on every
				// occurrence. Output without it is returned unchanged.
				return result.Replace(defaultNamespace, namespaces);
			}
		}

		#endregion Methods
	}
}
