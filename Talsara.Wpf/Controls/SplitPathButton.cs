using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Talsara.Wpf.Extensions;

namespace Talsara.Wpf.Controls
{
  /// <summary>
  /// The split path button.
  /// </summary>
  [TemplatePart(Name = "PART_ArrowPathButton", Type = typeof(PathButton))]
  [TemplatePart(Name = "PART_SplitPopup", Type = typeof(Popup))]
  public class SplitPathButton : ContentControl, INotifyPropertyChanged
  {
    #region Static Fields

    /// <summary>
    /// The accent color property.
    /// </summary>
    public static readonly DependencyProperty AccentColorProperty = DependencyProperty.Register(
      "AccentColor", typeof (Color), typeof (SplitPathButton), new PropertyMetadata(Colors.Orange));

    /// <summary>
    /// The command property.
    /// </summary>
    public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
      "Command", typeof (ICommand), typeof (SplitPathButton), new UIPropertyMetadata(null));

    /// <summary>
    /// The corner radius property.
    /// </summary>
    public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(
      "CornerRadius", typeof (double), typeof (SplitPathButton), new PropertyMetadata(2.0));

    /// <summary>
    /// The is open property.
    /// </summary>
    public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
      "IsOpen", typeof (bool), typeof (SplitPathButton), new PropertyMetadata(false));

    /// <summary>
    /// The is selected property.
    /// </summary>
    public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
      "IsSelected", typeof (bool), typeof (SplitPathButton), new PropertyMetadata(false));

    /// <summary>
    /// The path property.
    /// </summary>
    public static readonly DependencyProperty PathProperty = DependencyProperty.Register(
      "Path", typeof (DependencyObject), typeof (SplitPathButton), new PropertyMetadata(null,
        PathChangedCallback));

    /// <summary>
    /// The split content property.
    /// </summary>
    public static readonly DependencyProperty SplitContentProperty = DependencyProperty.Register(
      "SplitContent", typeof (object), typeof (SplitPathButton), new UIPropertyMetadata(null));

    /// <summary>
    /// The arrow path button.
    /// </summary>
    private PathButton arrowPathButton;

    /// <summary>
    /// The split popup.
    /// </summary>
    private Popup splitPopup;

    #endregion

    #region Constructors and Destructors

    /// <summary>
    /// Initializes a new instance of the <see cref="SplitPathButton" /> class.
    /// </summary>
    public SplitPathButton() { }

    /// <summary>
    /// Takes the default style from Themes/Generic.xaml.
    /// </summary>
    static SplitPathButton()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(SplitPathButton), new FrameworkPropertyMetadata(typeof(SplitPathButton)));
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Gets or sets AccentColor property.
    /// </summary>
    public Color AccentColor
    {
      get
      {
        return (Color) this.GetValue(AccentColorProperty);
      }
      set
      {
        this.SetValue(AccentColorProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets Command property.
    /// </summary>
    public ICommand Command
    {
      get
      {
        return (ICommand) this.GetValue(CommandProperty);
      }
      set
      {
        this.SetValue(CommandProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets CornerRadius property.
    /// </summary>
    public double CornerRadius
    {
      get
      {
        return (double) this.GetValue(CornerRadiusProperty);
      }
      set
      {
        this.SetValue(CornerRadiusProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets IsOpen property.
    /// </summary>
    public bool IsOpen
    {
      get
      {
        return (bool) this.GetValue(IsOpenProperty);
      }
      set
      {
        this.SetValue(IsOpenProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets IsSelected property.
    /// </summary>
    public bool IsSelected
    {
      get
      {
        return (bool) this.GetValue(IsSelectedProperty);
      }
      set
      {
        this.SetValue(IsSelectedProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets Path property.
    /// </summary>
    public DependencyObject Path
    {
      get
      {
        return (DependencyObject) this.GetValue(PathProperty);
      }
      set
      {
        this.SetValue(PathProperty, value);
      }
    }

    /// <summary>
    /// Gets PathColor property.
    /// </summary>
    public Brush PathColor
    {
      // PathColor is computed on read and has no dependency property of its own. Listeners learn
      // of changes only when Path itself is replaced (see PathChangedCallback), not when the brush
      // inside the current Path changes.
      get
      {
        // With no Path set, black is returned, the same as when the Path holds neither a shape nor
        // a TextBlock.
        if (this.Path == null) return Brushes.Black;

        // A Path shape wins over a TextBlock, so an icon holding both reports the shape's Fill.
        // Only the first match of each kind is checked.
        var path = this.Path.GetChildrenOfType<Path>().FirstOrDefault();
        if (path != null)
          return path.Fill;

        var textblock = this.Path.GetChildrenOfType<TextBlock>().FirstOrDefault();
        if (textblock != null)
          return textblock.Foreground;

        return Brushes.Black;
      }
    }

    /// <summary>
    /// Gets or sets SplitContent property.
    /// </summary>
    public object SplitContent
    {
      get
      {
        return this.GetValue(SplitContentProperty);
      }
      set
      {
        this.SetValue(SplitContentProperty, value);
      }
    }

    #endregion

    #region Public Methods and Operators

    /// <summary>
    /// The on apply template.
    /// </summary>
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      this.arrowPathButton = this.Template.FindName("PART_ArrowPathButton", this) as PathButton;
      this.splitPopup = this.Template.FindName("PART_SplitPopup", this) as Popup;

      // Both parts must be found before anything is wired. If either is missing, clicking the
      // arrow never opens the popup and closing never resets the arrow.
      if (this.arrowPathButton == null || this.splitPopup == null)
        return;

      this.arrowPathButton.Click += this.ArrowPathButtonOnClick;
      this.splitPopup.Closed += this.SplitPopupOnClosed;
    }

    protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
    {
      if (this.PropertyChanged != null)
        this.PropertyChanged(this, e);
    }

    /// <summary>
    /// Raises PropertyChanged for the given name. PathChangedCallback uses this to announce
    /// PathColor, which has no change notification of its own.
    /// </summary>
    public void OnPropertyChanged(string propertyName)
    {
      this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
    }

    #endregion

    #region Private Methods and Operators

    /// <summary>
    /// The arrow path button on click.
    /// </summary>
    /// <param name="sender">
    /// The sender.
    /// </param>
    /// <param name="routedEventArgs">
    /// The routed event args.
    /// </param>
    private void ArrowPathButtonOnClick(object sender, RoutedEventArgs routedEventArgs)
    {
      // The popup opens only when the arrow button is not selected at the time this handler runs.
      // SplitPopupOnClosed clears that state so the next click opens it again.
      if (!this.arrowPathButton.IsSelected)
        this.splitPopup.IsOpen = true;
    }

    /// <summary>
    /// The path changed callback.
    /// </summary>
    /// <param name="dependencyObject">
    /// The dependency object.
    /// </param>
    /// <param name="dependencyPropertyChangedEventArgs">
    /// The dependency property changed event args.
    /// </param>
    private static void PathChangedCallback(
      DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
      // This callback is registered only on this class's Path property, so the sender is this
      // control type.
      var button = (SplitPathButton) dependencyObject;
      if (button != null)
        button.OnPropertyChanged("PathColor");
    }

    /// <summary>
    /// The split popup on closed.
    /// </summary>
    /// <param name="sender">
    /// The sender.
    /// </param>
    /// <param name="eventArgs">
    /// The event args.
    /// </param>
    private void SplitPopupOnClosed(object sender, System.EventArgs eventArgs)
    {
      // Clearing the arrow's selection on close re-arms ArrowPathButtonOnClick. Without it, later
      // clicks would leave the popup shut.
      this.arrowPathButton.IsSelected = false;
    }
    public event PropertyChangedEventHandler PropertyChanged;


    #endregion
  }
}
