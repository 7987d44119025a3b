/*
 * Shows a page titled Fitness Program whose only content is a CustomWebView given a PDF file name
 * as its Uri. The view sits in a stack layout that fills the page.
 */
using System;

using Xamarin.Forms;

namespace App1111.Client {
    public class WebViewPageCs : ContentPage {
        public WebViewPageCs() {
            Title = "Fitness Program";
            
            var cs = new CustomWebView {
                Uri = "FitnessProgSolmeNo.pdf",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            var contentPge = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = {
                    cs
                }
            };

            Content = contentPge;
        }

      
    }
}
