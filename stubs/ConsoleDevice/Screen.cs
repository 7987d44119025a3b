// Part of the phone's stand-in: draws the page the phone shows as text, the way a person sees it,
// and numbers each thing a person can act on (buttons, image buttons, views with a tap gesture,
// list rows, tabs, fields).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using App1111.Client;
using Xamarin.Forms;

namespace ConsoleDevice
{
    internal class ScreenElement
    {
        public Action Tap;
        public Action<string> Type;
    }

    internal class Screen
    {
        private readonly StringBuilder _text = new StringBuilder();

        public List<ScreenElement> Elements { get; } = new List<ScreenElement>();

        public string Text => _text.ToString();

        public static Screen Render(Phone phone)
        {
            var screen = new Screen();
            if (phone.LoadingText != null)
            {
                screen.Line("[chargement] " + phone.LoadingText);
            }

            foreach (var note in phone.Notes)
            {
                screen.Line(note);
            }

            var page = phone.CurrentPage;
            if (page != null)
            {
                if (!string.IsNullOrEmpty(page.Title))
                {
                    screen.Line("== " + page.Title + " ==");
                }

                screen.Page(page);
            }

            if (phone.QuestionText != null)
            {
                screen.Line("[?] " + phone.QuestionText);
                screen.Line("    " + string.Join("   ", phone.Choices.Select((c, i) => (i + 1) + ") " + c)));
            }

            return screen;
        }

        private void Line(string text)
        {
            if (!string.IsNullOrWhiteSpace(text))
            {
                _text.AppendLine(text.TrimEnd());
            }
        }

        private string Number(Action tap, Action<string> type = null)
        {
            Elements.Add(new ScreenElement { Tap = tap, Type = type });
            return "[" + Elements.Count + "] ";
        }

        private void Page(Page page)
        {
            if (page is TabbedPage tabbed)
            {
                // With no current page, the phone shows the first tab.
                var current = tabbed.CurrentPage ?? tabbed.Children.FirstOrDefault();
                Line("Onglets : " + string.Join(" | ", tabbed.Children.Select(child =>
                    Number(() => tabbed.CurrentPage = child) + child.Title + (child == current ? " *" : ""))));
                if (current != null)
                {
                    Page(current);
                }
            }
            else if (page is ContentPage content)
            {
                Block(content.Content);
            }
        }

        /// <summary>
        /// Draws a view as lines: vertical layouts a child at a time, grids a row a line, lists a
        /// row a line; anything else on one line.
        /// </summary>
        private void Block(View view)
        {
            if (view == null || !view.IsVisible)
            {
                return;
            }

            if (view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                Line(Inline(view));
            }
            else if (view is ScrollView scroll)
            {
                Block(scroll.Content);
            }
            else if (view is ContentView contentView)
            {
                Block(contentView.Content);
            }
            else if (view is Grid grid)
            {
                foreach (var row in grid.Children.Where(c => c.IsVisible).GroupBy(Grid.GetRow).OrderBy(r => r.Key))
                {
                    Line(string.Join(" | ", row.OrderBy(Grid.GetColumn).Select(c => Inline(c)).Where(t => t.Length > 0)));
                }
            }
            else if (view is StackLayout stack && stack.Orientation == StackOrientation.Horizontal)
            {
                Line(Inline(stack));
            }
            else if (view is Layout<View> layout)
            {
                foreach (var child in layout.Children)
                {
                    Block(child);
                }
            }
            else if (view is ListView list)
            {
                Block(list.Header as View);
                foreach (var item in (list.ItemsSource ?? new object[0]).Cast<object>())
                {
                    // Every item in the source gets a numbered row here, whereas Android's list
                    // builds cells only for the rows on screen.
                    Line(Number(() => list.SelectedItem = item) + CellText(list.ItemTemplate, item, list));
                }

                Block(list.Footer as View);
            }
            else if (view is CarouselView carousel)
            {
                var items = (carousel.ItemsSource ?? new object[0]).Cast<object>().ToList();
                if (items.Count > 0)
                {
                    Line("Carrousel : " + string.Join("  ", items.Select(i => CellText(carousel.ItemTemplate, i, carousel))));
                }
            }
            else
            {
                Line(Inline(view));
            }
        }

        private string CellText(DataTemplate template, object item, BindableObject container)
        {
            if (template is DataTemplateSelector selector)
            {
                template = selector.SelectTemplate(item, container);
            }

            var content = template?.CreateContent();
            if (content is BindableObject bindable)
            {
                bindable.BindingContext = item;
            }

            switch (content)
            {
                case TextCell textCell:
                    return textCell.Text + (string.IsNullOrEmpty(textCell.Detail) ? "" : " - " + textCell.Detail);
                case ViewCell viewCell:
                    return Quiet(viewCell.View);
                case View itemView:
                    return Quiet(itemView);
                default:
                    return item.ToString();
            }
        }

        /// <summary>
        /// The text of a view that is itself one element: nothing inside it gets a number.
        /// </summary>
        private string Quiet(View view, bool ownTap = true)
        {
            var count = Elements.Count;
            var text = Inline(view, ownTap);
            Elements.RemoveRange(count, Elements.Count - count);
            return Regex.Replace(text, @"\[\d+\] ", "");
        }

        /// <summary>
        /// Draws a view on one line.
        /// </summary>
        private string Inline(View view, bool ownTap = true)
        {
            if (view == null || !view.IsVisible)
            {
                return "";
            }

            var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            if (tap != null && ownTap)
            {
                return Number(() => tap.SendTapped(view)) + Quiet(view, false);
            }

            switch (view)
            {
                case Label label:
                    return label.FormattedText?.ToString() ?? label.Text ?? "";
                case Button button:
                    return Number(() => Click(button)) + button.Text + (button.IsEnabled ? "" : " (inactif)");
                case ImageButton imageButton:
                    return Number(() => Click(imageButton)) + "<" + SourceName(imageButton.Source) + ">";
                case Image image:
                    return image.Source == null ? "" : "<" + SourceName(image.Source) + ">";
                case Entry entry:
                    // Tapping a field does nothing here, whereas on Android the tap focuses it and
                    // raises the keyboard. Text arrives only through the element's Type action,
                    // and it replaces the whole value at once rather than key by key.
                    return Number(() => { }, t => entry.Text = t) + "[" + (string.IsNullOrEmpty(entry.Text) ? entry.Placeholder
                        : entry.IsPassword ? new string('*', entry.Text.Length) : entry.Text) + "]";
                case Editor editor:
                    return Number(() => { }, t => editor.Text = t) + "{" + (string.IsNullOrEmpty(editor.Text) ? editor.Placeholder : editor.Text) + "}";
                case SearchBar searchBar:
                    return Number(() => { }, t => searchBar.Text = t) + "[recherche : " + (string.IsNullOrEmpty(searchBar.Text) ? searchBar.Placeholder : searchBar.Text) + "]";
                case TimePicker timePicker:
                    // A typed time is read with TimeSpan.Parse, whereas Android lets the user pick
                    // the time from a clock dialog.
                    return Number(() => { }, t => timePicker.Time = TimeSpan.Parse(t)) + "[" + timePicker.Time.ToString(@"hh\:mm") + "]";
                case CustomWebView customWebView:
                    return "Page web : " + customWebView.Uri;
                case WebView webView:
                    return "Page web : " + (webView.Source as UrlWebViewSource)?.Url;
                case Layout<View> layout:
                    return string.Join("  ", layout.Children.Select(c => Inline(c)).Where(t => t.Length > 0));
                case ScrollView scroll:
                    return Inline(scroll.Content);
                case ContentView contentView:
                    return Inline(contentView.Content);
                default:
                    return "";
            }
        }

        private static void Click(IButtonController button)
        {
            if (((VisualElement)button).IsEnabled)
            {
                button.SendClicked();
            }
        }

        private static string SourceName(ImageSource source)
        {
            return source is FileImageSource file ? file.File : "image";
        }
    }
}
