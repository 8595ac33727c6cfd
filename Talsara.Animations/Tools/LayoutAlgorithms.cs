/*
 * Computes where WPF elements go inside a rectangular area and how much each is scaled. The
 * layouts are equal strips, one element centred per area, elements packed into rows without
 * overlap, and elements stacked in vertical bands. Each placement is a PositionInTemplate built
 * from the element, a location, a size and a scale factor. In the CentricVersion methods the
 * location is the element's centre, not its top-left corner. GetSize supplies every element's
 * unscaled size, and the non-overlapping layout calls the private row packer again and again with
 * a falling scale until the rows fit the area's height.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Talsara.Animations.Tools
{
    public static class LayoutAlgorithms
    {
        /// <summary>
        /// Splits along the longer side: a wide or square area becomes columns, a taller one
        /// becomes rows. A count of zero or less yields no rectangles.
        /// </summary>
        public static IEnumerable<Rect> DivideArea(Rect area, int subAreaCount)
        {
            if (area.Width >= area.Height) return DivideWideArea(area, subAreaCount);
            return DivideTallArea(area, subAreaCount);
        }

        /// <summary>
        /// Each element gets the largest uniform scale that fits both dimensions, capped at
        /// maxScale, and is then centred. For example, area 200x100 and element 50x50 give ratios 4
        /// and 2, so the scale is capped to 1 and the offset is (75, 25). Sizes below 1 count as 1
        /// in the ratios, so there is no division by zero.
        /// </summary>
        public static IEnumerable<PositionInTemplate> GetCentralPositions(Rect area, IEnumerable<FrameworkElement> elements, double maxScale = 1)
        {
            return (from element in elements
                    let elementSize = GetSize(element)
                    let ratioX = area.Width/Math.Max(1, elementSize.X)
                    let ratioY = area.Height/Math.Max(1, elementSize.Y)
                    let finalRatio = Math.Min(maxScale, Math.Min(ratioX, ratioY))
                    let offsetX = area.Left + (area.Width - (elementSize.X*finalRatio))/2
                    let offsetY = area.Top + (area.Height - (elementSize.Y*finalRatio))/2
                    select new PositionInTemplate(element, offsetX, offsetY, elementSize.X*finalRatio, elementSize.Y*finalRatio, finalRatio));
        }

        /// <summary>
        /// Scales exactly like GetCentralPositions, but every element's position is the area's
        /// centre point, not its scaled top-left corner.
        /// </summary>
        public static IEnumerable<PositionInTemplate> GetCentralPositionsCentricVersion(Rect area, IEnumerable<FrameworkElement> elements, double maxScale = 1)
        {
            return (from element in elements
                    let elementSize = GetSize(element)
                    let ratioX = area.Width/Math.Max(1, elementSize.X)
                    let ratioY = area.Height/Math.Max(1, elementSize.Y)
                    let finalRatio = Math.Min(maxScale, Math.Min(ratioX, ratioY))
                    let offsetX = area.Left + area.Width/2
                    let offsetY = area.Top + area.Height/2
                    select new PositionInTemplate(element, offsetX, offsetY, elementSize.X*finalRatio, elementSize.Y*finalRatio, finalRatio));
        }

        public static IEnumerable<PositionInTemplate> GetNonOverlappingDistribution(Rect area,
            IList<FrameworkElement> elements,
            double spacingBetweenElements,
            double maxParticleScale = 1)
        {
            // guard clauses
            if (elements.Count < 1) yield break;
            // An empty Rect (all zero) or an area with no height cannot hold a layout, so every
            // element is returned with an invalid position instead.
            if (area == default(Rect) || area.Height <= 0)
            {
                foreach (var element in elements)
                    yield return ReturnInvalidPosition(element);
                yield break;
            }

            // search for minimum size of particle
            var distinctWidths = elements.Select(e => GetSize(e).X).Distinct().OrderBy(w => w).ToArray();
            // The narrowest width sets the step by which the trial height grows on each pass.
            var minWidth = distinctWidths.First();
            var maxWidth = distinctWidths.Last();
            // The first trial scale is area.Width / maxWidth, capped by maxParticleScale, so the
            // widest element at most spans the area width.
            var currentHeight = maxWidth;
            var ratio = maxParticleScale;
            PositionInTemplate[] layout = null;

            while (true)
            {
                var newRatio = Math.Min(maxParticleScale, area.Width / currentHeight);
                // The layout is rebuilt only when the scale actually changed. While
                // maxParticleScale caps the ratio, later passes reuse the first layout.
                if (layout == null || Math.Abs(newRatio - ratio) > double.Epsilon)
                    layout = CalculateLayout(elements, area, newRatio, spacingBetweenElements * newRatio / 4).ToArray();
                ratio = newRatio;

                // Growing the trial height lowers the next ratio, e.g. width 400, maxWidth 100,
                // minWidth 50, spacing 8: the scales are 4, then 400/154 ≈ 2.6, and so on.
                currentHeight += minWidth + spacingBetweenElements/4;
                // The lowest bottom edge is measured from area.Top. The loop ends once no element
                // reaches past area.Height.
                if (!(layout.Max(p => p.Position.Y + p.Height - area.Top) > area.Height)) break;
            }

            foreach (var particle in layout) yield return particle;
        }

        public static IEnumerable<PositionInTemplate> GetNonOverlappingDistributionCentricVersion(Rect area,
            IList<FrameworkElement> elements,
            double spacingBetweenElements,
            double maxParticleScale = 1)
        {
            foreach (var p in GetNonOverlappingDistribution(area, elements, spacingBetweenElements, maxParticleScale))
            {
                // Adding half the size moves each top-left position to the element's centre. The
                // PositionInTemplate objects from the inner enumeration are changed in place.
                var move = p.Size/2;
                p.Position += move;
                yield return p;
            }
        }

        public static Vector GetSize(FrameworkElement element)
        {
            if (element == null) throw new ArgumentNullException("element");
            // An Actual dimension that is zero, for example before WPF layout has run, falls back
            // to the declared Width or Height, which WPF leaves as NaN when not set.
            return new Vector(Math.Abs(element.ActualWidth) > double.Epsilon ? element.ActualWidth : element.Width,
                Math.Abs(element.ActualHeight) > double.Epsilon ? element.ActualHeight : element.Height);
        }

        public static PositionInTemplate ReturnInvalidPosition(FrameworkElement element)
        {
            if (element == null) throw new ArgumentNullException("element");
            return PositionInTemplate.GetInvalid(element);
        }

        public static PositionInTemplate GetPositionOfRightAlignedElement(Rect area, FrameworkElement element, double maxScale = double.MaxValue)
        {
            // With the default maxScale of double.MaxValue, the element is scaled to fit the area
            // with no upper limit.
            var position = GetCentralPositionsCentricVersion(area, new[] {element}, maxScale).Single();
            // The centre X is doubled and area.Left taken off to reach the area's right edge (e.g.
            // area Left 0, Width 200: centre 100 becomes 200), then half the element width is
            // taken off so the element ends at that edge.
            position.Position = new Vector(2*position.Position.X - area.Left - position.Width/2, position.Y);
            return position;
        }

        public static IEnumerable<PositionInTemplate> GetVerticalOverlappingPositionsCentricVersion(
            IEnumerable<FrameworkElement> elements,
            Rect area)
        {
            var fe = elements.ToArray();
            // The X position is the horizontal centre of the area, which is half its width from
            // the left edge.
            var singleWidth = area.Width/2;
            var singleHeight = area.Height;
            // Each element gets an equal band of height, and its centre sits half a band into it.
            // For example, height 300 and three elements put the centres at 50, 150 and 250 below
            // area.Top.
            var heightPerElement = singleHeight/fe.Length;
            for (var i = 0; i < fe.Length; i++)
            {
                var size = GetSize(fe[i]);
                // The scale comes from the width alone, while the reported size is the full area
                // width and one band of height.
                var widthScale = area.Width/Math.Max(1, size.X);

                yield return new PositionInTemplate(
                    fe[i], area.Left + singleWidth, area.Top + heightPerElement*(0.5 + i),
                    area.Width, heightPerElement, widthScale
                    );
            }
        }

        /// <summary>
        /// Places elements left to right, with positions starting at the area's top-left corner. An
        /// element wraps to a new row when it would pass the right edge by more than 0.01. The
        /// first element of a row is always placed, even if it is wider than the area.
        /// </summary>
        private static IEnumerable<PositionInTemplate> CalculateLayout(IEnumerable<FrameworkElement> elements, Rect area, double scale, double spacing)
        {
            var x = 0.0;
            var y = 0.0;
            var rowHeight = 0.0;
            foreach (var element in elements)
            {
                var size = GetSize(element);
                var currentHeight = size.Y*scale;
                var currentWidth = size.X*scale;
                rowHeight = Math.Max(currentHeight, rowHeight);
                // The x > 0 test keeps an oversized element from wrapping onto an empty row
                // forever.
                if (x > 0 && x + currentWidth - area.Width > 0.01)
                {
                    y += rowHeight + spacing;
                    rowHeight = currentHeight;
                    x = 0;
                }
                yield return new PositionInTemplate(element,
                    new Rect(new Point(area.Left + x, area.Top + y), new Vector(currentWidth, currentHeight)), scale);
                x += currentWidth + spacing;
            }
        }

        private static IEnumerable<Rect> DivideTallArea(Rect area, int subAreaCount)
        {
            // Each row is Height / subAreaCount tall and is offset downward by i of those steps.
            for (var i = 0; i < subAreaCount; i++)
                yield return
                    new Rect(new Point(area.Location.X, area.Location.Y + i*area.Height/subAreaCount),
                        new Vector(area.Width, area.Height/subAreaCount));
        }

        private static IEnumerable<Rect> DivideWideArea(Rect area, int subAreaCount)
        {
            // Each column is Width / subAreaCount wide and is offset rightward by i of those
            // steps.
            for (var i = 0; i < subAreaCount; i++)
                yield return
                    new Rect(new Point(area.Location.X + i*area.Width/subAreaCount, area.Location.Y),
                        new Vector(area.Width/subAreaCount, area.Height));
        }
    }
}
