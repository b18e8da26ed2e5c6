/*
 * Builds the contents of a details panel by adding elements one call at a time: text, images,
 * headers, dividers, spacing, entries and input-type labels. Several Add methods return the
 * created text mesh or image so the caller can change it afterwards. StartBuild receives the
 * transform to build into plus a separate parent for icons, and BeginHorizontal and EndHorizontal
 * come as a pair. Side panel descriptions are registered and then listed through AllSidePanels.
 * Clear and CalculateTextContentWidth take no arguments, so they work on the drawer's own state.
 */
using System.Collections.Generic;
using SongsOfConquest.Client;
using SongsOfConquest.Client.UI;
using UnityEngine;

namespace SongsOfConquest.Common.Details
{
    public interface IDetailsDrawer
    {
        IEnumerable<DetailsSidePanelDescription> AllSidePanels { get; }

        void RegisterSidePanelDescription(DetailsSidePanelDescription description);

        /// <summary>
        /// The defaults give white LabelSmall text, centered both horizontally and vertically.
        /// </summary>
        IUITextMesh AddText(string text, 
            FontType type = FontType.LabelSmall, 
            HorizontalAlignment horizontalAlignment = HorizontalAlignment.Center, 
            VerticalAlignment verticalAlignment = VerticalAlignment.Middle,
            FontColor fontColor = FontColor.White);
        IUIImage AddImage(Sprite icon);
        IUIImage AddImage(Sprite icon, int maxSize);
        Sprite GetResourceIcon(int resourceType, bool largeIcon = true);
        /// <summary>
        /// Unlike AddHeader, this takes a sub-header and a background color, and neither has a
        /// default. The font types default to TitleSmall and LabelSmall.
        /// </summary>
        void AddHeaderDivider(string text, 
            string subHeaderText,
            Color backgroundColor, 
            FontType type = FontType.TitleSmall,
            FontType subHeaderType = FontType.LabelSmall,
            HorizontalAlignment horizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment verticalAlignment = VerticalAlignment.Middle);
        void AddUpgradeLevel(string label, int current, int max);
        void AddDualHeaderWithBackground(string leftText, string rightText);
        void AddHeader(string header);
        void AddTextWithBackground(string leftText, string rightText);
        void AddImageDivider();
        void AddSpace(DetailsEmptySpace.DetailsSpaceSize spaceSize);
        void AddTextWithVerticalDivider(string leftTopText, string leftBottomText, string rightTopText, string rightBottomText);
        void AddTextWithDivider(string symbol, string text);
        (IUITextMesh details, IUITextMesh header) AddTextWithHeader(string header, string details);
        void AddLabelWithImage(string text, InputType type);
        void AddFrameTopHex(Sprite icon);
        void AddFrameTopCircle(Sprite icon);
        void AddSpellHeader(string header, string subHeader);
        void AddTextLeftRight(string leftText, string rightText);
        IUITextMesh AddSingleTextWithBackground(string text);
        void AddEntry(Sprite icon, string text, string value, bool showBackground);
        void AddBottomFade(Color color);
        /// <summary>
        /// Only the first label and input type are required. The second and third pairs default to
        /// a null label and the default InputType.
        /// </summary>
        void AddLabelsWithInputTypes(
            string inputLabel, 
            InputType inputType, 
            string secondaryInputLabel = null,
            InputType secondaryInputType = default,
            string thirdInputLabel = null,
            InputType thirdInputType = default,
            bool addSpaceIfDrawn = true,
            int? separatorSpaces = null);
        void BeginHorizontal();
        void EndHorizontal();
        void StartBuild(IUITransform transform, IUITransform iconParent);
        void Clear();
        float CalculateTextContentWidth();
        Sprite GetUpgradeIcon();
        Sprite GetDefenceIcon();
        Sprite GetBuildingInProgressIcon();
        Sprite GetTroopIcon();
        Sprite GetPillageIcon();
    }
}
