/*
 * Displays a code string beside a product logo. The constructor sets the icon, title, logo and
 * first code, and SetCode replaces only the text afterwards.
 */
using System.Windows;

namespace Reflector
{
    /// <summary>
    /// Interaction logic for OnScreenWindow.xaml
    /// </summary>
    public partial class OnScreenWindow : Window
    {
        public OnScreenWindow(string onScreenCode)
        {
            // Must run first, because it creates the named XAML elements that are assigned below.
            InitializeComponent();

            this.Icon = App.GetIcon();
            this.Title = "Reflector Teacher";
            
            this.LogoImage.Source = App.GetProductVariantImageSource("code-logo.png");

            this.OnScreenCodeLabel.Text = onScreenCode;
        }

        public void SetCode(string onScreenCode)
        {
            this.OnScreenCodeLabel.Text = onScreenCode;
        }
    }
}
