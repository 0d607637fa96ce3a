/*
 * Builds a list cell that shows a contact's name, phone and email, each label bound by property
 * name to the cell's binding context. The name sits in a padded frame, and the phone and email
 * each sit in a horizontal row beside a 16-by-16 icon. The three rows stack vertically inside an
 * outer layout, and that layout becomes the cell's view.
 */
using Xamarin.Forms;

namespace Dalvato.View
{
    public class ContactCell : ViewCell
    {
        public ContactCell()
        {
            StackLayout mainLayout = new StackLayout();
            StackLayout contactStack = new StackLayout();
            
            // Device.OnPlatform picks the font for each platform; the iOS and Android value names
            // the bundled font file and, after the hash, the font inside it.
            Label nameLabel = new Label
            {
                TextColor = Color.FromHex("#ffffff"),
                FontFamily = Device.OnPlatform(
                    iOS: "Raleway-Regular.ttf#Raleway-Regular",
                    Android: "Raleway-Regular.ttf#Raleway-Regular",
                    WinPhone: "Comic Sans MS"
                )
            };
            
            Label phoneLabel = new Label
            {
                TextColor = Color.FromHex("#555"),
                FontFamily = Device.OnPlatform(
                    iOS: "Raleway-Regular.ttf#Raleway-Regular",
                    Android: "Raleway-Regular.ttf#Raleway-Regular",
                    WinPhone: "Comic Sans MS"
                ),
                VerticalOptions = LayoutOptions.Center
            };
            
            Label emailLabel = new Label
            {
                TextColor = Color.FromHex("#ef6c0e"),
                FontFamily = Device.OnPlatform(
                    iOS: "Raleway-Regular.ttf#Raleway-Regular",
                    Android: "Raleway-Regular.ttf#Raleway-Regular",
                    WinPhone: "Comic Sans MS"
                ),
                VerticalOptions = LayoutOptions.Center
            };
            
            // These bindings resolve against the item the list assigns as BindingContext, so that
            // item needs Name, Phone and Email properties; a missing property leaves its label
            // blank rather than failing.
            nameLabel.SetBinding(Label.TextProperty, "Name");
            phoneLabel.SetBinding(Label.TextProperty, "Phone");
            emailLabel.SetBinding(Label.TextProperty, "Email");
            
            // Thickness is left, top, right, bottom here, so the 16-unit side margins match those
            // of the phone and email rows and keep all three rows on the same left edge.
            var nameFrame = new MyFrame
            {
                Content = nameLabel,
                Margin = new Thickness(16, 0, 16, 0),
                Padding = new Thickness(4,4,4,4),
                HorizontalOptions = LayoutOptions.Start
            };

            var phoneStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(16, 0, 16, 0)
            };
            // The icon source differs per platform, and the fixed 16-unit width and height stop
            // the image's own size from stretching the row.
            Image phoneImage = new Image
            {
                WidthRequest = 16,
                HeightRequest = 16,
                Source = Device.OnPlatform(
                    iOS: ImageSource.FromFile("Resource/icon.jpg"),
                    Android: ImageSource.FromFile("phone.jpg"),
                    WinPhone: ImageSource.FromFile("")
                )
            };
            phoneStack.Children.Add(phoneImage);
            phoneStack.Children.Add(phoneLabel);
            
            var emailStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(16, 0, 16, 0)
            };
            Image emailImage = new Image
            {
                WidthRequest = 16,
                HeightRequest = 16,
                Source = Device.OnPlatform(
                    iOS: ImageSource.FromFile("Resource/icon.jpg"),
                    Android: ImageSource.FromFile("mail.jpg"),
                    WinPhone: ImageSource.FromFile("")
                )
            };
            emailStack.Children.Add(emailImage);
            emailStack.Children.Add(emailLabel);

            contactStack.Orientation = StackOrientation.Vertical;
            contactStack.VerticalOptions = LayoutOptions.FillAndExpand;
            contactStack.Children.Add(nameFrame);
            contactStack.Children.Add(phoneStack);
            contactStack.Children.Add(emailStack);
           
            mainLayout.Children.Add(contactStack);
            mainLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            // Only top and bottom padding is set, which spaces consecutive cells 16 apart;
            // horizontal spacing comes from each row's own margins.
            mainLayout.Padding = new Thickness(0, 16, 0, 16);

            // Assigning View hands the finished layout tree to the cell, which the list then
            // renders for its item.
            View = mainLayout;
        }
    }

}
