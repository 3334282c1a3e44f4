using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Castle.Components.DictionaryAdapter;

namespace FENSANIX.DalviTra.IntegrationService.Client.Core
{
	/// <summary>
	///     Reads and writes the exchange format of the Integration Service: one root element (for a send, the entity
	///     name) whose attributes carry the overall outcome, and one child element per row, each value an attribute.
	/// </summary>
	public static class ExchangeFormatHandler
	{
		#region Fields (3)

		/// <summary>
		/// Name of each row element written. Reading accepts child elements of any name.
		/// </summary>
		private const string RowElementName = "item";

		/// <summary>
		/// Values are formatted in this culture, so 1.5 is written as "1,5".
		/// </summary>
		public static readonly CultureInfo ItalianCultureInfo = new CultureInfo("it-IT");

		public static readonly DictionaryAdapterFactory DictionaryAdapterFactory = new DictionaryAdapterFactory();

		#endregion Fields

		#region Methods (5)

		/// <summary>
		///     Writes the rows, each key an attribute unless it is ignored; null values are left out.
		/// </summary>
		public static SerializationResult Serialize(string entityName, IEnumerable<IDictionary<string, object>> rows, ICollection<string> ignoredAttributes)
		{
			var root = new XElement(entityName);
			foreach (var row in rows)
			{
				// A row whose values are all null or ignored still yields an empty element, and
				// RowCount counts it.
				root.Add(new XElement(RowElementName, row
					.Where(x => x.Value != null && !ignoredAttributes.Contains(x.Key))
					.Select(x => new XAttribute(x.Key, FormatValue(x.Value)))));
			}

			return new SerializationResult
			{
				Message = root.ToString(SaveOptions.DisableFormatting),
				RowCount = root.Elements().Count()
			};
		}

		/// <summary>
		///     Writes the items, each public property an attribute unless it is ignored.
		/// </summary>
		public static SerializationResult Serialize<T>(string entityName, IEnumerable<T> items, ICollection<string> ignoredAttributes)
		{
			// Each public property's value is read by reflection for every item.
			var properties = typeof(T).GetProperties();
			return Serialize(
				entityName,
				items.Select(i => (IDictionary<string, object>)properties.ToDictionary(p => p.Name, p => p.GetValue(i, null))),
				ignoredAttributes);
		}

		/// <summary>
		///     Reads one dictionary per row (lower-case, case-insensitive keys) holding its attributes and every
		///     expected attribute, null where the row has none; when <paramref name="overall" /> is given it receives the root's attributes.
		/// </summary>
		public static IEnumerable<IDictionary<string, string>> Deserialize(string data, IEnumerable<string> expectedAttributes, IDictionary<string, string> overall)
		{
			var root = XElement.Parse(data);
			if (overall != null)
			{
				foreach (var attribute in root.Attributes())
				{
					// Names are lower-cased, so root attributes differing only by case overwrite
					// each other and the last one wins.
					overall[attribute.Name.LocalName.ToLowerInvariant()] = attribute.Value;
				}
			}

			// Lower-casing before Distinct keeps ToDictionary from seeing duplicate keys when
			// expected names differ only by case.
			var expected = expectedAttributes.Select(x => x.ToLowerInvariant()).Distinct().ToList();
			return root.Elements().Select(e =>
			{
				// Expected attributes a row lacks stay null, so callers can index them without
				// checking.
				IDictionary<string, string> row = expected.ToDictionary(x => x, x => (string)null, StringComparer.OrdinalIgnoreCase);
				foreach (var attribute in e.Attributes())
				{
					row[attribute.Name.LocalName.ToLowerInvariant()] = attribute.Value;
				}

				return row;
			}).ToList();
		}

		/// <summary>
		///     Reads the rows as items of the interface T, whose properties convert the values they read.
		/// </summary>
		public static IEnumerable<T> Deserialize<T>(string data, IEnumerable<string> expectedAttributes)
		{
			// The adapter reads through the case-insensitive row dictionary, so property names
			// need not match the attribute's case.
			return Deserialize(data, expectedAttributes, null)
				.Select(row => DictionaryAdapterFactory.GetAdapter<T>((IDictionary)row))
				.ToList();
		}

		private static string FormatValue(object value)
		{
			switch (value)
			{
				case DateTime date:
					// Day/month/year with 24-hour time. DateTime.Kind and any offset are dropped.
					return date.ToString("dd/MM/yyyy HH:mm:ss", ItalianCultureInfo);
				case bool flag:
					// Written lower case, whereas bool.ToString gives "True" and "False".
					return flag ? "true" : "false";
				default:
					return string.Format(ItalianCultureInfo, "{0}", value);
			}
		}

		#endregion Methods

		#region Nested Types (1)

		public struct SerializationResult
		{
			public string Message { get; set; }

			public int RowCount { get; set; }
		}

		#endregion Nested Types
	}
}
