/*
 * Shows a popup with three pickers for choosing a role, application and category filter, with its
 * texts taken in the current language. The caller passes a callback and the ids currently in
 * force; the constructor builds the pickers and then preselects the entries whose ids match.
 * Tapping the filter label sends the three chosen Filter items to the callback, and the reset
 * label sends three nulls; both then request that the popup close. The callback runs before that
 * close is requested, and the cancel label only closes the popup.
 */
using System;
using System.Linq;
using Dalvato.renrelor.web;
using Dalvato.Page;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Dalvato.View
{
    class DAFilterPopup : PopupPage
    {
        /// <summary>
        /// Both label sets are filled in Initialize and must be set before any control is built
        /// from them.
        /// </summary>
        private MenuLabels menuLabels;
        private ProductPageLabels productPageLabels;
        private Picker rolePicker, applicationPicker, categoryPicker;
        /// <summary>
        /// Receives the role, application and category selections in that order; any of them may be
        /// null.
        /// </summary>
        Action<Filter, Filter, Filter> daFilterAction;
        public DAFilterPopup(Action<Filter, Filter, Filter> daFilterAction, int? roleId, int? applicationId, int? categoryId)
        {
            // Initialize creates the pickers, so it has to run before the selected indexes below
            // are set.
            Initialize();
            this.daFilterAction = daFilterAction;
            // FindIndex gives -1 when the id is null or not in the list, which leaves the picker
            // with no selection. The index is looked up in a fresh list from getFilterByType, so
            // it points at the right entry only if that call returns items in the same order as
            // the list bound to the picker.
            rolePicker.SelectedIndex = HomePage.dataAccess.getFilterByType("role").ToList().FindIndex(x => x.Id == roleId);
            applicationPicker.SelectedIndex = HomePage.dataAccess.getFilterByType("application").ToList().FindIndex(x => x.Id == applicationId);
            categoryPicker.SelectedIndex = HomePage.dataAccess.getFilterByType("category").ToList().FindIndex(x => x.Id == categoryId);

        }

        private void Initialize()
        {
            // The loop keeps the last label set returned for the language. If none is returned,
            // the field stays null and the property reads below throw a NullReferenceException.
            foreach(MenuLabels menu in HomePage.dataAccess.GetMenuLabelFromLanguage(Application.Current.Properties["language"] as string))
            {
                this.menuLabels = menu;
            }

            foreach(ProductPageLabels pp in HomePage.dataAccess.GetProductPageLabelsFromLanguage(Application.Current.Properties["language"] as string))
            {
                this.productPageLabels = pp;
            }

            var layout = new StackLayout
            {
                Padding = 5
            };

            var selectLabel = new MyLabel
            {
                TextColor = Color.FromHex("#ef6c0e"),
                FontSize=18,
                Text = productPageLabels.SelectFilterText,
                HorizontalOptions = LayoutOptions.Start,
            };
            // Each picker displays the Label property of its Filter items, while its SelectedItem
            // is the Filter object itself, which filterAction passes on.
            rolePicker = new MyPicker
            {
                Title = productPageLabels.SelectFilterRoleText,
               
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(16, 16, 16, 0),
                CancelButtonText = menuLabels.CancelText,
                ItemsSource = HomePage.dataAccess.getFilterByType("role").ToList(),
                ItemDisplayBinding = new Binding(path: "Label")
            };
            applicationPicker = new MyPicker
            {
                Title = productPageLabels.SelectFilterAppText,
               
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(16, 16, 16, 0),
                CancelButtonText = menuLabels.CancelText,
                ItemsSource = HomePage.dataAccess.getFilterByType("application").ToList(),
                ItemDisplayBinding = new Binding(path: "Label")
            };
            categoryPicker = new MyPicker
            {
                Title = productPageLabels.SelectFilterCatText,
              
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(16, 16, 16, 0),
                CancelButtonText = menuLabels.CancelText,
                ItemsSource = HomePage.dataAccess.getFilterByType("category").ToList(),
                ItemDisplayBinding = new Binding(path: "Label")
            };
            layout.Children.Add(selectLabel);
            layout.Children.Add(rolePicker);
            layout.Children.Add(applicationPicker);
            layout.Children.Add(categoryPicker);
            // EndAndExpand pushes the row of action labels to the right edge of the popup.
            var buttonLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Spacing=20,
                Margin = new Thickness(0, 16, 16, 0)
            };

            // Plain labels with tap recognizers serve as the buttons; a tap runs the label's
            // Command.
            var filterButton = new Label
            {
                Text = productPageLabels.FilterText,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                TextTransform = TextTransform.Uppercase,
                FontSize = 14,
                Margin = new Thickness(0, 0, 0, 0),
                TextColor = Color.FromHex("#ef6c0e"),

                GestureRecognizers = {
                    new TapGestureRecognizer
                    {
                        Command=new Command(filterAction)
                    }
                }
            };

            var cancelButton = new Label
            {
                Text = menuLabels.CancelText,
                HorizontalOptions = LayoutOptions.End,
                TextTransform = TextTransform.Uppercase,
                Margin = new Thickness(0, 0, 0, 0),
                FontSize = 14,
                TextColor = Color.FromHex("#555"),

                GestureRecognizers = {
                    new TapGestureRecognizer
                    {
                        Command=new Command(closePopup)
                    }
                }
            };

            var resetButton = new Label
            {
                Text = productPageLabels.ResetText,
                HorizontalOptions = LayoutOptions.End,
                TextTransform = TextTransform.Uppercase,
                Margin = new Thickness(0, 0, 0, 0),
                FontSize = 14,
                TextColor = Color.FromHex("#555"),

                GestureRecognizers = {
                    new TapGestureRecognizer
                    {
                        Command=new Command(clearFilterAction)
                    }
                }
            };

            buttonLayout.Children.Add(filterButton);
            buttonLayout.Children.Add(cancelButton);
            buttonLayout.Children.Add(resetButton);
            layout.Children.Add(buttonLayout);
            this.Content = new Frame
            {
                BackgroundColor = Color.FromHex("#ffffff"),
                HasShadow = true,
                CornerRadius=10,
                Margin = new Thickness(20, 0, 20, 0),
                VerticalOptions = LayoutOptions.Center,
                Content = layout
            };


        }

        /// <summary>
        /// Pops the topmost popup from the app's main navigation without calling the callback.
        /// </summary>
        private void closePopup()
        {
            Application.Current.MainPage.Navigation.PopPopupAsync();
        }

        /// <summary>
        /// The as cast yields null for a picker with nothing selected, so the callback can receive
        /// any mix of Filter values and nulls.
        /// </summary>
        public async void filterAction()
        {
            this.daFilterAction(rolePicker.SelectedItem as Filter, applicationPicker.SelectedItem as Filter, categoryPicker.SelectedItem as Filter);
            Application.Current.MainPage.Navigation.PopPopupAsync();
        }

        /// <summary>
        /// Passes null for all three filters, the same values three pickers with nothing selected
        /// would give, then closes the popup.
        /// </summary>
        public async void clearFilterAction()
        {
            this.daFilterAction(null, null, null);
            Application.Current.MainPage.Navigation.PopPopupAsync();
        }

        /// <summary>
        /// Shows an alert titled Error when success is false and Complete otherwise, with the given
        /// message and an Ok button.
        /// </summary>
        public void onResult(bool success, string message)
        {
            if (!success)
            {
                Application.Current.MainPage.DisplayAlert("Error", message, "Ok");
            }
            else
            {
                Application.Current.MainPage.DisplayAlert("Complete", message, "Ok");
            }
        }
    }
}
