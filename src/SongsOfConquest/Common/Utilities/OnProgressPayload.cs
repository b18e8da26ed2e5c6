/*
 * A plain progress message; LoadingScreenId starts at -1 and Faction starts at None.
 */
namespace SongsOfConquest.Common.Utilities
{
    public class OnProgressPayload
    {
        public int LoadingScreenId = -1;
        public FactionTypes Faction = FactionTypes.None;
        public string GameTypeText;
        public string TitleText;
        public string LoadingText;
        public float ProgressPercent;
    }
}
