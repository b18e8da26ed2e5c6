/*
 * Lays out a details panel from pieces made by the injected factories. Each element goes through
 * Place, which parents it to the top of a parent stack that StartBuild seeds with the panel root.
 * Rows and coloured backgrounds push themselves onto that stack while their contents are added and
 * pop afterwards, so nesting follows call order. Place tracks every element so Clear, which
 * StartBuild also runs, can destroy them. Texts are also kept separately to measure the widest
 * one, and side panel descriptions are only collected.
 */
using System.Collections.Generic;
using SongsOfConquest.Client;
using SongsOfConquest.Client.UI;
using UnityEngine;

namespace SongsOfConquest.Common.Details
{
    /// <summary>
    /// The plainest details drawer: each entry is a text, image, divider or space made by its
    /// factory under the transform given to StartBuild, or under the open horizontal row; frame
    /// icons go under the icon parent. Icons are blank placeholders, one per name.
    /// </summary>
    public class DetailsDrawer : IDetailsDrawer
    {
        private readonly UITextMeshFactory _textFactory;
        private readonly UIImageFactory _imageFactory;
        private readonly UITransformFactory _transformFactory;
        private readonly DetailsImageDividerFactory _dividerFactory;
        private readonly DetailsEmptySpaceFactory _spaceFactory;
        private readonly List<DetailsSidePanelDescription> _sidePanels = new List<DetailsSidePanelDescription>();
        /// <summary>
        /// Every element Place has made since the last Clear.
        /// </summary>
        private readonly List<IUITransform> _drawn = new List<IUITransform>();
        private readonly List<IUITextMesh> _texts = new List<IUITextMesh>();
        /// <summary>
        /// The top is where the next element goes. Peek throws on an empty stack, so adding
        /// anything before StartBuild or after Clear fails.
        /// </summary>
        private readonly Stack<IUITransform> _parents = new Stack<IUITransform>();
        /// <summary>
        /// Clear does not empty this cache, so a name returns the same sprite for the drawer's
        /// whole lifetime.
        /// </summary>
        private readonly Dictionary<string, Sprite> _icons = new Dictionary<string, Sprite>();
        /// <summary>
        /// Null after Clear or when StartBuild gets null; frame icons then go under the current
        /// parent instead.
        /// </summary>
        private IUITransform _iconParent;

        public DetailsDrawer(UITextMeshFactory textFactory, UIImageFactory imageFactory, UITransformFactory transformFactory,
            DetailsImageDividerFactory dividerFactory, DetailsEmptySpaceFactory spaceFactory)
        {
            _textFactory = textFactory;
            _imageFactory = imageFactory;
            _transformFactory = transformFactory;
            _dividerFactory = dividerFactory;
            _spaceFactory = spaceFactory;
        }

        public IEnumerable<DetailsSidePanelDescription> AllSidePanels => _sidePanels;

        public void RegisterSidePanelDescription(DetailsSidePanelDescription description) => _sidePanels.Add(description);

        public void StartBuild(IUITransform transform, IUITransform iconParent)
        {
            // Runs first, so the previous build's elements are destroyed and side panels
            // registered before this call are dropped.
            Clear();
            _parents.Push(transform);
            _iconParent = iconParent;
        }

        public void Clear()
        {
            foreach (var drawn in _drawn)
            {
                drawn.Destroy();
            }
            _drawn.Clear();
            _texts.Clear();
            _sidePanels.Clear();
            _parents.Clear();
            _iconParent = null;
        }

        private T Place<T>(T drawn, IUITransform parent = null) where T : IUITransform
        {
            // A null parent means the current top of the parent stack.
            drawn.Parent = parent ?? _parents.Peek();
            _drawn.Add(drawn);
            return drawn;
        }

        public IUITextMesh AddText(string text, FontType type = FontType.LabelSmall,
            HorizontalAlignment horizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment verticalAlignment = VerticalAlignment.Middle, FontColor fontColor = FontColor.White)
        {
            var mesh = Place(_textFactory.Create());
            mesh.FontType = type;
            mesh.HorizontalAlignment = horizontalAlignment;
            mesh.VerticalAlignment = verticalAlignment;
            mesh.FontColor = fontColor;
            mesh.Text = text;
            // Kept only so CalculateTextContentWidth can measure texts; rows and backgrounds are
            // not in it.
            _texts.Add(mesh);
            return mesh;
        }

        /// <summary>
        /// A maxSize of 0 means the native size is never scaled down.
        /// </summary>
        public IUIImage AddImage(Sprite icon) => AddImage(icon, 0);

        public IUIImage AddImage(Sprite icon, int maxSize) => Image(icon, maxSize, null);

        private IUIImage Image(Sprite icon, int maxSize, IUITransform parent)
        {
            var image = Place(_imageFactory.Create(), parent);
            image.Sprite = icon;
            image.PreserveAspect = true;
            image.SetNativeSize();
            // Example: native 200×100 with maxSize 50 gives largest 200 and a factor of 0.25, so
            // 50×25. Scaling both axes keeps the aspect ratio.
            var largest = Mathf.Max(image.SizeDelta.x, image.SizeDelta.y);
            if (maxSize > 0 && largest > maxSize)
            {
                image.SizeDelta *= maxSize / largest;
            }
            return image;
        }

        private Sprite Icon(string name)
        {
            if (!_icons.TryGetValue(name, out var icon))
            {
                // A blank 1×1 texture with its pivot at the corner, stored under the name so later
                // calls reuse it.
                icon = _icons[name] = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
                icon.name = name;
            }
            return icon;
        }

        /// <summary>
        /// Resource type 3 gives "Resource3Large", or "Resource3" when largeIcon is false.
        /// </summary>
        public Sprite GetResourceIcon(int resourceType, bool largeIcon = true) => Icon("Resource" + resourceType + (largeIcon ? "Large" : ""));
        public Sprite GetUpgradeIcon() => Icon("Upgrade");
        public Sprite GetDefenceIcon() => Icon("Defence");
        public Sprite GetBuildingInProgressIcon() => Icon("BuildingInProgress");
        public Sprite GetTroopIcon() => Icon("Troop");
        public Sprite GetPillageIcon() => Icon("Pillage");

        /// <summary>
        /// The row is placed under the current parent and then becomes the parent. Each
        /// BeginHorizontal needs exactly one EndHorizontal, because an extra pop removes the
        /// StartBuild root and later adds throw.
        /// </summary>
        public void BeginHorizontal() => _parents.Push(Place(_transformFactory.Create()));

        public void EndHorizontal() => _parents.Pop();

        // A row over a coloured background, holding what add draws.
        private void Background(Color color, System.Action add)
        {
            // A sprite-less image sized by SetNativeSize and placed under the current parent.
            // While it is on the stack, whatever add creates becomes its child.
            var background = Image(null, 0, null);
            background.SpriteColor = color;
            _parents.Push(background);
            add();
            _parents.Pop();
        }

        private void Row(params string[] texts)
        {
            BeginHorizontal();
            foreach (var text in texts)
            {
                AddText(text);
            }
            EndHorizontal();
        }

        public void AddHeaderDivider(string text, string subHeaderText, Color backgroundColor, FontType type = FontType.TitleSmall,
            FontType subHeaderType = FontType.LabelSmall, HorizontalAlignment horizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment verticalAlignment = VerticalAlignment.Middle)
        {
            // The sub-header is added only when it is non-empty, and it shares the header's
            // alignment.
            Background(backgroundColor, () =>
            {
                AddText(text, type, horizontalAlignment, verticalAlignment);
                if (!string.IsNullOrEmpty(subHeaderText))
                {
                    AddText(subHeaderText, subHeaderType, horizontalAlignment, verticalAlignment);
                }
            });
        }

        /// <summary>
        /// ("Level", 2, 5) draws a row with "Level" and "2/5".
        /// </summary>
        public void AddUpgradeLevel(string label, int current, int max) => Row(label, current + "/" + max);
        public void AddDualHeaderWithBackground(string leftText, string rightText) => AddTextWithBackground(leftText, rightText);
        public void AddHeader(string header) => AddText(header, FontType.TitleSmall);
        public void AddTextWithBackground(string leftText, string rightText) => Background(Color.black, () => Row(leftText, rightText));
        public void AddImageDivider() => Place(_dividerFactory.Create());

        public void AddSpace(DetailsEmptySpace.DetailsSpaceSize spaceSize)
        {
            var space = Place(_spaceFactory.Create());
            // The size's int value is used as both the minimum and the preferred height, so the
            // space neither shrinks nor grows.
            space.LayoutElement.minHeight = (int)spaceSize;
            space.LayoutElement.preferredHeight = (int)spaceSize;
        }

        /// <summary>
        /// Each side's two lines are joined by a newline, and a "|" text sits between the sides.
        /// </summary>
        public void AddTextWithVerticalDivider(string leftTopText, string leftBottomText, string rightTopText, string rightBottomText) =>
            Row(leftTopText + "\n" + leftBottomText, "|", rightTopText + "\n" + rightBottomText);

        public void AddTextWithDivider(string symbol, string text) => Row(symbol, text);

        public (IUITextMesh details, IUITextMesh header) AddTextWithHeader(string header, string details)
        {
            var headerText = AddText(header, FontType.LabelMedium, HorizontalAlignment.Left, VerticalAlignment.Middle, FontColor.Limestone);
            // The header is created first so it sits above the details, but the tuple returns the
            // details first.
            return (AddText(details, FontType.LabelSmall, HorizontalAlignment.Left), headerText);
        }

        public void AddLabelWithImage(string text, InputType type) => AddText(type.GetTagForCurrentInputMode() + " " + text);
        /// <summary>
        /// Image passes _iconParent as the explicit parent, so this icon skips the parent stack
        /// unless no icon parent is set.
        /// </summary>
        public void AddFrameTopHex(Sprite icon) => Image(icon, 0, _iconParent);
        public void AddFrameTopCircle(Sprite icon) => Image(icon, 0, _iconParent);

        public void AddSpellHeader(string header, string subHeader)
        {
            AddText(header, FontType.TitleSmall);
            AddText(subHeader);
        }

        public void AddTextLeftRight(string leftText, string rightText) => Row(leftText, rightText);

        public IUITextMesh AddSingleTextWithBackground(string text)
        {
            IUITextMesh mesh = null;
            // The mesh is assigned inside the callback and returned after the background has been
            // popped.
            Background(Color.black, () => mesh = AddText(text));
            return mesh;
        }

        public void AddEntry(Sprite icon, string text, string value, bool showBackground)
        {
            // The icon keeps its native size because AddImage passes a maxSize of 0.
            System.Action entry = () =>
            {
                BeginHorizontal();
                AddImage(icon);
                AddText(text, FontType.LabelSmall, HorizontalAlignment.Left);
                AddText(value, FontType.LabelSmall, HorizontalAlignment.Right);
                EndHorizontal();
            };
            if (showBackground)
            {
                Background(Color.black, entry);
            }
            else
            {
                entry();
            }
        }

        /// <summary>
        /// A sprite-less image tinted with the colour, placed under the current parent.
        /// </summary>
        public void AddBottomFade(Color color) => Image(null, 0, null).SpriteColor = color;

        public void AddLabelsWithInputTypes(string inputLabel, InputType inputType, string secondaryInputLabel = null,
            InputType secondaryInputType = default, string thirdInputLabel = null, InputType thirdInputType = default,
            bool addSpaceIfDrawn = true, int? separatorSpaces = null)
        {
            var parts = new List<string>();
            // A pair is drawn when its label is non-null or its type is not default. A null label
            // gives just the tag, because Trim removes the trailing space.
            foreach (var (label, type) in new[] { (inputLabel, inputType), (secondaryInputLabel, secondaryInputType), (thirdInputLabel, thirdInputType) })
            {
                if (label != null || type != default)
                {
                    parts.Add((type.GetTagForCurrentInputMode() + " " + label).Trim());
                }
            }
            // When no pair qualifies, neither the text nor the trailing space is added.
            if (parts.Count == 0)
            {
                return;
            }
            // Parts are separated by separatorSpaces spaces, or one space by default; a negative
            // count makes the string constructor throw.
            AddText(string.Join(new string(' ', separatorSpaces ?? 1), parts));
            if (addSpaceIfDrawn)
            {
                AddSpace(DetailsEmptySpace.DetailsSpaceSize.Small);
            }
        }

        public float CalculateTextContentWidth()
        {
            // Gives 0 when no text has been added since the last Clear; otherwise it gives the
            // widest text's bounds.
            var width = 0f;
            foreach (var text in _texts)
            {
                width = Mathf.Max(width, text.TextBounds.size.x);
            }
            return width;
        }
    }
}
