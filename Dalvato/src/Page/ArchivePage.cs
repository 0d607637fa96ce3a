/*
 * Shows the locally downloaded documents as a list of ArchiveCell rows, or a centred message when
 * there are none. Init reads the localized menu and download-page labels for the stored language,
 * builds the list and the empty-message layout, then calls ShowArchive to decide which of the two
 * is visible. AskDeleteDoc asks for confirmation with those labels before DeleteDoc removes a
 * record through HomePage.dataAccess and refreshes the same two views. The static archivePage
 * field holds the latest instance built.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Dalvato.env;
using Dalvato.renrelor;
using Dalvato.renrelor.web;
using Dalvato.View;
using Plugin.DownloadManager;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using MenuLabels = Dalvato.renrelor.web.MenuLabels;

namespace Dalvato.Page
{
    public class ArchivePage : ContentView
    {
        MenuLabels menuLabels;
        MyListView listView;

        DataTemplate fileCell;
        static StackLayout emptyLayout;
        DownloadPageLabels downloadPageLabels;

        public static ArchivePage archivePage;

        public ArchivePage()
        {
            Init();
        }

        public void Init()
        {
            archivePage = this;
            // Each loop keeps only the last label row returned for the language; if none come back
            // the field stays null.
            foreach (MenuLabels menuLabel in HomePage.dataAccess.GetMenuLabelFromLanguage(Application.Current.Properties["language"] as String))
            {
                menuLabels = menuLabel;

            }

            foreach (DownloadPageLabels downloadPageLabel in HomePage.dataAccess.GetDownloadPageLabelsFromLanguage(Application.Current.Properties["language"] as String))
            {
                downloadPageLabels = downloadPageLabel;

            }

            fileCell = new DataTemplate(typeof(ArchiveCell));

            // Starts hidden; ShowArchive makes it visible only once at least one downloaded file
            // is found.
            listView = new MyListView
            {
                HasUnevenRows = true,
                ItemTemplate = fileCell,
                Alternate = true,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0),
                IsVisible = false,
                BackgroundColor = Color.FromHex("#ffffff")

            };

            var emptyText = new MyLabel()
            {
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex("#555"),
                VerticalOptions = LayoutOptions.Center,
                FontSize = 18,
                Text = WebUtility.HtmlDecode(downloadPageLabels.ArchiveEmptyText),
            };

            emptyLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Children = { emptyText }
            };

            // Must run after both emptyLayout and listView exist, since it toggles both and does
            // nothing while listView is null.
            ShowArchive();

            var layout = new StackLayout
            {
                Children = { listView, emptyLayout },
                BackgroundColor = Color.FromHex("#ffffff")
            };

            Content = layout;
        }

        public void ShowArchive()
        {
            if (listView != null)
            {
                IEnumerable<renrelor.web.FileDownloaded> files = HomePage.dataAccess.GetAllDownloadedFiles();
                // The rows are counted so the choice below depends on whether any came back, e.g.
                // 3 files show the list with them as ItemsSource, while 0 files show the empty
                // message instead.
                var length = 0;
                foreach (FileDownloaded e in files)
                {
                    length++;
                }
                if (files != null && length > 0)
                {
                    emptyLayout.IsVisible = false;
                    listView.IsVisible = true;
                    listView.ItemsSource = files;
                    listView.Alternate = false;
                }
                else
                {
                    emptyLayout.IsVisible = true;
                    listView.IsVisible = false;
                }

            }
        }

        public async void AskDeleteDoc(string docID)
        {
            // DisplayAlert returns true only for the accept button, here the localized OK text, so
            // only a confirmed prompt deletes and Cancel does nothing.
            if (await Application.Current.MainPage.DisplayAlert(downloadPageLabels.DeleteTitleText, downloadPageLabels.DeleteText, downloadPageLabels.OkText, menuLabels.CancelText))
            {
                DeleteDoc(docID);
            }
        }

        public void DeleteDoc(string docID)
        {
            // The record is removed first so the reload below no longer includes it; deleting the
            // last one switches the page to the empty message.
            HomePage.dataAccess.DeleteDownloadedFileFromDocId(docID);

            if (listView != null)
            {
                IEnumerable<renrelor.web.FileDownloaded> files = HomePage.dataAccess.GetAllDownloadedFiles();
                var length = 0;
                foreach (FileDownloaded e in files)
                {
                    length++;
                }
                if (files != null && length > 0)
                {
                    emptyLayout.IsVisible = false;
                    listView.IsVisible = true;
                    listView.ItemsSource = files;
                    listView.Alternate = false;
                }
                else
                {
                    emptyLayout.IsVisible = true;
                    listView.IsVisible = false;
                }

            }
        }

    }

}
