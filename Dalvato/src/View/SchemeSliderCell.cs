/*
 * A list cell that shows a list of schemes as a sideways-scrolling strip of
 * SchemeHorizontalPreviewCell cards. The strip starts hidden. When the binding context is set, it
 * is copied into a list, used as the strip's items source, and the strip is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalvato.renrelor.web;
using FFImageLoading.Forms;
using Xamarin.Forms;
using static Xamarin.Forms.ItemsLayoutOrientation;

namespace Dalvato.View
{
    public class SchemeSliderCell : ViewCell
    {

        private StackLayout loadLayout;

        private Xamarin.Forms.CollectionView grid;

        private Dalvato.renrelor.web.DownloadPageLabels downloadPageLabels;

        private Dalvato.renrelor.web.MenuLabels menuLabels;

        private List<Scheme> schemes;

        private string partNumber;

        private bool popUpShowed;

        /// <summary>
        /// Read only once, when the constructor builds the items layout. Changing it afterwards
        /// does not alter the grid.
        /// </summary>
        private ItemsLayoutOrientation orientation = ItemsLayoutOrientation.Horizontal;

        /// <summary>
        /// A span of 1 with horizontal orientation gives a single row that scrolls sideways.
        /// </summary>
        private int span = 1;

        public SchemeSliderCell()
        {

            loadLayout = new StackLayout
            {
                Children = {
                    new ActivityIndicator
                    {
                        IsVisible = true,
                        IsRunning = true
                    }
                },
                IsVisible = false,
                HorizontalOptions = Xamarin.Forms.LayoutOptions.Center,
                VerticalOptions = Xamarin.Forms.LayoutOptions.Center,
            };

            // The strip's height is fixed at 200, whatever size the item cards ask for.
            grid = new Xamarin.Forms.CollectionView
            {
                VerticalOptions = LayoutOptions.Start,
                ItemsLayout = new GridItemsLayout(span, orientation),
                ItemTemplate = new DataTemplate(typeof(SchemeHorizontalPreviewCell)),
                HeightRequest = 200,
                Margin = new Thickness(0, 0, 0, 0),
                IsVisible = false,
                BackgroundColor = Xamarin.Forms.Color.FromHex("#ffffff"),
            };

            Xamarin.Forms.StackLayout mainStackLayout = new Xamarin.Forms.StackLayout
            {
                BackgroundColor = Xamarin.Forms.Color.FromHex("#ffffff"),
                Children = {
                    grid
                }
            };

            // The frame has a 16-unit margin on each side and no shadow or padding, so the strip
            // sits flush inside it.
            View = new Xamarin.Forms.Frame
            {
                Content = new Xamarin.Forms.StackLayout
                {
                    VerticalOptions = LayoutOptions.Start,
                    Children = {
                        mainStackLayout
                    }
                },
                Margin = new Thickness(16, 0, 16, 0),
                Padding = 0,
                HasShadow = false
            };
        }


        protected override void OnBindingContextChanged()
        {
            try
            {
                // The list is copied so the grid holds its own list. A null context or one that is
                // not an IEnumerable<Scheme> throws here, and the exception is swallowed, so
                // schemes keeps the previous list.
                schemes = ((IEnumerable<Dalvato.renrelor.web.Scheme>)BindingContext).ToList();
            }
            catch (Exception e)
            {
            }


            // The grid is shown even when schemes is still null, which gives an empty strip.
            grid.ItemsSource = schemes;
            grid.IsVisible = true;

            base.OnBindingContextChanged();
        }
    }
}
