/*
 * Wraps a list of course previews in a table cell: the bound list becomes the items of a
 * one-column CollectionView that renders each preview through DAPreviewCell inside a white frame.
 * Label texts for the current language are loaded at construction and used by open. open lets the
 * user pick one HTML document by language and pushes a web view for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalvato.renrelor.web;
using Dalvato.request;
using Xamarin.Forms;

namespace Dalvato.View
{
	public class DASliderCell : ViewCell
	{
		private StackLayout loadLayout;
		private CollectionView grid;
		private DownloadPageLabels downloadPageLabels;
		private MenuLabels menuLabels;
		private List<DigitalAcademyPreview> digitalAcademyPreviews;
		private String partNumber;
		bool popUpShowed;
		/// <summary>
		/// Column count of the grid; 1 gives a single stacked column.
		/// </summary>
		int span;
		private ItemsLayoutOrientation orientation;
		
		public DASliderCell()
		{
			// The last matching row of each is kept, for the language sheet of open.
			foreach (DownloadPageLabels pageLabels in Page.HomePage.dataAccess.GetDownloadPageLabelsFromLanguage(Application.Current.Properties["language"] as string))
			{
				downloadPageLabels = pageLabels;
			}

			foreach (MenuLabels labels in Page.HomePage.dataAccess.GetMenuLabelFromLanguage(Application.Current.Properties["language"] as string))
			{
				menuLabels = labels;
			}

			span = 1;
			var background = new StackLayout();

			loadLayout = new StackLayout
			{
				Children	= {
					new ActivityIndicator
					{
						IsVisible	= true,
						IsRunning	= true
					}
				},
				IsVisible	= false,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};

			// orientation is never assigned, so the items layout uses the enum's default value.
			grid = new CollectionView
			{
				VerticalOptions = LayoutOptions.Start,
				ItemsLayout = new GridItemsLayout(span, orientation),
				ItemTemplate = new DataTemplate(typeof(DAPreviewCell)),
				Margin = new Thickness(0, 0, 0, 0),				
				IsVisible = false,
				BackgroundColor = Color.FromHex("#ffffff")
			};

			var gridContainer = new StackLayout
			{
				BackgroundColor = Color.FromHex("#ffffff"),
				Children	= {
					grid
				}
			};

			background.VerticalOptions = LayoutOptions.Start;
			background.Children.Add(gridContainer);
			
			View = new Frame{ Content = background, HasShadow = false, Margin = new Thickness(16, 0, 16, 0), Padding = 0};
		}

		protected override void OnBindingContextChanged()
		{
			try
			{
				// A null or wrong-typed context throws into the empty catch, so the previous list
				// stays shown.
				this.digitalAcademyPreviews = ((IEnumerable<DigitalAcademyPreview>) this.BindingContext).ToList();
			}
			catch (Exception _)
			{
			}

			// Each item becomes the BindingContext of one DAPreviewCell.
			grid.ItemsSource = this.digitalAcademyPreviews;
			grid.IsVisible = true;
			
			base.OnBindingContextChanged();
		}

		public async void openHTML(QRhtml qrHtml)
		{
			await Application.Current.MainPage.Navigation.PushAsync(new Page.WebViewPage(qrHtml));
		}

		/// <summary>
		/// Offers one action-sheet option per document, labelled by its Lang, with the title and
		/// cancel text taken from the loaded labels.
		/// </summary>
		public async void open(List<QRhtml> availableDocs)
		{
			string[] options = new string[availableDocs.Count];
			for (int i = 0; i < availableDocs.Count; i++)
			{
				options[i] = availableDocs[i].Lang;
			}

			var response = await Application.Current.MainPage.DisplayActionSheet(downloadPageLabels.SelectLangText, 
				menuLabels.CancelText, null, options);
			try
			{
				// A cancel or a dismissal returns text that is not among the options, so IndexOf
				// gives -1 and the indexer throws into the empty catch: nothing opens. If several
				// documents share a Lang value, the first one is opened.
				int indexDocDownload = Array.IndexOf(options, response);
				openHTML(availableDocs[indexDocDownload]);
			}
			catch (Exception e)
			{
			}
		}
	}
}
