/*
 * Shows a picker's items in a popup list so the user can choose one. The page reads the given
 * MyPickerPN for its title, items and cancel text. A tap on a row writes the choice back into that
 * picker, calls its SelectedIndexChanged and pops the popup. Tapping the cancel label pops the
 * popup without changing the picker.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Dalvato.View
{
    class MyPopupPage2 : PopupPage
    {
        MyPickerPN myPickerPN;
        public MyPopupPage2(MyPickerPN myPickerPN)
        {
            this.myPickerPN = myPickerPN;
            Initialize();
        }

        private void Initialize()
        {

            var title = new MyLabel
            {
                Text = myPickerPN.Title,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.Start,
                FontAttributes = FontAttributes.Bold,
                FontFamily = Font.Default.FontFamily,
                Margin = new Thickness(20, 20, 20, 20)
            };

            

            // Each row is a PnCell, which binds its label to the item string itself.
            var template = new DataTemplate(typeof(PnCell));

            var list = new ListView()
            {
                ItemsSource = myPickerPN.Items,
                ItemTemplate = template,
                HasUnevenRows = true,
                VerticalOptions = LayoutOptions.Start

            };

            list.ItemTapped += (sender, e) =>
            {
                // IndexOf returns the first match, so with Items ["A", "B", "A"] tapping the third
                // row sets SelectedIndex to 0.
                string toSelect = (string)list.SelectedItem;
                myPickerPN.SelectedIndex = myPickerPN.Items.IndexOf(toSelect);
                myPickerPN.Text = toSelect;
                // Index and text are set first so the handler sees the new selection, and the
                // popup is closed only after the call returns.
                myPickerPN.SelectedIndexChanged(sender, e);
                OnCloseB();
            };

            var cancelButton = new MyLabel
            {
                TextColor = Color.FromHex("#ef6c0e"),
                Text = myPickerPN.cancelText,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.End,
                FontAttributes = FontAttributes.Bold,
                FontFamily = Font.Default.FontFamily,
                Margin = new Thickness(5, 5, 20, 30),
                GestureRecognizers =
                        {
                            new TapGestureRecognizer
                            {
                                // Uses the Command overload taking an object parameter, which
                                // routes to OnClose(object).
                                Command = new Command(OnClose)
                            }
                        }
            };

            StackLayout stack = new StackLayout()
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(25, 25, 25, 25),
                Children =
                {
                    title, list, cancelButton
                }


            };

            Content = stack;


        }

        private void OnCloseB()
        {
            // Pops the topmost popup from the main page's navigation without awaiting it.
            Application.Current.MainPage.Navigation.PopPopupAsync();
        }

        private void OnClose(object obj)
        {
            Application.Current.MainPage.Navigation.PopPopupAsync();
        }

        private async void OnClose(object sender, EventArgs e)
        {
            await Application.Current.MainPage.Navigation.PopPopupAsync();

        }


    }
}
