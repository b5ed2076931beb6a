/*
 * Drives the trial and license-activation window. On opening it brands the controls, fills the
 * product name into the button texts and shows how long the trial has left or that it has expired.
 * A key is typed or pasted into six boxes. Every change moves focus between the boxes, rebuilds
 * the hyphen-joined key in static fields and re-runs validation, and only validation enables the
 * activate button. Activating stores the key in registry settings and closes the window.
 */
using Strings = Reflector.Properties.Resources;
using ZaltefenWPFControls;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Reflector
{
    /// <summary>
    /// Interaction logic for TrialWindow.xaml
    /// </summary>
    public partial class TrialWindow : Window
    {
        /// <summary>
        /// Static, so all TrialWindow instances share the last key that was built;
        /// ActivateButton_Click reads it.
        /// </summary>
        static String LicenseKey;
        static String LicenseKeyWithHyphen;

        public TrialWindow()
        {
            this.InitializeComponent();

            this.Icon = App.GetIcon();
            this.Title = "Reflector Teacher";
            this.TrialTopImage.Source = App.GetProductVariantImageSource("trial-top.png");
            this.TrialInfoImage.Source = App.GetProductVariantImageSource("trial-info.png");
            this.PurchaseReflectorButton.Background = App.BrandingBrush;
            this.MyKeyDoesntHaveDashesHyperlink.Foreground = App.BrandingBrush;
            this.PurchaseHyperlink.Foreground = App.BrandingBrush;
            // Each resource string carries a %@ placeholder, which is replaced by the product
            // name.
            this.ActivateButtonText.Text = Strings.ActivateReflector.Replace("%@", "Reflector Teacher");
            this.PurchaseButtonText.Text = Strings.PurchaseReflector.Replace("%@", "Reflector Teacher");
            this.PurchaseText.Text = Strings.PurchaseReflector.Replace("%@", "Reflector Teacher");
            this.TryReflectorButtonText.Text = Strings.TryReflector.Replace("%@", "Reflector Teacher");

            this.PrepareTrialWindow();

            // Only the first box gets the paste handler, so a whole key is spread over the boxes
            // only when it is pasted there.
            DataObject.AddPastingHandler(LicenseBoxOne, OnPaste);
            SetHyperlinks();
        }

        #region Event Handltrs

        void ActivateButton_Click(object sender, RoutedEventArgs e)
        {
            // Stores the key as last built by TextBox_TextChanged, trailing null character
            // included; the button is enabled only while that key passes validation.
            ReflectorRegistrySettings.LicenseKey = LicenseKey;
            new MessageWindow("Thank you for purchasing Reflector Teacher!") { Owner = this }.ShowDialog();
            Close();
        }

        void ConnectionInstructionsButton_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("http://www.vendor.example/reflector/support/source/in-app-connect-teacher");
        }

        void HaveLicense_Click(object sender, RoutedEventArgs e)
        {
            PrepareTrialWindow();
            ShowEnterLicenseKey(true);
        }

        void HelpAndSupportButton_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(App.GetHelpUrl());
        }

        void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the link's absolute URI through the shell and marks the event handled, so the
            // hyperlink does not navigate by itself.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        void LicenseBackButton_Click(object sender, RoutedEventArgs e)
        {
            ShowEnterLicenseKey(false);
        }

        void Purchase_Click(object sender, RoutedEventArgs e)
        {
            String purchaseTarget = "http://www.vendor.example/store/reflector/source/rft-purchase";

            Process.Start(purchaseTarget);
        }

        /// <summary>
        /// All six boxes share this handler, and the sender is matched by Name. A box that reaches
        /// six characters passes focus forward, with box six passing it to the activate button. An
        /// emptied box passes focus back and puts the caret at the end of the previous box, so
        /// deleting flows across the boxes. Box one keeps focus when emptied.
        /// </summary>
        void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (((TextBox)sender).Text.Length == 6)
            {
                if (((TextBox)sender).Name == LicenseBoxOne.Name)
                {
                    LicenseBoxTwo.Focus();
                }
                else if (((TextBox)sender).Name == LicenseBoxTwo.Name)
                {
                    LicenseBoxThree.Focus();
                }
                else if (((TextBox)sender).Name == LicenseBoxThree.Name)
                {
                    LicenseBoxFour.Focus();
                }
                else if (((TextBox)sender).Name == LicenseBoxFour.Name)
                {
                    LicenseBoxFive.Focus();
                }
                else if (((TextBox)sender).Name == LicenseBoxFive.Name)
                {
                    LicenseBoxSix.Focus();
                }
                else if (((TextBox)sender).Name == LicenseBoxSix.Name)
                {
                    ActivateButton.Focus();
                }
            }
            if (((TextBox)sender).Text.Length == 0)
            {
                if (((TextBox)sender).Name == LicenseBoxTwo.Name)
                {
                    LicenseBoxOne.Focus();
                    LicenseBoxOne.Select(LicenseBoxOne.Text.Length, 0);
                }
                else if (((TextBox)sender).Name == LicenseBoxThree.Name)
                {
                    LicenseBoxTwo.Focus();
                    LicenseBoxTwo.Select(LicenseBoxTwo.Text.Length, 0);
                }
                else if (((TextBox)sender).Name == LicenseBoxFour.Name)
                {
                    LicenseBoxThree.Focus();
                    LicenseBoxThree.Select(LicenseBoxThree.Text.Length, 0);
                }
                else if (((TextBox)sender).Name == LicenseBoxFive.Name)
                {
                    LicenseBoxFour.Focus();
                    LicenseBoxFour.Select(LicenseBoxFour.Text.Length, 0);
                }
                else if (((TextBox)sender).Name == LicenseBoxSix.Name)
                {
                    LicenseBoxFive.Focus();
                    LicenseBoxFive.Select(LicenseBoxFive.Text.Length, 0);
                }
            }

            // The key always has five hyphens and a trailing null character, even when boxes are
            // empty, so six full boxes give 36 + 5 + 1 = 42 characters.
            LicenseKey = LicenseBoxOne.Text + "-" + LicenseBoxTwo.Text + "-" + LicenseBoxThree.Text + "-" + LicenseBoxFour.Text + "-" + LicenseBoxFive.Text + "-" + LicenseBoxSix.Text + "\0";
            LicenseKeyWithHyphen = LicenseBoxOne.Text + "-" + LicenseBoxTwo.Text + "-" + LicenseBoxThree.Text + "-" + LicenseBoxFour.Text + "-" + LicenseBoxFive.Text + "-" + LicenseBoxSix.Text + "\0";
            SetFormKeyValidationState();
        }

        /// <summary>
        /// A whole key pasted into the first box is spread over the six boxes, one part each. Any
        /// other text is pasted as usual.
        /// </summary>
        void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            // Missing or non-text data becomes an empty string. The text is trimmed and split on
            // hyphens: "aaaaaa-bbbbbb-cccccc-dddddd-eeeeee-ffffff" gives six parts, while a key
            // without hyphens gives one part and falls through to a normal paste.
            string[] parts = (e.DataObject.GetData(DataFormats.UnicodeText) as string ?? "").Trim().Split('-');
            if (parts.Length != 6)
            {
                return;
            }
            // Cancelling keeps the whole text out of box one; each Text assignment below raises
            // TextChanged, which moves focus and rebuilds and validates the key.
            e.CancelCommand();
            TextBox[] boxes = { LicenseBoxOne, LicenseBoxTwo, LicenseBoxThree, LicenseBoxFour, LicenseBoxFive, LicenseBoxSix };
            for (int i = 0; i < boxes.Length; i++)
            {
                boxes[i].Text = parts[i];
            }
        }

        void TryReflector_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion

        #region Helpers

        void PrepareTrialWindow()
        {
            LicenseBoxOne.Text = "";
            LicenseBoxTwo.Text = "";
            LicenseBoxThree.Text = "";
            LicenseBoxFour.Text = "";
            LicenseBoxFive.Text = "";
            LicenseBoxSix.Text = "";

            bool trialIsExpired = ReflectorLicense.IsTrialExpired;
            // The trial runs seven calendar days from its start date. A start three days before
            // today gives -3 + 7 = 4 days left, a start six days before gives 1, and a start seven
            // days before gives 0, which falls through to the hours branch.
            int daysUntilExpire = (ReflectorLicense.TrialStartDate.Date - DateTime.Today.Date).Days + 7;
            // Passes the end of the trial in seconds: the start date minus the Unix epoch taken in
            // local time, plus 604800, which is seven days of 86400 seconds and matches the +7
            // above.
            ReflectorLicense.ReflectorNativeInstance.NativeSetPrd(false, (ulong)((ReflectorLicense.TrialStartDate.Date - new System.DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime()).TotalSeconds + 604800));
            if (trialIsExpired)
            {
                this.TrialExpiresInText.Text = Strings.TrialExpired;
                this.TryReflectorButtonText.Text = Strings.QuitReflector.Replace("%@", "Reflector Teacher");
            }
            else if (daysUntilExpire > 1)
            {
                this.TrialExpiresInText.Text = Strings.TrialExpiresIn.Replace("%@", daysUntilExpire.ToString()) + " " + Strings.Days;
            }
            else if (daysUntilExpire == 1)
            {
                this.TrialExpiresInText.Text = Strings.TrialExpiresIn.Replace("%@", daysUntilExpire.ToString()) + " " + Strings.Day;
            }
            else
            {
                // TimeSpan.Hours is only the hours part of the span, not its total; a start seven
                // days and five hours ago gives -5 + 24 = 19 hours.
                Int32 hoursUntilExpire = (ReflectorLicense.TrialStartDate - DateTime.Now).Hours + 24;
                if (hoursUntilExpire > 1)
                {
                    this.TrialExpiresInText.Text = Strings.TrialExpiresIn.Replace("%@", hoursUntilExpire.ToString()) + " " + Strings.Hours;
                }
                else
                {
                    // At one hour or less, the whole phrase "in %@" is replaced by the soon text,
                    // so no count is shown.
                    this.TrialExpiresInText.Text = Strings.TrialExpiresIn.Replace("in %@", Strings.Soon);
                }
            }

            // Only SetFormKeyValidationState enables the button again, once a key passes the
            // check.
            ActivateButton.IsEnabled = false;
        }

        void SetFormKeyValidationState()
        {
            // The boxes must hold at least 31 characters in all (31 + 5 hyphens + null = 37)
            // before the validity check runs; a shorter key hides both marks and clears the error
            // text.
            if (LicenseKey.Length > 36)
            {
                if (ReflectorLicense.CheckLicenseIsValid(LicenseKey) == true)
                {
                    this.ActivateButton.IsEnabled = true;
                    this.GreenCheck.Visibility = Visibility.Visible;
                    this.RedCheck.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.RedCheck.Visibility = Visibility.Visible;
                    this.GreenCheck.Visibility = Visibility.Hidden;
                    this.ActivateButton.IsEnabled = false;
                }
            }
            else
            {
                this.RedCheck.Visibility = Visibility.Hidden;
                this.GreenCheck.Visibility = Visibility.Hidden;
                this.ActivateButton.IsEnabled = false;
                ShowErrorMessage(null);
            }
        }

        void SetHyperlinks()
        {
            MyKeyDoesntHaveDashesHyperlink.NavigateUri = new Uri("http://www.vendor.example/reflector/teacher/support/source/key-problem");
            this.PurchaseHyperlink.NavigateUri = new Uri("http://www.vendor.example/store/reflectorteacher/source/rft-purchase");
        }

        /// <summary>
        /// Swaps which pair of grids is visible; going back to the welcome panel also clears the
        /// error text.
        /// </summary>
        public void ShowEnterLicenseKey(Boolean showLicenseKey)
        {
            if (showLicenseKey)
            {
                WelcomeInfoGrid.Visibility = Visibility.Hidden;
                WelcomeButtonGrid.Visibility = Visibility.Hidden;
                LicenseGrid.Visibility = Visibility.Visible;
                LicenseButtonGrid.Visibility = Visibility.Visible;
            }
            else
            {
                WelcomeInfoGrid.Visibility = Visibility.Visible;
                WelcomeButtonGrid.Visibility = Visibility.Visible;
                LicenseGrid.Visibility = Visibility.Hidden;
                LicenseButtonGrid.Visibility = Visibility.Hidden;
                ShowErrorMessage(null);
            }
        }

        internal void ShowErrorMessage(String message)
        {
            // Both branches set the text and leave the block visible, so null or blank input
            // empties the shown message instead of hiding the block.
            if (String.IsNullOrWhiteSpace(message))
            {
                this.ErrorMessageText.Text = message;
                this.ErrorMessageText.Visibility = Visibility.Visible;// Currently, this is always visible so we just need to set the text
            }
            else
            {
                this.ErrorMessageText.Text = message;
                this.ErrorMessageText.Visibility = Visibility.Visible;
            }
        }

        #endregion
    }
}
