/*
 * Declares two marker attributes, with no data, that may be placed on enum types or fields.
 */
using System;
namespace SongsOfConquest
{
    [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Field)]
    public class AdventureAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Field)]
    public class BattleAttribute : Attribute
    {
    }
}
