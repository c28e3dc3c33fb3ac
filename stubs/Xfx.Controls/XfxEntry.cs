// Stand-in for the Xfx.Controls package (not served): an Entry with the bindable ErrorText and
// ActivePlaceholderColor that the app's pages and styles set.
using Xamarin.Forms;

namespace Xfx
{
    public class XfxEntry : Entry
    {
        public static readonly BindableProperty ErrorTextProperty =
            BindableProperty.Create(nameof(ErrorText), typeof(string), typeof(XfxEntry), default(string));

        public static readonly BindableProperty ActivePlaceholderColorProperty =
            BindableProperty.Create(nameof(ActivePlaceholderColor), typeof(Color), typeof(XfxEntry), Color.Accent);

        public string ErrorText
        {
            get { return (string)GetValue(ErrorTextProperty); }
            set { SetValue(ErrorTextProperty, value); }
        }

        public Color ActivePlaceholderColor
        {
            get { return (Color)GetValue(ActivePlaceholderColorProperty); }
            set { SetValue(ActivePlaceholderColorProperty, value); }
        }
    }
}
