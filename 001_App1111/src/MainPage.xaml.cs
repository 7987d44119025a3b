/*
 * Plain content page that only loads its XAML layout.
 */
using Xamarin.Forms;

namespace App1111
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
        }
    }
}
