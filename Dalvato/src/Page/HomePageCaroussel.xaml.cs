/*
 * Builds the page's carousel images when the page is constructed. It loads the carousel elements
 * for the language stored in the application properties, then wraps each element's portrait image
 * in a HomeCaroussel added to Images. getContent must run before generateImages, because
 * generateImages loops over the list that getContent sets.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dalvato.renrelor;
using Dalvato.renrelor.web;
using Newtonsoft.Json;
using System.Linq;

namespace Dalvato.Page
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePageCaroussel : ContentPage
    {
        public ObservableCollection<HomeCaroussel> Images { get; set; } = new ObservableCollection<HomeCaroussel>();
        private List<CarouselElement> carouselElements;

        public HomePageCaroussel()
        {
            InitializeComponent();

            // Binding to the page itself lets the XAML bind directly to Images.
            BindingContext = this;

            getContent();
            generateImages();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
        }

        public void generateImages()
        {
            foreach (CarouselElement c in carouselElements)
            {
                HomeCaroussel homeCaroussel = new HomeCaroussel();
                homeCaroussel.Image = c.MobilePortrait;
                // Each Add raises a change notification, so bound views update item by item.
                Images.Add(homeCaroussel);
            }
        }

        public void getContent()
        {
            // The as cast yields null when the stored language value is not a string.
            IEnumerable<CarouselElement> elements = HomePage.dataAccess.GetCarouselElementsFromLanguage(Application.Current.Properties["language"] as string);
            this.carouselElements = elements.ToList<CarouselElement>();
        }
    }
}
