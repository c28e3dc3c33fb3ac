/*
 * Builds a page that shows a web address in a WebView, below a toolbar with back and forward
 * buttons, and hides the navigation bar. The back button steps back through the WebView history.
 * Once no history is left, it pops the page off the navigation stack. When the constructor's
 * loading flag is true, the Navigating and Navigated handlers show and hide a loading dialog, so
 * each navigation start is paired with its completion.
 */
using System;
using Xamarin.Forms;

namespace TellaRa.View
{
    public class InAppBrowserCode : ContentPage
    {
        private WebView webView;

        /// <summary>
        /// Set once in the constructor; decides whether navigation shows the loading dialog.
        /// </summary>
        private bool _loading;

        public InAppBrowserCode(string URL, string titulo, bool loading = true)
        {
            _loading = loading;

            NavigationPage.SetHasNavigationBar(this, false);

            Title = titulo;

            var scrl = new ScrollView
            {
                Orientation = ScrollOrientation.Vertical,
            };

            var content = new StackLayout
            {
                Spacing = 0
            };

            var toolbar = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            var backButton = new Button
            {
                Text = "Voltar",
                BackgroundColor = Color.Transparent,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.Start,
            };
            backButton.Clicked += backButtonClicked;

            var forwardButton = new Button
            {
                Text = "Avançar",
                BackgroundColor = Color.Transparent,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.EndAndExpand,
            };
            forwardButton.Clicked += forwardButtonClicked;

            webView = new WebView
            {
                Source = URL,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            webView.Navigated += webviewNavigated;
            webView.Navigating += webviewNavigating;

            // Requires a Color resource keyed "Primary" in the application resources; if the key
            // is missing, the indexer throws while the page is being built.
            toolbar.BackgroundColor = (Color)Application.Current.Resources["Primary"];
            toolbar.Children.Add(backButton);
            toolbar.Children.Add(forwardButton);
            content.Children.Add(toolbar);
            content.Children.Add(webView);

            scrl.Content = content;

            this.Content = scrl;
        }

        void backButtonClicked(object sender, EventArgs e)
        {
            if (webView.CanGoBack)
            {
                webView.GoBack();
            }
            else
            {
                // PopAsync is not awaited, so the handler returns before the pop finishes.
                this.Navigation.PopAsync();
            }
        }

        void webviewNavigating(object sender, WebNavigatingEventArgs e)
        {
            if (_loading)
            {
                Acr.UserDialogs.UserDialogs.Instance.ShowLoading();
            }
        }

        void webviewNavigated(object sender, WebNavigatedEventArgs e)
        {
            if (_loading)
            {
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
        }

        void forwardButtonClicked(object sender, EventArgs e)
        {
            // With no forward history, a tap does nothing.
            if (webView.CanGoForward)
            {
                webView.GoForward();
            }
        }
    }
}
