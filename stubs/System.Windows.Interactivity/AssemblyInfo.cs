// Stand-in for System.Windows.Interactivity's XAML namespace, so XAML may name it as xmlns:i="http://schemas.microsoft.com/expression/2010/interactivity".
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]
