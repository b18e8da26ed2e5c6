/*
 * A details spacer that exposes its Unity LayoutElement for sizing.
 */
using SongsOfConquest.Client.UI;
using UnityEngine.UI;

namespace SongsOfConquest.Common.Details
{
    public interface IDetailsEmptySpace: IUITransform
    {
        LayoutElement LayoutElement { get; }
    }
}
