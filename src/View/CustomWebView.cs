/*
 * Adds two bindable properties to the Xamarin.Forms WebView: a Uri string that defaults to null
 * and an IsPdf flag that defaults to false, both settable from XAML or bindings.
 */
using System;
using Xamarin.Forms;

namespace TellaRa.View
{
    public class CustomWebView : WebView
    {
        public static readonly BindableProperty UriProperty =
            BindableProperty.Create(propertyName: "Uri",
                returnType: typeof(string),
                declaringType: typeof(CustomWebView),
                defaultValue: default(string));

        public static readonly BindableProperty IsPdfProperty =
           BindableProperty.Create(propertyName: "IsPdf",
               returnType: typeof(bool),
               declaringType: typeof(CustomWebView),
               defaultValue: false);

        /// <summary>
        /// Both wrappers go through GetValue and SetValue, so bindings and styles see the same
        /// value.
        /// </summary>
        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }

        public bool IsPdf
        {
            get { return (bool)GetValue(IsPdfProperty); }
            set { SetValue(IsPdfProperty, value); }
        }
    }
}
