/*
 * A carousel page that holds two pages: the override page at index 0 and the default page at index
 * 1, which is shown first. ForceOverride switches to the override page once and removes the
 * default page, so only one page is left. Each time the page appears, it saves its title in the
 * app preferences.
 */
using Dalvato.Page;
using Xamarin.Essentials;
using Xamarin.Forms;
using Dalvato.Constants;

namespace Dalvato.View
{
    public class SwitchableContentPage : CarouselPage
    {
        ContentPage defaultContent { get; set; }
        ContentPage overrideContent { get; set; }

        bool defaultContentOverridden;

        public SwitchableContentPage(ContentPage defaultContent, ContentPage overrideContent)
        {
            this.defaultContent = defaultContent;
            this.overrideContent = overrideContent;

            Init();
        }

        private void Init()
        {
            // Children is cleared first, so Init starts from exactly these two pages in this
            // order.
            Children.Clear();

            Children.Add(overrideContent);
            Children.Add(defaultContent);

            // Index 1 is the default page, so the user starts on it.
            CurrentPage = Children[1];
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The title is saved under ApplicationPreferences.PageTitle every time the page
            // appears.
            Xamarin.Essentials.Preferences.Set(ApplicationPreferences.PageTitle, this.Title);
        }

        public void ForceOverride()
        {
            // The flag makes any later call do nothing.
            if (!defaultContentOverridden)
            {
                defaultContentOverridden = true;

                // The override page is selected before anything is removed. Removing the selected
                // default page first would leave nothing selected.
                CurrentPage = Children[0];

                (CurrentPage as Dalvato.Page.ProductPageTabs)?.ToggleOnAppearing();
                // The default page is now at index 1. After it is removed, the override page is
                // the only child left to swipe to.
                Children.RemoveAt(1);
            }

        }
    }
}
