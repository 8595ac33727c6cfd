/*
 * Shows a semi-transparent, templated copy of a dragged item in an adorner layer and moves it with
 * the cursor during WPF drag and drop. BeginDragDrop takes the DataContext of the element under
 * the mouse, creates the single static adorner and runs the blocking DoDragDrop. Drop targets call
 * the static UpdatePosition from their drag events to move the copy. GetDesiredTransform applies
 * the stored offsets, and the adorner is removed once the drag ends.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;

namespace Talsara.Wpf.Controls
{
    public class DragAdorner : Adorner
    {
        /// <summary>
        /// Allows one drag at a time: while this is set, BeginDragDrop returns without starting
        /// another.
        /// </summary>
        private static DragAdorner _currentAdorner;
        private AdornerLayer adornerLayer;
        private ContentPresenter contentPresenter;
        private double leftOffset;
        private double topOffset;

        public DragAdorner(object data, DataTemplate dataTemplate, UIElement adornedElement, AdornerLayer adornerLayer) : base(adornedElement)
        {
            this.adornerLayer = adornerLayer;
            contentPresenter = new ContentPresenter
            {
                Content = data,
                ContentTemplate = dataTemplate,
                Opacity = 0.75
            };
            // The adorner adds itself to the layer when it is constructed, so Destroy must run to
            // take it off again.
            this.adornerLayer.Add(this);
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        public void Destroy()
        {
            adornerLayer.Remove(this);
            adornerLayer = null;
            contentPresenter = null;
        }

        /// <summary>
        /// Sets the offsets directly rather than from a drag event, then asks the layer to
        /// re-render the adorners of this element.
        /// </summary>
        public void UpdatePosition(double left, double top)
        {
            leftOffset = left;
            topOffset = top;

            if (adornerLayer != null)
                adornerLayer.Update(AdornedElement);
        }

        public static void UpdatePosition(DragEventArgs e)
        {
            if (_currentAdorner != null)
                _currentAdorner.UpdatePositionInternal(e);
        }

        public static void BeginDragDrop(MouseEventArgs e, AdornerLayer layer, string dataFormatName, System.Action onEndAction = null)
        {
            if (e == null)
                throw new ArgumentNullException("e");

            if (string.IsNullOrWhiteSpace(dataFormatName))
                throw new ArgumentNullException("dataFormatName");

            if (_currentAdorner != null)
                return;

            var fe = e.OriginalSource as FrameworkElement;
            if (fe == null)
                throw new InvalidOperationException("Die OriginalSource ist kein FrameworkElement!");

            var data = fe.DataContext;

            if (data == null)
                return;

            // e.Source must be an ItemsControl, because its ItemTemplate renders the copy. Any
            // other source makes this cast throw.
            var dataTemplate = ((ItemsControl)e.Source).ItemTemplate;

            _currentAdorner = new DragAdorner(data, dataTemplate, (UIElement)e.OriginalSource, layer);
            var dragData = new DataObject(dataFormatName, data);
            // DoDragDrop returns only after the drop or cancel, so cleanup and onEndAction run
            // once the drag is over.
            DragDrop.DoDragDrop(fe, dragData, DragDropEffects.Move);
            if (_currentAdorner != null)
            {
                _currentAdorner.Destroy();
                _currentAdorner = null;
                if (onEndAction != null)
                    onEndAction();
            }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            contentPresenter.Measure(constraint);
            return contentPresenter.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            contentPresenter.Arrange(new Rect(finalSize));
            return finalSize;
        }

        protected override Visual GetVisualChild(int index)
        {
            return contentPresenter;
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            if (transform == null)
                throw new ArgumentNullException("transform");

            var result = new GeneralTransformGroup();
            var adornedElementDesiredAssetTransform = base.GetDesiredTransform(transform);
            if (adornedElementDesiredAssetTransform != null)
                result.Children.Add(adornedElementDesiredAssetTransform);

            // The offset is applied after the adorned element's own transform. A cursor at (30,
            // 12) relative to the element draws the copy 30 right and 12 down from the element's
            // top-left corner.
            result.Children.Add(new TranslateTransform(leftOffset, topOffset));

            return result;
        }

        private void UpdatePositionInternal(DragEventArgs e)
        {
            // The position is taken relative to the adorned element, which is the same space as
            // the translate in GetDesiredTransform.
            var point = e.GetPosition(AdornedElement);
            leftOffset = point.X;
            topOffset = point.Y;

            if (adornerLayer != null)
                adornerLayer.Update();
        }
    }
}
