/*
 * Holds the colours and the calendar height that pages read when they build their views. Each
 * colour is a hex RGB string parsed by Color.FromHex, so changing one value here restyles every
 * page that uses it.
 */
using Xamarin.Forms;

namespace App1111.Helpers
{
    /// <summary>
    /// The colours and sizes the pages share.
    /// </summary>
    public static class StyleResource
    {
        public static readonly Color StatusBarColor = Color.FromHex("#1B5E20");
        public static readonly Color BarTextColor = Color.White;
        public static readonly Color ButtonTextColor = Color.White;
        public static readonly Color ButtonBackColor = Color.FromHex("#2E7D32");
        public static readonly Color EvenRowColor = Color.White;
        public static readonly Color UnEvenRowColor = Color.FromHex("#F1F1F1");
        public static readonly Color TabbarColor = Color.FromHex("#1B5E20");
        public static readonly Color GalneTecGreenColor = Color.FromHex("#43A047");
        public static readonly Color CalenderGridLines = Color.FromHex("#DDDDDD");
        /// <summary>
        /// PtSchedulePage uses this as its calendar's HeightRequest, in Xamarin.Forms layout units.
        /// </summary>
        public static readonly double CalenderHightRequest = 350;
    }
}
