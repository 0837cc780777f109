/*
 * Scales an HtmlLabel's font so its text fills the container's height at the container's width.
 * Each size change reruns a binary search between font sizes 10 and 100, measuring the label at
 * every candidate size. It then sets the largest size whose measured height fits. At most five
 * searches run over the container's lifetime, and changes under one unit count as no change,
 * because setting the font can resize the container and raise SizeChanged again.
 */
using System;
using LabelHtml.Forms.Plugin.Abstractions;
using Xamarin.Forms;

namespace DalbeTro.Common.CustomControls.Helpers
{
    public class ExpandingHtmlLabelContainer : ContentView
    {
        /// <summary>
        /// The size the last search used, checked to skip repeat searches.
        /// </summary>
        private double _processedWith;
        private double _processedHeight;
        private int _processCnt;

        public ExpandingHtmlLabelContainer()
        {
            SizeChanged += ExpandingLabel_SizeChanged;

            VerticalOptions = LayoutOptions.FillAndExpand;
            HorizontalOptions = LayoutOptions.FillAndExpand;
        }

        private void ExpandingLabel_SizeChanged(object sender, EventArgs e)
        {
            RefreshLabelAndResize();
        }

        /// <summary>
        /// Public, but it applies the same guards and counter as a size change, so a direct call at
        /// the same size does nothing.
        /// </summary>
        public void RefreshLabelAndResize()
        {
            //Prevent infinite loops by ignoring small size changes
            if (this.Width <= 0 || this.Height <= 0) return;

            if (Math.Abs(this.Width - _processedWith) < 1 &&
                Math.Abs(this.Height - _processedHeight) < 1) return;

            //max
            if (_processCnt > 4) return;
            // Never reset, so after five searches later size changes leave the font alone.
            _processCnt++;

            _processedWith = this.Width;
            _processedHeight = this.Height;

            var label = this.Content as HtmlLabel;
            if (label == null) return;

            // Building each HtmlFontCalc sets the label's font and text as a side effect. Neither
            // end point is checked, so if even size 10 overflows, the result is still 10.
            var minFontCalc = new HtmlFontCalc(label, 10, this.Width, this.Height);
            var maxFontCalc = new HtmlFontCalc(label, 100, this.Width, this.Height);

            // Halves the range until it is one unit wide or less. For example: 10 and 100 give 55;
            // if 55 is too tall, max becomes 55 and the next try is 32.5. The search ends with min
            // as the largest tried size that fits.
            while (maxFontCalc.FontSize - minFontCalc.FontSize > 1)
            {
                double midSize = (minFontCalc.FontSize + maxFontCalc.FontSize) / 2;
                var midFontCalc = new HtmlFontCalc(label, midSize, this.Width, this.Height);

                if (midFontCalc.TextHeight > this.Height)
                    maxFontCalc = midFontCalc;
                else
                    minFontCalc = midFontCalc;
            }

            // Needed because the last measurement left the label at whatever size was tried last.
            label.FontSize = minFontCalc.FontSize;

            //Refresh label - wierd
            string text = label.Text;
            label.Text = "";
            label.Text = text;
        }

    }

    /// <summary>
    /// Measures an HtmlLabel's height at a given font size and width. Constructing one changes the
    /// label's FontSize.
    /// </summary>
    struct HtmlFontCalc
    {
        public double FontSize { get; private set; }
        public double TextHeight { get; private set; }

        public HtmlFontCalc(HtmlLabel label, double fontSize,
                            double containerWidth, double containerHeight)
                : this()
        {
            FontSize = fontSize;
            label.FontSize = fontSize;

            //forced Refresh label
            string text = label.Text;
            // The text is changed and then restored so the label re-renders its HTML with the new
            // font size before it is measured.
            label.Text = "Test";
            label.Text = text;

            // The width is fixed and the height unbounded, so the result is the height the text
            // needs when wrapped to that width.
            SizeRequest sizeRequest = label.Measure(containerWidth, Double.PositiveInfinity);

            TextHeight = sizeRequest.Request.Height;
        }
    }
}
