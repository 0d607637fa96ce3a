/*
 * Builds a feedback form in code: a type picker, an email entry, a bordered text editor and a send
 * button, all labelled with texts looked up for the language stored in the application properties.
 * Pressing send gathers device and screen details, the stored country and language, the chosen
 * type, the text and the email, and passes them to Request.SendFeedback with onResult as the
 * callback. Once a renderer is attached, the view finds its enclosing ContentPage and subscribes
 * to its Appearing and Disappearing events, so the email field is refilled each time that page
 * appears.
 */
using System;
using System.Runtime.CompilerServices;
using Dalvato.renrelor.web;
using Dalvato.Renderer;
using Dalvato.request;
using Dalvato.View;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalvato.Page
{
    public partial class FeedBackPage : ContentView
    {
        private Picker feedbackTypePicker;
        private Editor feedbackEditor;
        private Button sendButton;
        private ActivityIndicator load;
        private CountryPageLabels countryPageLabels;
        private ContentPage _parentPage;
        private FeedbackLabels feedbackLabels;
        private DownloadPageLabels downloadPageLabels;
        /// <summary>
        /// True while the handlers are attached to _parentPage, so Register and Unregister never
        /// add or remove them twice.
        /// </summary>
        private bool _registered;
        private SignInLabels signInPageLabels;
        private MaterialEntry emailEntry;

        public FeedBackPage()
        {
            InitializeComponent();
            Init();
            
        }

        public void Init()
        {
            // Each loop keeps the last label set the query yields; if a query yields none, the
            // field stays null and reading its texts below throws.
            foreach (var item in HomePage.dataAccess.GetDownloadPageLabelsFromLanguage(
                App.Current.Properties["language"] as string))
            {
                downloadPageLabels = item;
            }
            foreach (var item in HomePage.dataAccess.GetFeedbackLabelsFromLanguage(
                App.Current.Properties["language"] as string))
            {
                feedbackLabels = item;
            }
            foreach (var item in HomePage.dataAccess.GetCountryPageLabelsFromLanguage(
                App.Current.Properties["language"] as string))
            {
                countryPageLabels = item;
            }
            foreach (var item in HomePage.dataAccess.GetSignInLabelsFromLanguage(
                App.Current.Properties["language"] as string))
            {
                signInPageLabels = item;
            }

            emailEntry = new MaterialEntry()
            {
                Placeholder = signInPageLabels.EmailText,
                Margin = new Thickness(16, 16, 16, 0),
            };
            // Must run after emailEntry is created, because it writes emailEntry.Text.
            setFeedbackEmail();

            feedbackTypePicker = new MyPicker()
            {
                Title = feedbackLabels.SelectText,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(16, 16, 16, 0),
                CancelButtonText = countryPageLabels.CancelText,
            };
            // Item order matters: sendFeedback maps index 0 to "bug" and any other index to
            // "improvement".
            feedbackTypePicker.Items.Add(feedbackLabels.BugText);
            feedbackTypePicker.Items.Add(feedbackLabels.ImprovmentText);

            feedbackEditor = new Editor
            {
                Keyboard = Keyboard.Plain,
                AutoSize = EditorAutoSizeOption.Disabled,
                HeightRequest = 300,
                MaxLength = 600,
            };
            var frame = new Frame
            {
                Padding = new Thickness(8, 8, 8, 8),
                BorderColor = Color.FromHex("#ef6c0e"),
                CornerRadius = 10,
                Content = feedbackEditor,
                Margin = new Thickness(24,24,24,0),
                
        };

            sendButton = new MyButton()
            {
                Text = feedbackLabels.SendText,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 32, 0, 0),
                Padding = new Thickness(16, 16, 16, 16),
                Command = new Command(sendFeedback),
            };

            var scrollView = new ScrollView
            {
                Content = new StackLayout
                {
                    Children =
                    {
                        feedbackTypePicker,
                        emailEntry,
                        frame,
                        sendButton,
                    },
                    Padding = new Thickness(0,20,0,20),
                }
            };
            Content = scrollView;
        }


        private async void sendFeedback()
        {
            DeviceAndScreenInfo deviceAndScreenInfo = new DeviceAndScreenInfo();

            deviceAndScreenInfo.Device = DeviceInfo.Model;
            deviceAndScreenInfo.Manufacturer = DeviceInfo.Manufacturer;
            deviceAndScreenInfo.Version = DeviceInfo.VersionString;
            deviceAndScreenInfo.Platform = DeviceInfo.Platform.ToString();
            deviceAndScreenInfo.Idiom = DeviceInfo.Idiom.ToString();
            deviceAndScreenInfo.DeviceType = DeviceInfo.DeviceType.ToString();

            deviceAndScreenInfo.ScreenWidth = DeviceDisplay.MainDisplayInfo.Width.ToString();
            deviceAndScreenInfo.ScreenHeight = DeviceDisplay.MainDisplayInfo.Height.ToString();
            deviceAndScreenInfo.ScreenDensity = DeviceDisplay.MainDisplayInfo.Density.ToString();

            // GB and en are used only when the matching keys are absent; a stored value that is
            // not a string becomes null through the as cast.
            Country country = new Country() { Code = "GB", Language = "en" };
            if (Application.Current.Properties.ContainsKey("country"))
            {
                country.Code = (Application.Current.Properties["country"] as string);
            }
            if (Application.Current.Properties.ContainsKey("language"))
            {
                country.Language = (Application.Current.Properties["language"] as string);
            }

            string type = null;
            // SelectedIndex is -1 when nothing is chosen, so an untouched picker sends
            // "improvement".
            if (feedbackTypePicker.SelectedIndex == 0)
            {
                type = "bug";
            }
            else
                type = "improvement";

            // The result is reported through onResult rather than a return value, because the
            // method is async void and runs as the button command.
            await Request.SendFeedback(country, type, feedbackEditor.Text, emailEntry.Text, deviceAndScreenInfo, onResult, true);
        }

        /// <summary>
        /// The editor is cleared only on success. A message alert is shown for both outcomes, and
        /// BeginInvokeOnMainThread posts it to the main thread.
        /// </summary>
        public async void onResult(bool result, string message)
        {
            if (result)
            {
                feedbackEditor.Text = "";
            }
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Application.Current.MainPage.DisplayAlert(feedbackLabels.FeedbackText, message,
                    downloadPageLabels.OkText);
            });
        }

        /// <summary>
        /// Refreshes the email each time the parent page appears, so an email stored after Init ran
        /// still reaches the field.
        /// </summary>
        protected virtual void OnAppearing()
        {
            setFeedbackEmail();
        }

        protected virtual void OnDisappearing()
        {
            
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // A change of the Renderer property marks the view being attached to or detached from
            // a native renderer, which decides whether the page events are subscribed.
            if (propertyName.Equals("Renderer", StringComparison.OrdinalIgnoreCase))
            {
                if (DependencyService.Get<IRendererResolver>().HasRenderer(this))
                {
                    // Detaches from any previous parent before looking up a new one, so a
                    // re-parented view never keeps handlers on two pages.
                    Unregister();

                    Element element = Parent;
                    // Climbs until it reaches a ContentPage or an element with no parent; if no
                    // ContentPage is found, nothing is subscribed.
                    while (element?.Parent != null && !(element is ContentPage))
                        element = element.Parent;

                    if (element is ContentPage parentPage)
                    {
                        _parentPage = parentPage;
                        Register();
                        return;
                    }
                }
                else
                {
                    Unregister();
                }
            }
        }

        /// <summary>
        /// Does nothing without a parent page or when already registered, which keeps the handlers
        /// from being added twice.
        /// </summary>
        private void Register()
        {
            if (_parentPage != null && !_registered)
            {
                _parentPage.Appearing += OnAppearing;
                _parentPage.Disappearing += OnDisappearing;
                _registered = true;
            }
        }

        /// <summary>
        /// Also clears _parentPage, so the next Register call needs a fresh lookup from
        /// OnPropertyChanged.
        /// </summary>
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
        /// Adapts the page event signature to the parameterless virtual method of the same name.
        /// </summary>
        private void OnAppearing(object sender, EventArgs e)
        {
            OnAppearing();
        }

        private void OnDisappearing(object sender, EventArgs e)
        {
            OnDisappearing();
        }

        private void setFeedbackEmail()
        {
            string userEmail = null;
            // The email is read only when a user_id key exists; otherwise, or when the stored
            // email is not a string, the field keeps its current text.
            if (Application.Current.Properties.ContainsKey("user_id"))
            {
                userEmail = Application.Current.Properties["email"] as string;
            }
            if (userEmail != null)
            {
                emailEntry.Text = userEmail;
            }
        }
    }
}
