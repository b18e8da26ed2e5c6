/*
 * Runs an in-game log overlay that collects entries from the Log class's events and from Unity's
 * own log stream. It keeps the most recent 25 entries and redraws the whole text each time,
 * filtered by per-category toggles stored in PlayerPrefs. While the window is closed it shows a
 * badge counting unseen visible entries. It also creates and destroys UI buttons for debug actions
 * registered through Log, including a built-in one that logs app and build information. Event
 * subscriptions made in Awake and OnEnable are undone in OnDestroy and OnDisable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace SongsOfConquest
{
    public class LogBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Caps both the stored entries and the number shown on the badge.
        /// </summary>
        private const int Max_Entries = 25;
        /// <summary>
        /// Suffix of the PlayerPrefs key that remembers whether the window is maximized; the full
        /// key is "VisualLog.IsMaximized".
        /// </summary>
        private const string ID_Maximized = "IsMaximized";
        [SerializeField] private Button _debugButtonPrefab;
        [SerializeField] private RectTransform _logButton;
        [SerializeField] private RectTransform _logWindow;
        [SerializeField] private Text _logText;
        [SerializeField] private ScrollRect _scrollRect;
        [SerializeField] private LayoutElement _contentLayoutElement;
        [SerializeField] private RectTransform _badge;
        [SerializeField] private Text _badgeText;
        [SerializeField] private Image _sizeButton;
        [SerializeField] private Sprite _maximizeSprite;
        [SerializeField] private Sprite _minimizeSprite;
        [SerializeField] private Image _categoryGameplay;
        [SerializeField] private Image _categoryInfo;
        private List<Log.Entry> _logEntries;
        /// <summary>
        /// Unseen-entry count; the UI is refreshed only in Update when _updateBadge is set.
        /// </summary>
        private int _badgeCount;
        private bool _isOpen;
        private bool _updateBadge;
        /// <summary>
        /// _logEntries must exist before the subscriptions and before UpdateLog, because RedrawText
        /// iterates it. The prefab is hidden because it serves as a template, and its clones are
        /// parented beside it.
        /// </summary>
        private void Awake()
        {
            _logText.text = "";
            _logEntries = new List<Log.Entry>();
            Log.OnLog += HandleNewLog;
            Log.OnDebugButtonAdded += HandleButtonAdded;
            Log.OnDebugButtonRemoved += HandleButtonRemoved;
            Log.OnClear += ClearLog;
            SetBadge(0);
            UpdateLog();
            _debugButtonPrefab.gameObject.SetActive(false);
            CreateSysInfoButton();
        }
        /// <summary>
        /// Badge changes are applied at most once per frame. The displayed count is capped, so 30
        /// unseen entries show as 25.
        /// </summary>
        private void Update()
        {
            if (!_updateBadge) return;
            _updateBadge = false;
            _badgeText.text = Mathf.Min(_badgeCount, Max_Entries).ToString();
            _badge.gameObject.SetActive(_badgeCount > 0);
        }
        private void CreateSysInfoButton()
        {
            Log.AddDebugButton("SysInfo", LogSystemInformationText);
        }
        /// <summary>
        /// Builds one multi-line rich-text message with bold labels and yellow values, and logs it
        /// as a single Debug entry.
        /// </summary>
        private void LogSystemInformationText()
        {
            var sb = new System.Text.StringBuilder();
            sb.Append("App Info".Bold());
            sb.Append("\n");
            sb.Append("\tName: ".Bold() + SystemInfo.AppName.Yellow());
            sb.Append("\n");
            sb.Append("\tBundleId: ".Bold() + SystemInfo.BundleID.Yellow());
            sb.Append("\n");
            sb.Append("\tVersion: ".Bold() + SystemInfo.Version.Yellow());
            sb.Append("\n");
            sb.Append("\tDevice Language: ".Bold() + SystemInfo.DeviceLanguage.Yellow());
            sb.Append("\n");
            sb.Append("\tPlatform: ".Bold() + SystemInfo.Platform.Yellow());
            sb.Append("\n");
            sb.Append("\tTarget FPS: ".Bold() + SystemInfo.TargetFramerate.ToString().Yellow());
            sb.Append("\n");
            sb.Append("\n");
            sb.Append("Build Info".Bold());
            sb.Append("\n");
            sb.Append("\tBranch: ".Bold() + SystemInfo.CloudBuildInfo.gitBranch.Yellow());
            sb.Append("\n");
            sb.Append("\tSHA1: ".Bold() + SystemInfo.CloudBuildInfo.gitHash.Yellow());
            sb.Append("\n");
            sb.Append("\tUnity Version: ".Bold() + SystemInfo.CloudBuildInfo.unityVersion.Yellow());
            sb.Append("\n");
            sb.Append("\tBuild Config: ".Bold() + SystemInfo.CloudBuildInfo.buildConfig.Yellow());
            sb.Append("\n");
            sb.Append("\tBuild Number: ".Bold() + SystemInfo.CloudBuildInfo.buildNumber.ToString().Yellow());
            sb.Append("\n");
            sb.Append("\tPlatform: ".Bold() + SystemInfo.CloudBuildInfo.platform.ToString().Yellow());
            sb.Append("\n");
            Log.Debug(sb.ToString());
        }
        /// <summary>
        /// Values are stored as the strings "True" or "False" under "VisualLog." plus the id.
        /// bool.Parse throws if a stored string is anything else.
        /// </summary>
        private bool GetBoolValue(string id, bool defaultValue)
        {
            return bool.Parse(PlayerPrefs.GetString("VisualLog." + id, defaultValue.ToString()));
        }
        /// <summary>
        /// Every toggle persists its value and then refreshes the window layout, the category
        /// buttons and the text.
        /// </summary>
        private void SetBoolValue(string id, bool value)
        {
            PlayerPrefs.SetString("VisualLog." + id, value.ToString());
            UpdateLog();
        }
        public void Open()
        {
            _isOpen = true;
            UpdateLog();
        }
        public void Close()
        {
            _isOpen = false;
            UpdateLog();
        }
        public void ToggleMaximize()
        {
            SetBoolValue(ID_Maximized, !GetBoolValue(ID_Maximized, false));
        }
        /// <summary>
        /// Gameplay defaults to shown and Info to hidden. These defaults must match those used in
        /// UpdateLog and ShouldDrawCategory, or the button tint and the filtering will disagree.
        /// </summary>
        public void ToggleGameplayCategory()
        {
            string id = Log.Category.Gameplay.ToString();
            SetBoolValue(id, !GetBoolValue(id, true));
        }
        public void ToggleInfoCategory()
        {
            string id = Log.Category.Info.ToString();
            SetBoolValue(id, !GetBoolValue(id, false));
        }
        /// <summary>
        /// Empties both the stored entries and the displayed text, and resets the badge.
        /// </summary>
        public void ClearLog()
        {
            _logEntries.Clear();
            _logText.text = "";
            _logText.rectTransform.sizeDelta = Vector2.zero;
            RedrawText();
            SetBadge(0);
        }
        private System.Collections.IEnumerator ClearLogCoroutine()
        {
            yield return new WaitForEndOfFrame();
            UpdateLog();
        }
        /// <summary>
        /// Only records the count; Update applies it to the UI.
        /// </summary>
        private void SetBadge(int count)
        {
            _badgeCount = count;
            _updateBadge = true;
        }
        /// <summary>
        /// Shows either the collapsed button or the window. Opening clears the badge. The window is
        /// 768 high when maximized and 256 otherwise, and the content area's minimum height is 64
        /// less, giving 704 or 192.
        /// </summary>
        private void UpdateLog()
        {
            _logButton.gameObject.SetActive(!_isOpen);
            _logWindow.gameObject.SetActive(_isOpen);
            if (_isOpen)
            {
                SetBadge(0);
            }
            bool isMaximized = GetBoolValue(ID_Maximized, false);
            int windowHeight = isMaximized ? 768 : 256;
            _logWindow.sizeDelta = new Vector2(_logWindow.sizeDelta.x, windowHeight);
            _sizeButton.sprite = isMaximized ? _minimizeSprite : _maximizeSprite;
            _contentLayoutElement.minHeight = windowHeight - 64;
            SetButtonActive(_categoryGameplay, GetBoolValue(Log.Category.Gameplay.ToString(), true));
            SetButtonActive(_categoryInfo, GetBoolValue(Log.Category.Info.ToString(), false));
            RedrawText();
        }
        /// <summary>
        /// When the 26th entry arrives, the oldest one is dropped. The badge counts only entries in
        /// currently visible categories, and it stays at 0 while the window is open.
        /// </summary>
        private void HandleNewLog(Log.Entry entry)
        {
            _logEntries.Add(entry);
            if (_logEntries.Count > Max_Entries)
            {
                _logEntries.RemoveAt(0);
            }
            if (ShouldDrawCategory(entry.Category))
            {
                SetBadge(_isOpen ? 0 : _badgeCount + 1);
            }
            RedrawText();
        }
        /// <summary>
        /// Rebuilds the whole text from the stored entries on every call, joining visible entries
        /// with newlines, and starts a new scroll coroutine each time.
        /// </summary>
        private void RedrawText()
        {
            _logText.text = "";
            for (int i = 0; i < _logEntries.Count; i++)
            {
                var entry = _logEntries[i];
                if (ShouldDrawCategory(entry.Category))
                {
                    var color = GetCategoryColor(entry.Category);
                    string coloredString = entry.Message.Color(color);
                    _logText.text = _logText.text == "" ? coloredString : _logText.text + "\n" + coloredString;
                }
            }
            StartCoroutine(ScrollToBottom());
        }
        /// <summary>
        /// Waits until the end of the frame so that layout has resized for the new text; a
        /// normalized position of 0 is the bottom.
        /// </summary>
        private System.Collections.IEnumerator ScrollToBottom()
        {
            yield return new WaitForEndOfFrame();
            _scrollRect.verticalNormalizedPosition = 0;
            _scrollRect.StopMovement();
        }
        /// <summary>
        /// Warning and Debug entries are always shown. Other categories use their stored toggle,
        /// defaulting to shown only for Gameplay, so Info is hidden until toggled.
        /// </summary>
        private bool ShouldDrawCategory(Log.Category category)
        {
            if (category == Log.Category.Warning || category == Log.Category.Debug)
                return true;
            string id = category.ToString();
            bool defaultValue = category == Log.Category.Gameplay;
            return GetBoolValue(id, defaultValue);
        }
        private Color GetCategoryColor(Log.Category category)
        {
            if (category == Log.Category.Warning)
                return Color.red;
            return Color.white;
        }
        /// <summary>
        /// A category button is tinted white when its category is shown and grey when it is hidden.
        /// </summary>
        private void SetButtonActive(Image image, bool active)
        {
            image.color = active ? Color.white : Color.grey;
        }
        /// <summary>
        /// The clone is placed under the template's parent and activated. Adding the same
        /// DebugButton twice makes Dictionary.Add throw.
        /// </summary>
        private void HandleButtonAdded(string text, Log.DebugButton debugButton)
        {
            var instance = Instantiate(_debugButtonPrefab).GetComponent<Button>();
            instance.transform.SetParent(_debugButtonPrefab.transform.parent);
            instance.transform.localScale = Vector3.one;
            instance.gameObject.SetActive(true);
            instance.GetComponentInChildren<Text>().text = text;
            var item = new DebugButtonContainer(instance, debugButton);
            _debugButtons.Add(debugButton, item);
        }
        /// <summary>
        /// Removing a DebugButton that was never added throws KeyNotFoundException from the
        /// dictionary lookup.
        /// </summary>
        private void HandleButtonRemoved(Log.DebugButton debugButton)
        {
            _debugButtons[debugButton].Destroy();
            _debugButtons.Remove(debugButton);
        }
        /// <summary>
        /// Log's events are detached here, so they stay attached while the object is disabled, and
        /// every created button is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            Log.OnLog -= HandleNewLog;
            Log.OnDebugButtonAdded -= HandleButtonAdded;
            Log.OnDebugButtonRemoved -= HandleButtonRemoved;
            Log.OnClear -= ClearLog;
            foreach (var kvp in _debugButtons)
            {
                kvp.Value.Destroy();
            }
            _debugButtons.Clear();
        }
        /// <summary>
        /// Unity's log stream is followed only while the component is enabled.
        /// </summary>
        private void OnEnable()
        {
            Application.logMessageReceived += HandleLog;
        }
        private void OnDisable()
        {
            Application.logMessageReceived -= HandleLog;
        }
        /// <summary>
        /// Errors, asserts, exceptions and warnings are forwarded as Log warnings with their stack
        /// trace appended; all other types are forwarded as Info without one.
        /// </summary>
        private void HandleLog(string logString, string stackTrace, LogType type)
        {
            if (type == LogType.Error || type == LogType.Assert || type == LogType.Exception || type == LogType.Warning)
            {
                Log.Warning(logString + "\n" + stackTrace);
            }
            else
            {
                Log.Info(logString);
            }
        }

        /// <summary>
        /// Maps each registered DebugButton to its UI clone so that it can be found again on
        /// removal.
        /// </summary>
        private Dictionary<Log.DebugButton, DebugButtonContainer> _debugButtons = new Dictionary<Log.DebugButton, DebugButtonContainer>();
        /// <summary>
        /// Ties one instantiated Button to its DebugButton: clicks invoke the callback, and Destroy
        /// detaches the listeners and destroys the button's GameObject.
        /// </summary>
        public class DebugButtonContainer
        {
            private Button _button;
            private Log.DebugButton _debugButton;
            public DebugButtonContainer(Button button, Log.DebugButton debugButton)
            {
                _button = button;
                _debugButton = debugButton;
                _button.onClick.AddListener(() => _debugButton.Callback());
            }
            public void Destroy()
            {
                _button.onClick.RemoveAllListeners();
                UnityEngine.Object.Destroy(_button.gameObject);
            }
        }
    }
}
