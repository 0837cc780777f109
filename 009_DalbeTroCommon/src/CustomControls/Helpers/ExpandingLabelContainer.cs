/*
 * Plain Label version of the font-fitting container. It binary-searches font sizes between 10 and
 * 100 and keeps the largest size whose measured text height fits the container at its current
 * width. Unlike the HTML version, the repeat and five-run guards sit in the SizeChanged handler,
 * not in the search.
 */
using System;
using Xamarin.Forms;

namespace DalbeTro.Common.CustomControls.Base
{
    public class ExpandingLabelContainer : ContentView
    {
        private double _processedWidth;
        private double _processedHeight;
        private int _processCnt;

        /// <summary>
        /// Plain Label version of the HTML container. A change to a new size reruns the font search.
        /// </summary>
        public ExpandingLabelContainer()
        {
            this.SizeChanged += ExpandingLabel_SizeChanged;
        }

        private void ExpandingLabel_SizeChanged(object sender, EventArgs e)
        {
            // Changing the font can resize the container and raise SizeChanged again: changes
            // under one unit count as settled, and at most five searches run.
            if (this.Width <= 0 || this.Height <= 0 || _processCnt > 4
                || (Math.Abs(this.Width - _processedWidth) < 1 && Math.Abs(this.Height - _processedHeight) < 1))
                return;

            _processCnt++;
            _processedWidth = this.Width;
            _processedHeight = this.Height;
            RefreshLabelAndResize();
        }

        /// <summary>
        /// A direct call skips the handler's guards, so it always searches and does not count
        /// toward the five-run limit.
        /// </summary>
        public void RefreshLabelAndResize()
        {
            if (this.Width <= 0 || this.Height <= 0)
                return;

            var label = this.Content as Label;

            if (label == null)
                return;

            // The end points are never checked, so text that overflows even at size 10 still gets
            // 10.
            var minFontCalc = new FontCalc(label, 10, this.Width, this.Height);
            var maxFontCalc = new FontCalc(label, 100, this.Width, this.Height);

            // Stops once min and max are one unit apart or less; min then holds the largest tried
            // size that fits.
            while (maxFontCalc.FontSize - minFontCalc.FontSize > 1)
            {
                double midSize = (minFontCalc.FontSize + maxFontCalc.FontSize) / 2;
                var midFontCalc = new FontCalc(label, midSize, this.Width, this.Height);

                if (midFontCalc.TextHeight > this.Height)
                    maxFontCalc = midFontCalc;
                else
                    minFontCalc = midFontCalc;
            }

            // Each FontCalc sets the label's FontSize, so the chosen size is applied again at the
            // end.
            label.FontSize = minFontCalc.FontSize;
        }

    }

    /// <summary>
    /// Measures a Label's height at a given font size with the width fixed and the height
    /// unbounded. Constructing one changes the label's FontSize.
    /// </summary>
    struct FontCalc
    {
        public double FontSize { get; private set; }
        public double TextHeight { get; private set; }

        public FontCalc(Label label, double fontSize,
                        double containerWidth, double containerHeight)
                   : this()
        {
            FontSize = fontSize;
            label.FontSize = fontSize;

            SizeRequest sizeRequest = label.Measure(containerWidth, Double.PositiveInfinity);

            TextHeight = sizeRequest.Request.Height;
        }
    }
}
