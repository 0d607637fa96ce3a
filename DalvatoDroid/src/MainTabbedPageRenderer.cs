/*
 * Android renderers that adapt Forms pages to the native bottom tab bar and to the toolbar with id
 * toolbarId in MainActivity. The tabbed renderer finds the navigation bar in its own view tree,
 * restyles its labels and intercepts selection so the main tabs can swap content. The
 * update-center, Digital Academy and backable-page renderers each subscribe to their page's
 * CallToNativeMethod event, cast the args to ValueChangedEventArgs and show a toolbar button when
 * NewValue is 1.0, hiding it for any other value. Every toolbar renderer looks the toolbar up on
 * the activity, so the buttons they toggle belong to one toolbar shared across pages. The web view
 * renderer passes touch and generic motion events to a gesture detector.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android.AppCompat;
using Xamarin.Forms.Platform.Android;
using Google.Android.Material.BottomNavigation;
using Android.Content;
using Android.Widget;
using Android.Views;
using Dalvato.Page;
using Google.Android.Material.Internal;
using Google.Android.Material.Navigation;
using Android.Runtime;

[assembly: ExportRenderer(typeof(Dalvato.Page.MainPageTabs), typeof(Dalvato.Droid.MainTabbedPageRenderer))]
[assembly: ExportRenderer(typeof(Dalvato.Page.UpdateCenterPage), typeof(Dalvato.Droid.UpdateCenterPageRenderer))]
[assembly: ExportRenderer(typeof(Dalvato.View.MyWebView), typeof(Dalvato.Droid.MyWebViewRender))]
[assembly: ExportRenderer(typeof(Dalvato.Page.DigitalAcademyPage), typeof(Dalvato.Droid.DAPageRenderer))]
// Every other ContentPage shown in the NavigationPage: its back arrow becomes the toolbar's backButton.
[assembly: ExportRenderer(typeof(Xamarin.Forms.ContentPage), typeof(Dalvato.Droid.NavigationPageRenderer))]
[assembly: ExportRenderer(typeof(Dalvato.Page.BackableContentPage), typeof(Dalvato.Droid.BackableContentPageRenderer))]

namespace Dalvato.Droid
{
    /// <summary>
    /// Registers itself as both the selected and the reselected listener on the bottom bar, so
    /// every tab tap, including a tap on the current tab, reaches MainPageTabs.
    /// </summary>
    public class MainTabbedPageRenderer : TabbedPageRenderer, NavigationBarView.IOnItemReselectedListener, NavigationBarView.IOnItemSelectedListener
    {

        /// <summary>
        /// Set once in OnElementChanged and read by both listener methods.
        /// </summary>
        Google.Android.Material.Navigation.NavigationBarView bottomNavigationView;

        public MainTabbedPageRenderer(Android.Content.Context context) : base(context)
        {

		}

		protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<TabbedPage> e)
		{
			base.OnElementChanged(e);

			if (e.NewElement != null)
			{
				bottomNavigationView = GetBottomNavigationView();
				bottomNavigationView.SetOnItemReselectedListener(this);
				bottomNavigationView.SetOnItemSelectedListener(this);

				SetMultilineTitle(bottomNavigationView);
				// The first tab starts uncheckable, so it is not drawn as checked until a
				// selection or reselection makes it checkable again.
				bottomNavigationView.Menu.GetItem(0).SetCheckable(false);
			}

		}


		/// <summary>
		/// Relies on the Material view layout: child 0 of the bar is the menu view, and child 1 of
		/// each item view is a BaselineLayout holding the small and large label TextViews. A
		/// different layout makes the casts yield null.
		/// </summary>
		private void SetMultilineTitle(Google.Android.Material.Navigation.NavigationBarView bottomNavigationView)
        {
			var mainView = bottomNavigationView.GetChildAt(0) as BottomNavigationMenuView;

			bottomNavigationView.SetPadding(0, 0, 0, 0);
			for (int i = 0; i < mainView.ChildCount; i++)
			{

				BottomNavigationItemView item = mainView.GetChildAt(i) as BottomNavigationItemView;
				// Each width check assigns 95, so the icon size is 95 for any page width, for
				// example 95 at a width of 1500.
				int iconDimen = 95;
				double w = Xamarin.Forms.Application.Current.MainPage.Width;
				if (w > 720) iconDimen = 95;
				if (w > 1024) iconDimen = 95;
				if (w > 1440) iconDimen = 95;
				item.SetIconSize(iconDimen);
				var mainContent = item.GetChildAt(1) as BaselineLayout;

				TextView smallText = (TextView)mainContent.GetChildAt(0);
				TextView largeText = (TextView)mainContent.GetChildAt(1);
				styleTextView(smallText);
				styleTextView(largeText);
			}
		}


		/// <summary>
		/// Gives each label 4 px padding and exactly two lines, centred, so long tab titles wrap
		/// instead of being cut off.
		/// </summary>
		private void styleTextView(TextView textView)
        {
			textView.SetPadding(4, 4, 4, 4);
			textView.SetLines(2);
			textView.Gravity = GravityFlags.CenterHorizontal;
		}




		/// <summary>
		/// Searches only two levels deep: the renderer's direct child view groups and their
		/// children. It returns the first NavigationBarView it finds, or null if there is none.
		/// </summary>
		private NavigationBarView GetBottomNavigationView()
		{
			for (int i = 0; i < ViewGroup.ChildCount; i++)
			{
				ViewGroup viewGroup = ViewGroup.GetChildAt(i) as ViewGroup;
				if (viewGroup != null)
				{
					for (int j = 0; j < viewGroup.ChildCount; j++)
					{
						NavigationBarView bottomNavigationView = viewGroup.GetChildAt(j) as NavigationBarView;
						if (bottomNavigationView != null)
						{
							return bottomNavigationView;
						}
					}
				}
			}

			return null;

		}

		/// <summary>
		/// Replacing the bar's selected listener takes over the base renderer's handling, so this
		/// method forwards to the base after letting the main tabs swap content.
		/// </summary>
		bool NavigationBarView.IOnItemSelectedListener.OnNavigationItemSelected(IMenuItem item)
		{
			MainPageTabs mpTabs = Element as MainPageTabs;
			if (mpTabs != null)
			{
				if (bottomNavigationView != null && bottomNavigationView.Menu != null && bottomNavigationView.Menu.GetItem(0) != null)
				{
					bottomNavigationView.Menu.GetItem(0).SetCheckable(true);
				}
				mpTabs.switchHomeCarouselAndProductPageContent();
			}

			// The base result decides whether the tapped item is shown as selected and whether the
			// Forms tab changes.
			return base.OnNavigationItemSelected(item);
		}

		/// <summary>
		/// Runs only for a tap on the tab that is already selected. It swaps content as a selection
		/// does but does not call the base, so the current tab stays as it is.
		/// </summary>
		void NavigationBarView.IOnItemReselectedListener.OnNavigationItemReselected(IMenuItem item)
		{

            MainPageTabs mpTabs = Element as MainPageTabs;
            if (mpTabs != null)
            {
                bottomNavigationView.Menu.GetItem(0).SetCheckable(true);
                mpTabs.switchHomeCarouselAndProductPageContent();
            }
        }

    }

    /// <summary>
    /// Typed for ContentView but casts Element to UpdateCenterPage, so it only acts on that page.
    /// </summary>
    public class UpdateCenterPageRenderer : Xamarin.Forms.Platform.Android.VisualElementRenderer<Xamarin.Forms.ContentView>, Android.Views.View.IOnClickListener
    {
        private Android.Views.View ucPrefsButton;
        private Page.UpdateCenterPage updateCenterPage;
        private AndroidX.AppCompat.Widget.Toolbar toolbar;
        /// <summary>
        /// Stored so that the same delegate instance can be removed from the page's event when the
        /// element changes and in Dispose.
        /// </summary>
        private EventHandler callToNativeHandler;

        public UpdateCenterPageRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.ContentView> e)
        {
            base.OnElementChanged(e);
            
            // Unsubscribes from the previous page before updateCenterPage is overwritten below;
            // reversing these steps would leave the old page holding this renderer.
            if (e.OldElement != null) {
                updateCenterPage.CallToNativeMethod -= callToNativeHandler;
            }
            if (e.NewElement != null) {
                updateCenterPage = (base.Element as UpdateCenterPage);
                callToNativeHandler = (object sender, EventArgs arg) =>
                {
                    // A value of 1.0 shows the preferences button, and any other value hides it.
                    if((arg as ValueChangedEventArgs).NewValue == 1.0)
                    {
                        setToolBarIcon();
                    }
                    else
                    {
                        removeToolBarIcon();
                    }
                }; 
                updateCenterPage.CallToNativeMethod += callToNativeHandler;
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (updateCenterPage != null)
            {
                updateCenterPage.CallToNativeMethod -= callToNativeHandler;
            }
        }

        /// <summary>
        /// The toolbar is only looked up at layout, so an event that arrives before the first
        /// layout finds toolbar null and shows nothing.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
            this.toolbar = ((base.Context as MainActivity)!.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Dalvato.Droid.Resource.Id.toolbarId));
        }

        public void OnClick(Android.Views.View? v)
        {
            if(updateCenterPage != null)
            {
                updateCenterPage.navigateToUcPrefs();
            }
        }

        /// <summary>
        /// Shows the button and makes this renderer its click handler, so a tap calls
        /// navigateToUcPrefs.
        /// </summary>
        private void setToolBarIcon()
        {
            if (this.toolbar != null)
            {
                ucPrefsButton = this.toolbar.FindViewById(Dalvato.Droid.Resource.Id.ucPrefsButton);
                ucPrefsButton.Visibility = ViewStates.Visible;
                ucPrefsButton.SetOnClickListener(this);
            }
        }

        private void removeToolBarIcon()
        {
            if (this.ucPrefsButton != null)
            {
                ucPrefsButton.Visibility = ViewStates.Gone;
            }
        }

    }

    /// <summary>
    /// Uses a parameterless constructor, and a single gesture detector that lives as long as the
    /// renderer.
    /// </summary>
    public class MyWebViewRender : WebViewRenderer
    {
        MyGestureListener _listener;
        GestureDetector _detector;

        /// <summary>
        /// The listener and the detector are created once per renderer and reused for every event.
        /// </summary>
        public MyWebViewRender()
        {
            _listener = new MyGestureListener();
            _detector = new GestureDetector(_listener);
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);

            if (this.Control != null)
            {
                // Pages loaded from file URLs, such as the asset base, may not read content of
                // other origins.
                Control.Settings.AllowUniversalAccessFromFileURLs = false;
            }

            // Subscribes only on the first attach, when there is no old element, so the handlers
            // are not added a second time if the element is replaced.
            if (e.OldElement == null)
            {
                GenericMotion += HandleGenericMotion;
                Touch += HandleTouch;
            }

        }

        /// <summary>
        /// Both touch and generic motion events go to the same detector, so the listener sees both
        /// kinds of input.
        /// </summary>
        void HandleTouch(object sender, Android.Views.View.TouchEventArgs e)
        {
            _detector.OnTouchEvent(e.Event);
        }

        void HandleGenericMotion(object sender, Android.Views.View.GenericMotionEventArgs e)
        {
            _detector.OnTouchEvent(e.Event);
        }

    }

    /// <summary>
    /// Shows the filter button on the shared toolbar while DigitalAcademyPage reports 1.0.
    /// </summary>
    public class DAPageRenderer : Xamarin.Forms.Platform.Android.VisualElementRenderer<Xamarin.Forms.ContentPage>, Android.Views.View.IOnClickListener
    {
        private Android.Views.View filterButton;
        private Page.DigitalAcademyPage digitalAcademyPage;
        private AndroidX.AppCompat.Widget.Toolbar toolbar;

        public DAPageRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.ContentPage> e)
        {
            base.OnElementChanged(e);

            // The page is subscribed on each new element; unsubscription happens only in Dispose.
            if (e.NewElement != null)
            {
                digitalAcademyPage = (base.Element as Page.DigitalAcademyPage);
                digitalAcademyPage.CallToNativeMethod +=
                    new EventHandler(onFilterEvent);
            }
        }

        /// <summary>
        /// As in the update-center renderer, the toolbar is known only after the first layout.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
            this.toolbar = ((base.Context as MainActivity)!.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Dalvato.Droid.Resource.Id.toolbarId));
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // A new delegate built from the same method and target is equal to the one that was
            // added, so this removes the original subscription.
            digitalAcademyPage.CallToNativeMethod -=
                   new EventHandler(onFilterEvent);
        }

        public void OnClick(Android.Views.View? v)
        {
            if (digitalAcademyPage != null)
            {
                digitalAcademyPage.openFilterPopup();
            }
        }

        /// <summary>
        /// The visibility check keeps repeated 1.0 events from re-registering the click listener
        /// while the button is already shown.
        /// </summary>
        private void setToolBarIcon()
        {
            if (this.toolbar != null)
            {
                filterButton = this.toolbar.FindViewById(Dalvato.Droid.Resource.Id.filterButton);
                if(filterButton.Visibility != ViewStates.Visible)
                {
                    filterButton.Visibility = ViewStates.Visible;
                    filterButton.SetOnClickListener(this);
                }      
            }
        }

        /// <summary>
        /// Clears the listener as well as hiding the button, so a hidden filter button cannot call
        /// back into this renderer.
        /// </summary>
        private void removeToolBarIcon()
        {
            if (this.filterButton != null)
            {
                filterButton.SetOnClickListener(null);
                filterButton.Visibility = ViewStates.Gone;
            }
        }

        public void onFilterEvent(object sender, EventArgs e)
        {
            if ((e as ValueChangedEventArgs).NewValue == 1.0)
            {
                setToolBarIcon();
            }
            else
            {
                removeToolBarIcon();
            }
        }
    }

    /// <summary>
    /// Default renderer for ContentPages: it swaps the toolbar's own navigation icon for the
    /// layout's custom back button, which pops the page.
    /// </summary>
    public class NavigationPageRenderer : Xamarin.Forms.Platform.Android.PageRenderer, Android.Views.View.IOnClickListener
    {

        private Android.Views.View backButton;

        private Xamarin.Forms.Page contentPage;

        private  AndroidX.AppCompat.Widget.Toolbar toolbar;

        public NavigationPageRenderer(Android.Content.Context context) : base(context)
        {
        }

        public void OnClick(Android.Views.View? v)
        {
            
            contentPage.Navigation.PopAsync();
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Page> e)
        {
           
            base.OnElementChanged(e);
            contentPage = base.Element;

            // Reads the toolbar at element change rather than at layout, so the state of the back
            // button follows the page being attached.
            toolbar = (base.Context as MainActivity)!.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Dalvato.Droid.Resource.Id.toolbarId);

            if (toolbar != null)
            {
                backButton = toolbar.FindViewById(Dalvato.Droid.Resource.Id.backButton);

                // A navigation icon is present only when the toolbar offers back navigation. In
                // that case the icon is removed and the custom button takes its place; otherwise
                // the custom button is hidden and detached.
                if (toolbar.NavigationIcon != null)
                {
                    toolbar.NavigationIcon = null;
                    backButton.Visibility = ViewStates.Visible;
                    backButton.SetOnClickListener(this);
                }
                else
                {
                    backButton.Visibility = ViewStates.Gone;
                    backButton.SetOnClickListener(null);
                }
            }
        }

        /// <summary>
        /// Hides the shared back button when this page's renderer goes away, so the next page
        /// starts with it hidden unless its own renderer shows it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (backButton != null)
            {
                backButton.Visibility = ViewStates.Gone;
                backButton.SetOnClickListener(null);
            }
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
        }

    }

    /// <summary>
    /// Shows the custom back button on the shared toolbar for BackableContentPage, and lets the
    /// page switch it on and off through CallToNativeMethod.
    /// </summary>
    public class BackableContentPageRenderer : Xamarin.Forms.Platform.Android.PageRenderer, Android.Views.View.IOnClickListener
    {
        private Android.Views.View backButton;
        private Page.BackableContentPage backableContentPage;
        private AndroidX.AppCompat.Widget.Toolbar toolbar;
        /// <summary>
        /// Starts true, so the button is shown on the first property change until the page sends a
        /// value other than 1.0.
        /// </summary>
        private bool backButtonRequested = true;

        public BackableContentPageRenderer(Android.Content.Context context) : base(context)
        {
        }

        public void OnClick(Android.Views.View? v)
        {

            backableContentPage.Navigation.PopAsync();
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Page> e)
        {

            base.OnElementChanged(e);

            backableContentPage = base.Element as Page.BackableContentPage;

            backableContentPage.CallToNativeMethod += onBackEvent;
        }


        /// <summary>
        /// A page property change shows the button again unless the last onBackEvent hid it, so a
        /// hide lasts until the page asks for the button again.
        /// </summary>
        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (backButtonRequested) setToolBarIcon();
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
        }

        /// <summary>
        /// Records the request before acting on it, so later property changes respect the most
        /// recent value, for example 0.0 keeps the button hidden.
        /// </summary>
        public void onBackEvent(object sender, System.EventArgs e)
        {
            backButtonRequested = (e as ValueChangedEventArgs).NewValue == 1.0;
            if (backButtonRequested)
            {
                setToolBarIcon();
            }
            else
            {
                removeToolBarIcon();
            }
        }        

        /// <summary>
        /// Unsubscribes first and then hides the button, so a disposed page leaves no back button
        /// wired to itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            backableContentPage.CallToNativeMethod -= onBackEvent;
            removeToolBarIcon();
        }

        /// <summary>
        /// Looks the toolbar up again on every call and always clears the navigation icon, unlike
        /// the default renderer, which clears it only when it is present.
        /// </summary>
        private void setToolBarIcon()
        {
            toolbar = (base.Context as MainActivity)!.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Dalvato.Droid.Resource.Id.toolbarId);
            if (toolbar != null)
            {
                toolbar.NavigationIcon = null;
                backButton = toolbar.FindViewById(Dalvato.Droid.Resource.Id.backButton);
                backButton.Visibility = ViewStates.Visible;
                backButton.SetOnClickListener(this);
            }
        }

        /// <summary>
        /// Also looks the toolbar up again on every call, so the button is hidden even if no
        /// toolbar was found at an earlier point.
        /// </summary>
        private void removeToolBarIcon()
        {
            toolbar = (base.Context as MainActivity)!.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Dalvato.Droid.Resource.Id.toolbarId);
            backButton = toolbar.FindViewById(Dalvato.Droid.Resource.Id.backButton);
            if (backButton != null)
            {
                backButton.SetOnClickListener(null);
                backButton.Visibility = ViewStates.Gone;
            }
        }
    }
}
