// Stand-in for Xceed.Wpf.Toolkit.MaskedTextBox of the Extended.Wpf.Toolkit NuGet package (not served here):
// a plain TextBox, since nothing in the plug-in sets a mask.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    using System.Windows.Controls;

    public class MaskedTextBox : TextBox
    {
    }
}
