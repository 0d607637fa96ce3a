/*
 * Shows support HTML in a WebView that switches between a technical body and a commercial body,
 * both taken from the support labels for the stored language. Two tappable blocks act as a switch.
 * Each tap goes through switchClick, which swaps the blocks' colours, loads the matching body and
 * records the side in commercialShown. A ContentView raises no appearing events of its own, so
 * when its Renderer property changes the view subscribes to the Appearing and Disappearing events
 * of its nearest enclosing ContentPage. On each appearance the labels are fetched again and the
 * recorded side is reloaded.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Dalvato.renrelor.web;
using Dalvato.View;
using Dalvato.env;
using Dalvato.renrelor;


namespace Dalvato.Page
{
	public class SupportPage : ContentView
	{
		private Label languageText;

		private Label bottomText;

		private StackLayout switchLeftLayout;

		private StackLayout switchRightLayout;

		private RelativeLayout mainLayout;

		private Label leftLabel;

		private Label rightLabel;

		private SupportPageLabels supportPageLabels = null;

		/// <summary>
		/// True while the commercial body is shown; OnAppearing reads it to reload the same side.
		/// </summary>
		private bool commercialShown;

		private SupportWebView webView;

		/// <summary>
		/// The page whose Appearing and Disappearing events are subscribed; _registered tells
		/// whether the handlers are attached, so they are never added twice.
		/// </summary>
		private ContentPage _parentPage;

		bool _registered;

		public SupportPage()
		{
			// Null when no language is stored yet; the texts then fall back to English.
			var language = Application.Current.Properties.ContainsKey("language") ? Application.Current.Properties ["language"] as string : null;

			// Keeps the last label returned, using English when no language is stored; if nothing
			// is returned the field stays null.
			foreach (SupportPageLabels label in HomePage.dataAccess.GetSupportPageLabelsFromLanguage(language ?? "en")) {
				this.supportPageLabels = label;
			}

			var dataTemplate = new DataTemplate(typeof(ContactCell));

			ObservableCollection<Contact> contactList = new ObservableCollection<Contact>();

			contactList.Add(new Contact {
				Name = "Technical Helpline",
				Phone = "+1 555 0100",
				Email = "helpline@support.example"
			});

			contactList.Add(new Contact {
				Name = "Technical Helpline FREE Way",
				Phone = "+1 555 0101",
				Email = "freeway@support.example"
			});

			// Starts with the English postscript and replaces it with the stored language's
			// version when a language is set; it becomes the contact list footer.
			String ps = Dalvato.env.LanguageEnvironment.getPostScriptum("en");

			if (language != null) {
				ps = Dalvato.env.LanguageEnvironment.getPostScriptum(language);
			}

			this.bottomText = new Label {
				Text = ps,
				TextColor = Color.FromHex("#555"),
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				Margin = new Thickness(16, 4, 16, 0),
				FontFamily = Device.OnPlatform<string>("Raleway-Regular.ttf#Raleway-Regular", "Raleway-Regular.ttf#Raleway-Regular", "Comic Sans MS")
			};

			// ListView
			ListView cellsListView = new ListView { HasUnevenRows = true };
			cellsListView.ItemsSource = contactList;
			cellsListView.ItemTemplate = dataTemplate;
			cellsListView.SeparatorVisibility = SeparatorVisibility.None;
			cellsListView.VerticalOptions = LayoutOptions.Start;
			cellsListView.Footer = bottomText;

			try {

				// The support text in English when no language is stored.
				String supportText = Dalvato.env.LanguageEnvironment.getSupport("en");
				if (language != null) {
					supportText = Dalvato.env.LanguageEnvironment.getSupport(language);
				}

				this.languageText = new MyLabel {
					Text = supportText,
					FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					Margin = new Thickness(16, 16, 16, 0)
				};

				mainLayout = new RelativeLayout { VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.FillAndExpand };

				// The left block starts selected (orange fill, white text) and the right one
				// unselected, matching what switchClick(0) sets and the technical body loaded
				// below.
				this.switchLeftLayout = new StackLayout
				{
					WidthRequest = 120,
					HeightRequest = 24,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					BackgroundColor = Color.FromHex("#ef6c0e"),
					Padding = new Thickness(4, 4, 4, 4)
				};

				// Tapping the left block selects the technical side, and tapping the right block
				// selects the commercial side.
				this.switchLeftLayout.GestureRecognizers.Add(new Xamarin.Forms.TapGestureRecognizer
				{
					Command = new Xamarin.Forms.Command(switchLClick)
				});

				this.switchRightLayout = new StackLayout
				{
					WidthRequest = 120,
					HeightRequest = 24,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					BackgroundColor = Color.FromHex("#ffffff"),
					Padding = new Thickness(4, 4, 4, 4)
				};

				this.switchRightLayout.GestureRecognizers.Add(new Xamarin.Forms.TapGestureRecognizer
				{
					Command = new Xamarin.Forms.Command(switchRClick)
				});

				// The switch labels get no text here; OnAppearing fills them from the current
				// labels.
				this.leftLabel = new MyLabel
				{
					FontSize = 18,
					HorizontalTextAlignment = TextAlignment.Center,
					TextColor = Color.FromHex("#ffffff")
				};
			} catch (Exception) {
				
			}

			this.rightLabel = new MyLabel
			{
				FontSize = 18,
				HorizontalTextAlignment = TextAlignment.Center,
				TextColor = Color.FromHex("#ef6c0e")
			};

			// Starts on the technical side, consistent with the initial BodyTech source.
			this.commercialShown = false;

			switchLeftLayout.Children.Add(leftLabel);
			switchRightLayout.Children.Add(rightLabel);

			webView = new SupportWebView
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Source = new HtmlWebViewSource
				{
					Html = supportPageLabels.BodyTech
				}
			};



			webView.Navigating += OnNavigating;

			StackLayout tempContentView = new StackLayout();
			tempContentView.Children.Add(mainLayout);
			tempContentView.Children.Add(webView);
			this.Content = tempContentView;
		}

		public void switchLClick()
		{
			switchClick(0);
		}

		public void switchRClick()
		{
			switchClick(1);
		}

		/// <summary>
		/// Mail and phone links are handed to the device through Device.OpenUri, and the WebView's
		/// own navigation is cancelled; any other URL loads in the WebView as usual.
		/// </summary>
		void OnNavigating(object sender, WebNavigatingEventArgs e)
		{
			// Cancel navigation based on a condition

			if (e.Url.StartsWith("mailto") || e.Url.StartsWith("tel"))
			{
				Device.OpenUri(new Uri(e.Url));
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Shows the side x names: 0 technical, 1 commercial.
		/// </summary>
		public void switchClick(int x)
		{
			// Any value other than 0 or 1 changes neither colours nor source but still sets
			// commercialShown to false; for example, switchClick(2) leaves the view as it was and
			// records the technical side.
			if (x == 0)
			{
				leftLabel.TextColor = Color.FromHex("#ffffff");
				this.switchLeftLayout.BackgroundColor = Color.FromHex("#ef6c0e");
				rightLabel.TextColor = Color.FromHex("#ef6c0e");
				this.switchRightLayout.BackgroundColor = Color.FromHex("#ffffff");

				webView.Source = new HtmlWebViewSource
				{
					Html = supportPageLabels.BodyTech
				};
			}
			else if (x == 1)
			{
				leftLabel.TextColor = Color.FromHex("#ef6c0e");
				this.switchLeftLayout.BackgroundColor = Color.FromHex("#ffffff");
				rightLabel.TextColor = Color.FromHex("#ffffff");
				this.switchRightLayout.BackgroundColor = Color.FromHex("#ef6c0e");

				webView.Source = new HtmlWebViewSource
				{
					Html = supportPageLabels.BodyComm
				};
			}

			// The flag names the page now shown: true means commercial.
			this.commercialShown = x == 1;

		}

		/// <summary>
		/// Runs when the enclosing page appears. It re-reads the labels for the stored language, or
		/// English when no key is set, then fills the switch texts and reloads the body for the
		/// side in commercialShown, so the texts follow the current language.
		/// </summary>
		protected virtual void OnAppearing()
		{
			// effettuiamo la chiamata di recupero per le labels correnti
			foreach (Dalvato.renrelor.web.SupportPageLabels label in HomePage.dataAccess.GetSupportPageLabelsFromLanguage(Application.Current.Properties.ContainsKey("language") ? Application.Current.Properties ["language"] as string : "en")) {
				this.supportPageLabels = label;
			}

			// ora aggiorniamo
			this.leftLabel.Text = supportPageLabels.LabelTech;
			this.rightLabel.Text = supportPageLabels.LabelComm;


			if (commercialShown == true)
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

		/// <summary>
		/// Reacts only to the Renderer property. When a renderer exists, any earlier subscription
		/// is dropped before the nearest ContentPage is looked up and subscribed; when there is no
		/// renderer, the view only unsubscribes.
		/// </summary>
		protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] String propertyName = null)
		{
			base.OnPropertyChanged(propertyName);

			if (propertyName.Equals("Renderer", StringComparison.OrdinalIgnoreCase))
			{
				var rendererResolver = DependencyService.Get<IRendererResolver>();

				if (rendererResolver.HasRenderer(this))
				{
					Unregister();

					// Get parent page
					var parentPage = Parent;

					// Climbs the Parent chain until it reaches a ContentPage or an ancestor
					// without a parent; under ServicesTabs this is the ContentPage wrapping this
					// view. If the top is not a ContentPage, the cast below yields null and
					// nothing is subscribed.
					while (parentPage?.Parent != null && !(parentPage is ContentPage))
					{
						parentPage = parentPage.Parent;
					}

					var page = parentPage as ContentPage;

					if (page != null)
					{
						_parentPage = page;
						Register();
					}
				}
				else
				{
					Unregister();
				}
			}
		}

		void Register()
		{
			if (_parentPage != null && !_registered)
			{
				_parentPage.Appearing += OnAppearing;
				_parentPage.Disappearing += OnDisappearing;
				_registered = true;
			}
		}

		/// <summary>
		/// Also clears _parentPage, so Register does nothing until a new page has been found.
		/// </summary>
		void Unregister()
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
		/// These adapters give the parameterless overloads the event-handler signature the page
		/// events require.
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
