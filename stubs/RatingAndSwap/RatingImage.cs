// Replacement for the RatingAndSwap component (LaavorRatingSwap.RatingImage), which no registry here
// serves: a row of ItemsNumber image buttons. Tapping the n-th selects n stars: Value is n,
// IndexSelected n - 1, and the first n show ImageSelect.
using Xamarin.Forms;

namespace LaavorRatingSwap
{
    public class RatingImage : ContentView
    {
        private readonly StackLayout _row = new StackLayout { Orientation = StackOrientation.Horizontal };
        private int _itemsNumber;
        private string _imageSelect;
        private string _imageDeselect;
        private double _imageWidth;
        private double _imageHeight;

        public RatingImage()
        {
            IndexSelected = -1;
            Content = _row;
        }

        public int Value { get; private set; }

        public int IndexSelected { get; private set; }

        public double SpaceBetween
        {
            get { return _row.Spacing; }
            set { _row.Spacing = value; }
        }

        public int ItemsNumber
        {
            get { return _itemsNumber; }
            set { _itemsNumber = value; Draw(); }
        }

        public string ImageSelect
        {
            get { return _imageSelect; }
            set { _imageSelect = value; Draw(); }
        }

        public string ImageDeselect
        {
            get { return _imageDeselect; }
            set { _imageDeselect = value; Draw(); }
        }

        public double ImageWidth
        {
            get { return _imageWidth; }
            set { _imageWidth = value; Draw(); }
        }

        public double ImageHeight
        {
            get { return _imageHeight; }
            set { _imageHeight = value; Draw(); }
        }

        private void Draw()
        {
            _row.Children.Clear();
            for (var i = 0; i < _itemsNumber; i++)
            {
                var index = i;
                var star = new ImageButton
                {
                    Source = i < Value ? _imageSelect : _imageDeselect,
                    WidthRequest = _imageWidth,
                    HeightRequest = _imageHeight
                };
                star.Clicked += (s, e) =>
                {
                    Value = index + 1;
                    IndexSelected = index;
                    Draw();
                };
                _row.Children.Add(star);
            }
        }
    }
}
