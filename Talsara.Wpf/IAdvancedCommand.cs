using System;
using System.Windows.Input;

namespace Talsara.Wpf
{
    /// <summary>
    /// A command that also carries its icon and the resource keys of its header and tooltip,
    /// localized through LocalizationProvider.
    /// </summary>
    public interface IAdvancedCommand : ICommand
    {
        string IconUri { get; set; }

        string HeaderResourceKey { get; set; }

        string TooltipResourceKey { get; set; }

        Func<string, string> LocalizationProvider { get; set; }

        string LocalizedHeader { get; }

        string LocalizedTooltip { get; }
    }
}
