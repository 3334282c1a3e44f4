/*
 * Type converter for DateTime that ignores the culture passed in and parses and formats with
 * it-IT. Blank input becomes null instead of raising a parse error.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace FENSANIX.DalviTra.IntegrationService.Client.Core
{
	public sealed class ItalianDateTimeConverter : DateTimeConverter
	{
		#region Fields (1)

		private static readonly CultureInfo ItalianCulture = new CultureInfo("it-IT");

		#endregion Fields

		#region Methods (2)

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// Non-string values, including null, also take this branch, since the cast yields
			// null. "   " returns null.
			if (string.IsNullOrEmpty((value as string)?.Trim()))
			{
				return null;
			}

			return base.ConvertFrom(context, ItalianCulture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			return base.ConvertTo(context, ItalianCulture, value, destinationType);
		}

		#endregion Methods
	}
}
