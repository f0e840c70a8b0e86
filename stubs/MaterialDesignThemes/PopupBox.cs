// Stand-in for MaterialDesignThemes.Wpf's PopupBox: not that library, a small WPF control with
// only what UIExecutable's MainWindow.xaml uses. A button whose content (PopupContent) opens in a
// popup below it when it is clicked, and closes when one of its buttons is clicked or the user
// clicks elsewhere.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]

namespace MaterialDesignThemes.Wpf
{
    [ContentProperty("PopupContent")]
    public class PopupBox : Button
    {
        private readonly Popup m_Popup = new Popup { StaysOpen = false, Placement = PlacementMode.Bottom };

        public PopupBox()
        {
            Content = "\u22EE";
            m_Popup.PlacementTarget = this;
            m_Popup.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((sender, e) => m_Popup.IsOpen = false));
        }

        public object PopupContent
        {
            get { return m_Popup.Child; }
            set { m_Popup.Child = (UIElement)value; }
        }

        protected override void OnClick()
        {
            base.OnClick();
            m_Popup.IsOpen = true;
        }
    }
}
