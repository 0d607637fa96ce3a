/*
 * Builds a side-menu page showing a list of orange rows, each with an icon and a white text label.
 * The constructor first loads the menu and login labels for the language stored in the application
 * properties. It then creates the list view with a row template that binds each row to a
 * MasterPageItem, and puts the list in the page. getProfileTitle uses the stored labels to pick a
 * login or profile caption, depending on whether a user_id is stored.
 */
using Dalvato.renrelor.web;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Dalvato.Page
{
    public class MasterPageCS : ContentPage
    {
        /// <summary>
        /// Holds the last MenuLabels returned for the current language; it stays null if the query
        /// returns none.
        /// </summary>
        private MenuLabels menuLabels;
        /// <summary>
        /// Set the same way as menuLabels, from the login-label query.
        /// </summary>
        private LoginLabels loginPageLabels;
        private ListView listView;
        /// <summary>
        /// Exposes the list so code outside the page can reach it.
        /// </summary>
        public ListView ListView { get { return listView; } }
        public MasterPageCS()
        {
            //add the labels to the customized page language
            foreach (MenuLabels menuLabels in HomePage.dataAccess.GetMenuLabelFromLanguage(Application.Current.Properties["language"] as string))
            {
                // Each pass overwrites the field, so with several matches only the last one is
                // kept.
                this.menuLabels = menuLabels;
            }
            foreach (LoginLabels loginPageLabels in HomePage.dataAccess.GetLoginLabelsFromLanguage(Application.Current.Properties["language"] as string))
            {
                this.loginPageLabels = loginPageLabels;
            }

            var masterPageItems = new List<MasterPageItem>();
            // Starts with an empty item list; every row is built by the template below.
            listView = new ListView
            {
                ItemsSource = masterPageItems,
                BackgroundColor = Color.FromHex("#ef6c0e"),
                HasUnevenRows = true,
                SeparatorColor = Color.FromHex("#ffffff"),
                SeparatorVisibility = SeparatorVisibility.Default,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0),

                ItemTemplate = new DataTemplate(() =>
                {
                    var stackLayout = new StackLayout
                    {
                        Padding = new Thickness(8, 8, 8, 8),
                        BackgroundColor = Color.FromHex("#ef6c0e"),
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    };

                    var imageCell = new Image
                    {
                        WidthRequest = 50,
                        HeightRequest = 50,
                        VerticalOptions = LayoutOptions.CenterAndExpand
                    };
                    // The path names MasterPageItem.IconSource, so each row's image comes from its
                    // item's icon.
                    imageCell.SetBinding(Image.SourceProperty, "IconSource");

                    var labelCell = new Label()
                    {
                        TextColor = Color.FromHex("#ffffff"),
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        HorizontalTextAlignment = TextAlignment.Start,
                        XAlign = TextAlignment.Start,
                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                    };
                    // Binds to MasterPageItem.Title for the row text.
                    labelCell.SetBinding(Label.TextProperty, "Title");

                    stackLayout.Children.Add(imageCell);
                    stackLayout.Children.Add(labelCell);
                    // A ListView template must return a cell, so the layout is wrapped in a
                    // ViewCell.
                    return new ViewCell { View = stackLayout };
                })
            };

            Title = "☰";
            var masterPageLayout = new StackLayout();
            masterPageLayout.Children.Add(listView);
            Content = masterPageLayout;
        }
        //GET THE PROFILE TITLE, IF USER IS LOGGED, SHOW PROFILE, ELSE SHOW LOG IN
        private string getProfileTitle()
        {
            // Only whether the key exists matters; its stored value is never read.
            if (!Application.Current.Properties.ContainsKey("user_id"))
            {
                return loginPageLabels.LoginText.ToUpper();
            }
            else
            {
                return menuLabels.ProText.ToUpper();
            }
        }
    }
    internal class MasterPageItem
    {
        public string Title { get; set; }
        public string IconSource { get; set; }
        /// <summary>
        /// Holds a page instance, not a type.
        /// </summary>
        public ContentPage TargetType { get; set; }
    }
}
