/*
 * Drives the system popup service inside a booted GameHost and checks what the shared SystemPopup
 * view and its canvas show and return. The helpers find children of the view by name, read their
 * TextMeshPro text, click a Button through a synthetic pointer event, and press a key by queuing
 * Input System state and running host frames. Each test creates and disposes its own host. Popups
 * in one test reuse the same view one after another, and a popup asked for while another is open
 * completes at once without success.
 */
using Bitwave.Platform;
using Fennelia.Utilities;
using Host;
using SongsOfConquest.Client;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class PopupTests : BootTest
    {
        /// <summary>
        /// The resolved ISystemPopup is cast to the concrete SystemPopup so the tests can walk its
        /// transform; the cast throws if the container binds another type.
        /// </summary>
        private static SystemPopup View(GameHost host) => (SystemPopup)host.Resolve<ISystemPopup>();

        /// <summary>
        /// Transform.Find takes a path relative to the view. The true argument lets an inactive
        /// TMP_Text be found, and a missing child ends in a NullReferenceException.
        /// </summary>
        private static string Text(Component view, string child) =>
            view.transform.Find(child).GetComponentInChildren<TMP_Text>(true).text;

        /// <summary>
        /// With no child name, the Button on the component's own object is clicked, which is how
        /// the blocker is hit. OnPointerClick is invoked directly, so no raycast or pointer
        /// position is involved.
        /// </summary>
        private static void Click(Component view, string child = null) =>
            (child == null ? view.transform : view.transform.Find(child)).GetComponent<Button>()
                .OnPointerClick(new PointerEventData(EventSystem.current));

        /// <summary>
        /// The key is held down across two frames, then released and one more frame runs, so both
        /// the down and up changes pass through the host's update before the test reads the popup's
        /// result.
        /// </summary>
        private static void Press(GameHost host, Key key)
        {
            InputSystem.QueueDeltaStateEvent(Keyboard.current[key], 1f);
            host.RunFrames(2);
            InputSystem.QueueDeltaStateEvent(Keyboard.current[key], 0f);
            host.RunFrames(1);
        }

        [Fact]
        public void SystemPopups_ShowTheirTextsAndAnswerFromButtonsAndBlocker()
        {
            using (var host = new GameHost())
            {
                var popups = host.Resolve<ISystemPopups>();
                var view = View(host);
                var canvas = (Component)host.Resolve<ISystemPopupCanvas>();
                // The canvas stays inactive until a popup is shown, and the checks after each
                // answer confirm it is switched off again.
                Assert.False(canvas.gameObject.activeSelf);

                var question = popups.AskQuestion("Quit", "Really quit?", "Yes", "No", -1);
                Assert.True(canvas.gameObject.activeSelf);
                Assert.True(view.gameObject.activeSelf);
                Assert.Equal("Quit", Text(view, "Header"));
                Assert.Equal("Really quit?", Text(view, "Message"));
                Assert.Equal("Yes", Text(view, "ConfirmButton"));
                Assert.Equal("No", Text(view, "CancelButton"));
                // The second request is not queued behind the open question: its task is already
                // complete with Success false, so Result can be read without running frames.
                Assert.False(popups.ShowMessage("Another", "OK").Result.Success);
                Click(view, "ConfirmButton");
                // The click completes the question synchronously, so its Result is ready here
                // without running any frames.
                Assert.True(question.Result.Success);
                Assert.False(canvas.gameObject.activeSelf);

                var input = popups.AskForInput("Name", "Your name?", "OK", "Cancel", "Aldric");
                Assert.Equal("Aldric", view.transform.Find("InputField").GetComponent<TMP_InputField>().text);
                view.transform.Find("InputField").GetComponent<TMP_InputField>().text = "Brenna";
                Click(view, "CancelButton");
                Assert.False(input.Result.Success);
                // A cancelled input still returns what the field holds at that moment, here the
                // edited "Brenna", together with Success false.
                Assert.Equal("Brenna", input.Result.Value);

                var message = popups.ShowMessage("Saved", "OK");
                // A message has a single button, so the cancel button is hidden.
                Assert.False(view.transform.Find("CancelButton").gameObject.activeSelf);
                // Clicking the blocker behind the popup ends it like a cancel: the task is
                // complete at once with Success false.
                Click((Component)host.Resolve<ISystemPopupBlocker>());
                Assert.True(message.IsCompleted);
                Assert.False(message.Result.Success);

                // The EULA popup is a separate view on the same canvas, and its task yields a
                // plain bool instead of a result with Success.
                var eula = popups.AcceptEULA();
                Assert.True(canvas.gameObject.activeSelf);
                Click((Component)host.Resolve<IEULAPopup>(), "AcceptButton");
                Assert.True(eula.Result);
                Assert.False(canvas.gameObject.activeSelf);
            }
        }

        [Fact]
        public void SystemPopups_AnswerFromInputActionsAndTimeout()
        {
            using (var host = new GameHost())
            {
                var popups = host.Resolve<ISystemPopups>();
                host.RunFrames(1);

                var message = popups.ShowMessage("Header", "Text", "OK");
                // Enter answers the message the way the confirm button would.
                Press(host, Key.Enter);
                Assert.True(message.Result.Success);

                var question = popups.AskQuestion("Header", "Text", "Yes", "No", -1);
                // Escape answers the question the way the cancel button would.
                Press(host, Key.Escape);
                Assert.False(question.Result.Success);

                // The last argument of 0.5 makes this question end on its own, unlike the -1
                // questions above, which are answered by input.
                var timed = popups.AskQuestion("Header", "Text", "Yes", "No", 0.5f);
                host.RunFrames(5);
                Assert.False(timed.IsCompleted);
                // After 5 frames the question is still open, and within 60 more it ends unanswered
                // with Success false. This depends on 65 host frames covering more than 0.5
                // seconds of game time.
                host.RunFrames(60);
                Assert.False(timed.Result.Success);
            }
        }

        [Fact]
        public void SystemPopups_PlatformErrorsShowTheirLocalizedText()
        {
            using (var host = new GameHost())
            {
                var popups = host.Resolve<ISystemPopups>();
                var view = View(host);

                // A platform error code is turned into the localized header "Error", a message for
                // that code and a single OK button.
                popups.ShowPlatformErrorException(new PlatformErrorException(FileSystemErrorCode.BAD_SAVE_CONTENT));
                Assert.Equal("Error", Text(view, "Header"));
                Assert.Equal("The file is corrupt.", Text(view, "Message"));
                Assert.Equal("OK", Text(view, "ConfirmButton"));
                // The first error is closed before the next is shown, so the view is free again.
                Click(view, "ConfirmButton");

                popups.ShowPlatformErrorException(new PlatformErrorException(FileSystemErrorCode.UnauthorizedAccessException));
                // For this code only the generic prefix is checked; the rest of the message is not
                // fixed by this test.
                Assert.StartsWith("An error occurred: ", Text(view, "Message"));
            }
        }
    }
}
