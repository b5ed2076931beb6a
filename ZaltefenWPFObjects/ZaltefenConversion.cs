using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ZaltefenWPFObjects
{
	public class ZaltefenConversion
	{
		/// <summary>
		/// Decodes encoded image bytes (PNG, JPEG, BMP ...) into a frozen BitmapFrame. Null or
		/// empty bytes give null.
		/// </summary>
		public static ImageSource ConvertByteArrayToImageSource(Byte[] bytes)
		{
			if (bytes == null || bytes.Length == 0)
			{
				return null;
			}

			using (MemoryStream stream = new MemoryStream(bytes))
			{
				BitmapFrame frame = BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
				frame.Freeze();
				return frame;
			}
		}

		/// <summary>
		/// Round-trip form with the invariant culture, e.g. 2017-11-01T09:00:00.0000000+01:00, so
		/// ZaltefenWPFExtendedFunctionality.TryParseDateTime reads it back in any culture.
		/// </summary>
		public static String ConvertDateTimeToString(DateTime dateTime)
		{
			return dateTime.ToString("o", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Turns character references such as &amp;amp; or &amp;#39; in a name into the characters
		/// they stand for.
		/// </summary>
		public static String ConvertSpecialChars(String text)
		{
			return ConvertSpecialChars(text, false);
		}

		/// <summary>
		/// As ConvertSpecialChars(text), and with trimWhitespace the result loses its leading and
		/// trailing white space.
		/// </summary>
		public static String ConvertSpecialChars(String text, Boolean trimWhitespace)
		{
			if (text == null)
			{
				return null;
			}

			String converted = WebUtility.HtmlDecode(text);
			return trimWhitespace ? converted.Trim() : converted;
		}
	}
}
