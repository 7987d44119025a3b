using System;
using Xamarin.Forms;

namespace App1111.Helpers
{
    /// <summary>
    /// A menu button of StartMenu: the icon over its text. A tap pushes a new page of pageType.
    /// </summary>
    public class IconButtonStackLayout : StackLayout
    {
        public IconButtonStackLayout(string text, string image, Type pageType)
        {
            Children.Add(new Image { Source = image, HeightRequest = 60 });
            Children.Add(new Label { Text = text, FontSize = 12, HorizontalTextAlignment = TextAlignment.Center });
            var tap = new TapGestureRecognizer();
            tap.Tapped += async (s, e) => await Navigation.PushAsync((Page)Activator.CreateInstance(pageType));
            GestureRecognizers.Add(tap);
        }
    }
}
