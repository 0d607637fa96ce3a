/*
 * Lays out a check box beside a label in one horizontal row. The label sits in its own stack whose
 * tap recognizer runs the command set through TextAction.
 */
using Xamarin.Forms;

namespace Dalvato.View {
    public class CheckBoxText : StackLayout {

        CheckBox checkBox;
        Label text;

        TapGestureRecognizer messageAction;
        public CheckBoxText() {
            this.Orientation = StackOrientation.Horizontal;
            this.VerticalOptions = LayoutOptions.Center;
            checkBox = new CheckBox {
                VerticalOptions = LayoutOptions.Center
            };
            text = new Label {
                VerticalOptions = LayoutOptions.Center,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                Margin = new Thickness(4, 0, 0, 0)
            };
            text.FontFamily = Device.OnPlatform<string>(
               iOS: "Raleway-Regular.ttf#Raleway-Regular",
               Android: "Raleway-Regular.ttf#Raleway-Regular",
               WinPhone: "Comic Sans MS");

            messageAction = new TapGestureRecognizer();

            // The tap area covers only the text, so tapping it runs TextAction's command, if any,
            // and does not toggle the check box.
            StackLayout containerMessage = new StackLayout {
                Children = { text },
                GestureRecognizers = { messageAction },
                VerticalOptions = LayoutOptions.Center
            };


            Children.Add(checkBox);
            Children.Add(containerMessage);

        }

        public string Text {
            get { return text.Text; }
            // Setters are internal, so only code in the same assembly can set the text, color and
            // command.
            internal set { text.Text = value; }
        }

        public Color TextColor {
            get { return text.TextColor; }
            internal set { text.TextColor = value; }
        }

        public System.Windows.Input.ICommand TextAction {
            get { return (messageAction.Command); }
            internal set { messageAction.Command = value; }
        }

        /// <summary>
        /// Read-only and with no change event, so callers learn the state only by reading it.
        /// </summary>
        public bool IsChecked {
            get { return (checkBox.IsChecked); }
        }
    }
}
