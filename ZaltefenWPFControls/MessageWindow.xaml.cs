using System;
using System.Windows;

namespace ZaltefenWPFControls
{
	/// <summary>
	/// A message with one button (OK) or two (yes and no). ShowDialog gives true for the first
	/// button, false for the second, and false when the window is closed without either.
	/// </summary>
	public partial class MessageWindow : Window
	{
		/// <summary>
		/// The caption of the single button when the caller names none. Apps set it to their
		/// localized text.
		/// </summary>
		public static String OkButtonDefaultText { get; set; } = "OK";

		public MessageWindow(String message)
			: this(message, null, null, null)
		{
		}

		public MessageWindow(String message, String title, String okButtonText)
			: this(message, title, okButtonText, null)
		{
		}

		/// <summary>
		/// A null noButtonText leaves only the first button.
		/// </summary>
		public MessageWindow(String message, String title, String yesButtonText, String noButtonText)
		{
			InitializeComponent();

			Title = title ?? String.Empty;
			MessageTextBlock.Text = message;
			YesButton.Content = yesButtonText ?? OkButtonDefaultText;

			if (noButtonText == null)
			{
				NoButton.Visibility = Visibility.Collapsed;
			}
			else
			{
				NoButton.Content = noButtonText;
			}
		}

		private void NoButton_Click(Object sender, RoutedEventArgs e)
		{
			DialogResult = false;
		}

		private void YesButton_Click(Object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}
	}
}
