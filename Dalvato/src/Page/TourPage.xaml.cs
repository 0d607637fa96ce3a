/*
 * Runs a carousel tour: at construction it loads the carousel elements for the language stored in
 * the application properties and wraps each element's portrait image in a HomeCaroussel, which the
 * page binds to itself to display. Whenever the page appears or the carousel moves, it rewrites
 * the shared "Skip" application resource from that language's labels. The button hands control
 * back through the supplied callback and marks the tour as completed.
 */
using Dalvato.renrelor;
using Dalvato.renrelor.web;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalvato.Page
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TourPage : ContentPage
    {
        /// <summary>
        /// Holds the labels for the current language; it is assigned in Init, so it stays null
        /// until the page first appears.
        /// </summary>
        TourLabels tourLabels;
        List<CarouselElement> carouselElements;
        int _carouselPosition;

        /// <summary>
        /// The setter raises PropertyChanged so that a binding to CarouselPosition sees each
        /// update.
        /// </summary>
        public int CarouselPosition
        {
            get => _carouselPosition;
            set
            {
                _carouselPosition = value;
                OnPropertyChanged(nameof(CarouselPosition));
            }
        }

        public ObservableCollection<HomeCaroussel> Images { get; set; } = new ObservableCollection<HomeCaroussel>();

        Action applyMainPageTabs;

        public TourPage(Action applyMainPageTabs)
        {
            InitializeComponent();
            this.applyMainPageTabs = applyMainPageTabs;
            BindingContext = this;
            // getContent must run first, because generateImages iterates carouselElements, which
            // is null until it is filled.
            getContent();
            generateImages();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            Init();
        }

        void Init()
        {
            // Each match overwrites tourLabels, so the last one returned wins; if none is
            // returned, tourLabels stays null and the next line throws.
            foreach (TourLabels t in HomePage.dataAccess.GetTourLabelsFromLanguage(Application.Current.Properties["language"] as string))
            {
                tourLabels = t;
            }

            Application.Current.Resources["Skip"] = tourLabels.SkipText;
        }

        public void generateImages()
        {
            foreach (CarouselElement ce in carouselElements)
            {
                HomeCaroussel homeCaroussel = new HomeCaroussel();
                homeCaroussel.Image = ce.MobilePortrait;
                Images.Add(homeCaroussel);
            }
        }

        public void getContent()
        {
            IEnumerable<CarouselElement> result = HomePage.dataAccess.GetTourElementsFromLanguage(Application.Current.Properties["language"] as string);
            // The results are turned into a list so their Count can be compared with carousel
            // positions.
            carouselElements = result.ToList<CarouselElement>();
        }

        private void Button_Next_Clicked(object sender, EventArgs e)
        {
            applyAsyncMainPageTabs();
        }

        protected async Task applyAsyncMainPageTabs()
        {
            // The callback runs before the completed flag is stored.
            applyMainPageTabs();
            Application.Current.Properties["tour_completed"] = true;
        }

        private void CarouselView_PositionChanged(object sender, PositionChangedEventArgs e)
        {
            if(carouselElements != null)
            {
                // The last slide shows the start text: with 3 elements, position 2 selects
                // StartText, while positions 0 and 1 select SkipText.
                if(e.CurrentPosition == carouselElements.Count - 1)
                {
                    Application.Current.Resources["Skip"] = tourLabels.StartText;
                }
                else
                {
                    Application.Current.Resources["Skip"] = tourLabels.SkipText;
                }
            }
        }
    }
}
