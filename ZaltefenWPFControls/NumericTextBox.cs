using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZaltefenWPFControls
{
	/// <summary>
	/// A TextBox that takes the digits 0-9 only, typed or pasted, and no text whose number would
	/// exceed MaxValue. When it loses focus, a number below MinValue is raised to MinValue. It may
	/// be left empty.
	/// </summary>
	public class NumericTextBox : TextBox
	{
		public NumericTextBox()
		{
			DataObject.AddPastingHandler(this, OnPasting);
		}

		public Int32 MaxValue { get; set; } = Int32.MaxValue;

		public Int32 MinValue { get; set; } = 0;

		protected override void OnLostFocus(RoutedEventArgs e)
		{
			Int64 value;
			if (Text.Length > 0 && Int64.TryParse(Text, out value))
			{
				if (value < MinValue)
				{
					Text = MinValue.ToString();
				}
				else if (value > MaxValue)
				{
					Text = MaxValue.ToString();
				}
			}
			base.OnLostFocus(e);
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			// Space reaches a TextBox as a key, not as text input.
			if (e.Key == Key.Space)
			{
				e.Handled = true;
				return;
			}
			base.OnPreviewKeyDown(e);
		}

		protected override void OnPreviewTextInput(TextCompositionEventArgs e)
		{
			if (!IsAcceptable(GetProposedText(e.Text)))
			{
				e.Handled = true;
				return;
			}
			base.OnPreviewTextInput(e);
		}

		private String GetProposedText(String input)
		{
			return Text.Remove(SelectionStart, SelectionLength).Insert(SelectionStart, input);
		}

		private Boolean IsAcceptable(String text)
		{
			foreach (Char c in text)
			{
				if (c < '0' || c > '9')
				{
					return false;
				}
			}

			Int64 value;
			return text.Length == 0 || (Int64.TryParse(text, out value) && value <= MaxValue);
		}

		private void OnPasting(Object sender, DataObjectPastingEventArgs e)
		{
			String pasted = e.DataObject.GetData(typeof(String)) as String;
			if (pasted == null || !IsAcceptable(GetProposedText(pasted)))
			{
				e.CancelCommand();
			}
		}
	}
}
