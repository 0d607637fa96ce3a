/*
 * Shows localized support content in a web view with a two-sided switch between a technical and a
 * commercial HTML body. The constructor loads SupportPageLabels for the stored language, or
 * English when none is stored, builds the controls and ends on the commercial side through
 * switchClick(1). Because a ContentView raises no appearing events of its own, OnPropertyChanged
 * watches for a renderer to be attached, finds the enclosing ContentPage and subscribes to its
 * Appearing and Disappearing events. On each appearing the labels are read again and the switch
 * texts and the current body are refreshed, so a language change shows up.
 */
using System;
using Dalvato.env;
using Dalvato.renrelor;
using Xamarin.Forms;
using Dalvato.renrelor.web;
using System.Collections.ObjectModel;
using Dalvato.View;

namespace Dalvato.Page
{
    public class CommercialSupportPage
        : ContentView
    {
        Label languageText;
        Label bottomText;
        StackLayout switchLeftLayout;
        StackLayout switchRightLayout;
        RelativeLayout mainLayout;
        Label leftLabel;
        Label rightLabel;
        /// <summary>
        /// Read again on each OnAppearing, so it follows the language stored at that time.
        /// </summary>
        SupportPageLabels supportPageLabels;
        /// <summary>
        /// True means the commercial body is currently shown. Each switchClick sets it.
        /// </summary>
        bool commercialShown;
        SupportWebView webView;

        /// <summary>
        /// These two track the ContentPage whose Appearing and Disappearing events are subscribed;
        /// Register and Unregister keep them in step so the handlers are not attached twice.
        /// </summary>
        ContentPage _parentPage;
        bool _registered;


        public CommercialSupportPage()
        {
            // Null when no language is stored yet; the texts then fall back to English.
            var language = Application.Current.Properties.ContainsKey("language") ? Application.Current.Properties["language"] as String : null;

            // The loop keeps the last row returned; the body HTML used below comes from it.
            foreach (SupportPageLabels supportPageLabel in HomePage.dataAccess.GetSupportPageLabelsFromLanguage(language ?? "en"))
            {
                supportPageLabels = supportPageLabel;

            }

            DataTemplate contactTemplate = new DataTemplate(typeof(ContactCell));
            // Fixed entries shown through ContactCell rows; they do not come from the label data.
            ObservableCollection<Contact> contacts = new ObservableCollection<Contact>
            {
                new Contact
                {
                    Name = "Technical Helpline",
                    Phone = "+00 0000 000 300",
                    Email = "helpline@vendor.example"
                },
                new Contact
                {
                    Name = "Technical Helpline FREE Way",
                    Phone = "+00 0000 000 250",
                    Email = "freeway@vendor.example"
                }
            };

            // Post-script text for the list footer: the English text first, replaced when a
            // language is stored.
            var languageBottomText = LanguageEnvironment.getPostScriptum("en");
            if (language != null)
            {
                languageBottomText = LanguageEnvironment.getPostScriptum(language);
            }

            bottomText = new Label
            {
                Text = languageBottomText,
                TextColor = Color.FromHex("#555"),
                Margin = new Thickness(16, 4, 16, 0),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                FontFamily = Device.OnPlatform(
                       "Raleway-Regular.ttf#Raleway-Regular", "Raleway-Regular.ttf#Raleway-Regular", "Comic Sans MS")
            };

            ListView contactList = new ListView
            {
                HasUnevenRows = true,
                ItemsSource = contacts,
                ItemTemplate = contactTemplate,
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalOptions = LayoutOptions.Start,
                Footer = bottomText
            };

            try
            {
                // Same English-then-stored-language pattern for the intro text.
                var languageText = LanguageEnvironment.getSupport("en");
                if (language != null)
                {
                    languageText = LanguageEnvironment.getSupport(language);
                }

                this.languageText = new MyLabel
                {
                    Text = languageText,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Margin = new Thickness(16, 16, 16, 0)
                };

                mainLayout = new RelativeLayout
                {
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };


                // The left side starts highlighted with an orange background, matching the
                // technical body the web view is first given; switchClick(1) at the end flips both
                // sides.
                this.switchLeftLayout = new StackLayout
                {
                    WidthRequest = 120,
                    HeightRequest = 24,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.FromHex("#ef6c0e"),
                    Padding = new Thickness(4, 4, 4, 4),
                    GestureRecognizers = {
                        new TapGestureRecognizer
                        {
                            // Both tap handlers go through switchClick with their side: 0 is
                            // technical, 1 commercial.
                            Command = new Command(switchLClick)
                        }
                    }
                };

                this.switchRightLayout = new StackLayout
                {
                    WidthRequest = 120,
                    HeightRequest = 24,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.FromHex("#ffffff"),
                    Padding = new Thickness(4, 4, 4, 4),
                    GestureRecognizers = {
                        new TapGestureRecognizer
                        {
                            Command = new Command(switchRClick)
                        }
                    }
                };

                this.leftLabel = new MyLabel
                {
                    FontSize = 18,
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = Color.FromHex("#ffffff")
                };
            }
            catch (Exception)
            {

            }

            // The text of both switch labels is set only in OnAppearing, from LabelTech and
            // LabelComm.
            this.rightLabel = new MyLabel
            {
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex("#ef6c0e")
            };

            // Starts false; the switchClick(1) call below shows the commercial body and sets the
            // flag true.
            commercialShown = false;


            this.switchLeftLayout.Children.Add(this.leftLabel);
            this.switchRightLayout.Children.Add(this.rightLabel);

            // Loaded with BodyTech at first; the switchClick(1) at the end of the constructor
            // replaces it with BodyComm.
            webView = new SupportWebView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = new HtmlWebViewSource
                {
                    Html = supportPageLabels.BodyTech
                }
            };
            // Lets mailto and tel links open outside the web view; see OnNavigating.
            webView.Navigating += OnNavigating;

            var layout = new StackLayout
            {
                Children = { mainLayout, webView }
            };

            Content = layout;

            commercialShown = false;
            // This highlights the right-hand side, loads BodyComm and sets commercialShown to true.
            switchClick(1);

        }

        public void switchLClick()
        {
            switchClick(0);
        }

        public void switchRClick()
        {
            switchClick(1);

        }

        void OnNavigating(object sender, WebNavigatingEventArgs e)
        {
            // Any other URL is left to load in the web view as usual.
            if (e.Url.StartsWith("mailto") || e.Url.StartsWith("tel"))
            {
                //user tapped on mailto link.. so we need to stop the webView from navigating
                Device.OpenUri(new Uri(e.Url));
                e.Cancel = true; // stop the webView from navigating
            }
        }

        /// <summary>
        /// Shows the side x names: 0 technical, 1 commercial. commercialShown is true afterwards
        /// when commercial is shown.
        /// </summary>
        public void switchClick(int x)
        {

            // x == 0 gives a white left label on orange and an orange right label on white with
            // BodyTech; x == 1 is the mirror image with BodyComm.
            if (x == 0)
            {
                leftLabel.TextColor = Color.FromHex("#ffffff");
                switchLeftLayout.BackgroundColor = Color.FromHex("#ef6c0e");
                rightLabel.TextColor = Color.FromHex("#ef6c0e");
                switchRightLayout.BackgroundColor = Color.FromHex("#ffffff");

                webView.Source = new HtmlWebViewSource
                {
                    Html = supportPageLabels.BodyTech
                };
            }

            else if (x == 1)
            {

                leftLabel.TextColor = Color.FromHex("#ef6c0e");
                switchLeftLayout.BackgroundColor = Color.FromHex("#ffffff");
                rightLabel.TextColor = Color.FromHex("#ffffff");
                switchRightLayout.BackgroundColor = Color.FromHex("#ef6c0e");

                webView.Source = new HtmlWebViewSource
                {
                    Html = supportPageLabels.BodyComm
                };
            }

            // Any other x leaves the colours and body as they were but still sets the flag to
            // false, so the next OnAppearing loads BodyTech.
            commercialShown = x == 1;

        }

        protected virtual void OnAppearing()
        {
            // Reloads by the currently stored language, falling back to en, since it may have
            // changed since construction.
            foreach (SupportPageLabels supportPageLabel in HomePage.dataAccess.GetSupportPageLabelsFromLanguage(Application.Current.Properties.ContainsKey("language") ? Application.Current.Properties["language"] as String : "en"))
            {
                supportPageLabels = supportPageLabel;

            }
            leftLabel.Text = supportPageLabels.LabelTech;
            rightLabel.Text = supportPageLabels.LabelComm;

            // Keeps the side the user last picked rather than going back to the constructor's
            // commercial default.
            if (commercialShown)
            {
                webView.Source = new HtmlWebViewSource
                {
                    Html = supportPageLabels.BodyComm
                };
            }
            else
            {
                webView.Source = new HtmlWebViewSource
                {
                    Html = supportPageLabels.BodyTech
                };
            }

        }

        protected virtual void OnDisappearing()
        {

        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Renderer changes when the view gets or loses a native renderer; only then is the
            // page event wiring redone.
            if (propertyName.Equals("Renderer", StringComparison.OrdinalIgnoreCase))
            {
                var rendererResolver = DependencyService.Get<IRendererResolver>();
                if (rendererResolver.HasRenderer(this))
                {
                    // Detaches first so a re-render onto another page does not leave handlers on
                    // the old page or add a second set.
                    Unregister();

                    Element element = Parent;
                    // Climbs the Parent chain to the nearest ContentPage; if the root is reached
                    // without finding one, nothing is registered.
                    while (element?.Parent != null && !(element is ContentPage))
                    {
                        element = element.Parent;
                    }

                    var parentPage = element as ContentPage;
                    if (parentPage != null)
                    {
                        _parentPage = parentPage;
                        Register();
                    }
                }
                else
                {
                    // With no renderer the page events are dropped and _parentPage is cleared.
                    Unregister();
                }
            }
        }

        private void Register()
        {
            if (_parentPage != null && !_registered)
            {
                _parentPage.Appearing += OnAppearing;
                _parentPage.Disappearing += OnDisappearing;
                _registered = true;
            }
        }

        private void Unregister()
        {
            if (_parentPage != null && _registered)
            {
                _parentPage.Appearing -= OnAppearing;
                _parentPage.Disappearing -= OnDisappearing;
                _registered = false;
                _parentPage = null;
            }
        }

        /// <summary>
        /// Adapters from the page's event signature to the parameterless hooks above.
        /// </summary>
        void OnAppearing(object sender, EventArgs e)
        {
            OnAppearing();
        }

        void OnDisappearing(object sender, EventArgs e)
        {
            OnDisappearing();
        }
    }

}
