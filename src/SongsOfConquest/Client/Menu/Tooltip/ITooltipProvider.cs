/*
 * Supplies a tooltip description using a localization handler.
 */
using SongsOfConquest.Common.Localization;

namespace SongsOfConquest.Client.Menu.Tooltip
{
    public interface ITooltipProvider
    {
        TooltipDescription GetTooltip(ILocalizationHandler lh);
    }
}
