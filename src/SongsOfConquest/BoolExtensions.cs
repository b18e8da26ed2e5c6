/*
 * Turns a bool into localized text by looking up the True or False entry in the handler.
 */
using SongsOfConquest.Common.Localization;

namespace SongsOfConquest
{
  public static class BoolExtensions
  {
    public static string Localize(this bool value, ILocalizationHandler loc)
    { 
      if (!value)
      {
        return loc.GetText("DataTypes/Bool/False");
      }
      return loc.GetText("DataTypes/Bool/True");
    }
  }
}
