using System;
using System.Globalization;
using System.Windows.Controls;

namespace ZaltefenWPFObjects
{
	public class ZaltefenWPFExtendedFunctionality
	{
		/// <summary>
		/// The item is added to the owner's items and returned, so the caller can select it.
		/// </summary>
		public static ComboBoxItem CreateComboBoxItem(String content, Object tag, ComboBox owner)
		{
			ComboBoxItem item = new ComboBoxItem
			{
				Content = content,
				Tag = tag
			};

			if (owner != null)
			{
				owner.Items.Add(item);
			}

			return item;
		}

		/// <summary>
		/// Accepts True or False in any letter case, with surrounding white space.
		/// </summary>
		public static Boolean TryParseBool(String value, out Boolean result)
		{
			if (value == null)
			{
				result = false;
				return false;
			}

			return Boolean.TryParse(value.Trim(), out result);
		}

		/// <summary>
		/// On failure the result is defaultValue and the return is false.
		/// </summary>
		public static Boolean TryParseBool(String value, Boolean defaultValue, out Boolean result)
		{
			if (TryParseBool(value, out result))
			{
				return true;
			}

			result = defaultValue;
			return false;
		}

		/// <summary>
		/// Reads the form ZaltefenConversion.ConvertDateTimeToString writes, and other invariant
		/// date forms. On failure the result is null.
		/// </summary>
		public static Boolean TryParseDateTime(String value, out DateTime? result)
		{
			DateTime parsed;
			if (value != null && DateTime.TryParse(value.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out parsed))
			{
				result = parsed;
				return true;
			}

			result = null;
			return false;
		}

		/// <summary>
		/// Uses the current culture, as the values were written with Double.ToString().
		/// </summary>
		public static Boolean TryParseDouble(String value, out Double result)
		{
			if (value == null)
			{
				result = Double.NaN;
				return false;
			}

			return Double.TryParse(value.Trim(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out result);
		}

		/// <summary>
		/// On failure the result is defaultValue and the return is false.
		/// </summary>
		public static Boolean TryParseInt(String value, Int32 defaultValue, out Int32 result)
		{
			if (value != null && Int32.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.CurrentCulture, out result))
			{
				return true;
			}

			result = defaultValue;
			return false;
		}
	}
}
