/*
 * Drives the PinPopup plug-in through the UIPlugIn base the way the host does. Each test builds a
 * fresh layout, loads the plug-in by reflection and inits it with a callback that queues every
 * event object, then ends with Hide and removal of any stored PIN folder. Show installs a private
 * main loop as the thread's SynchronizationContext, so toolkit timer ticks queue up there.
 * NextEvent runs that queued work until the callback has delivered an event. Keys go through
 * FocusManager as remote presses, so they reach whatever view the plug-in focused.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Newtonsoft.Json.Linq;
using Tizen.NUI;
using Tizen.TV.FLUX;
using Tizen.TV.FLUX.Component;
using Tizen.TV.Service.SAFSdk;
using Xunit;

namespace Tizen.TV.Service.PinPopup.Tests
{
    /// <summary>
    /// Each test loads the plug-in as the host does and ends with it hidden. They share
    /// PinPopupView.Instance, so they all stay in this one class and run one after another.
    /// </summary>
    public class PinPopupTests : IDisposable
    {
        /// <summary>
        /// The closing brace is left off so each test can append extra keys, by default a pinCode,
        /// before Show closes the object.
        /// </summary>
        private const string Request = "{\"popupType\":\"parental\",\"title\":\"Enter PIN\",\"message\":\"Type your PIN\",\"buttonText\":\"Cancel\"";
        private readonly Layout layout = new Layout();
        private readonly Queue<JObject> events = new Queue<JObject>();
        private readonly MainLoop loop = new MainLoop();
        /// <summary>
        /// A unique temp folder per test instance keeps one test's stored PIN from reaching
        /// another; only StorePin creates it.
        /// </summary>
        private readonly string vconfRoot = Path.Combine(Path.GetTempPath(), "vconf-" + Guid.NewGuid());
        private readonly UIPlugIn plugin = (UIPlugIn)Activator.CreateInstance(Type.GetType("Tizen.TV.Service.PinPopup.PinPopupPlugin, PinPopup"));

        public PinPopupTests()
        {
            // Init runs in the constructor, so every test starts with the plug-in bound to this
            // layout and callback; the cast expects each event to be a JObject.
            plugin.Init(layout, "test", (sender, data) => events.Enqueue((JObject)data));
        }

        public void Dispose()
        {
            // Hide comes first so the shared popup ends hidden before the next test. VCONF_ROOT is
            // cleared because the environment is process-wide.
            plugin.Hide();
            Environment.SetEnvironmentVariable("VCONF_ROOT", null);
            if (Directory.Exists(vconfRoot))
            {
                Directory.Delete(vconfRoot, true);
            }
        }

        /// <summary>
        /// Assert.Single also fails when the layout holds no popup or more than one, for example
        /// one left over by a repeated Show.
        /// </summary>
        private PopupBase Popup => (PopupBase)Assert.Single(layout.Children);

        /// <summary>
        /// AddToCustom adds content as a plain child, so the PIN line must be the popup's only
        /// child.
        /// </summary>
        private PinBase PinLine => (PinBase)Assert.Single(Popup.Children);

        /// <summary>Shows a request with the given extra keys and returns the shown event. Timers
        /// tick on this thread's main loop, as in the host.</summary>
        private JObject Show(string extra = ",\"pinCode\":\"1234\"")
        {
            // Set before Show because the toolkit Timer captures SynchronizationContext.Current in
            // Start; without it, ticks would run on a pool thread alongside the test.
            SynchronizationContext.SetSynchronizationContext(loop);
            plugin.Show(Request + extra + "}");
            return NextEvent();
        }

        /// <summary>Runs the main loop until an event comes.</summary>
        private JObject NextEvent()
        {
            JObject next;
            // An event sent during the call itself is returned without touching the loop;
            // otherwise one posted item runs per pass, and a 5000 ms wait with nothing posted
            // fails the test instead of hanging.
            while (!events.TryDequeue(out next))
            {
                Assert.True(loop.Queue.TryTake(out Action work, 5000), "no event came");
                work();
            }
            return next;
        }

        /// <summary>
        /// Unlike the host's loop, this one exposes its queue, so NextEvent can take work with a
        /// timeout.
        /// </summary>
        private sealed class MainLoop : SynchronizationContext
        {
            public readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();

            public override void Post(SendOrPostCallback work, object state) => Queue.Add(() => work(state));
        }

        private static void Keys(params string[] names)
        {
            foreach (string name in names)
            {
                FocusManager.Instance.FeedKey(name);
            }
        }

        private void StorePin(string pin)
        {
            Directory.CreateDirectory(Path.Combine(vconfRoot, "db/menu/system"));
            // The file sits at the key's path under the root, and the trailing newline is the one
            // Vconf.GetString trims.
            File.WriteAllText(Path.Combine(vconfRoot, "db/menu/system/change_pin"), pin + "\n");
            Environment.SetEnvironmentVariable("VCONF_ROOT", vconfRoot);
        }

        [Fact]
        public void ShowPutsThePopupOnTheParentAndSendsItsTexts()
        {
            JObject shown = Show();

            Assert.Equal("event_pin_popup_shown", (string)shown["eventType"]);
            Assert.Equal("parental", (string)shown["popupType"]);
            Assert.Equal("Enter PIN", (string)shown["title"]);
            Assert.Equal("Type your PIN", (string)shown["message"]);
            Assert.Equal("Cancel", (string)shown["buttonText"]);
            Assert.Equal("Enter PIN", Popup.TitleText);
            Assert.Same(PinLine, FocusManager.Instance.GetCurrentFocusView());
        }

        [Fact]
        public void TheRightPinIsReportedCorrectAfterTheDelay()
        {
            Show();
            Keys("1", "2", "3", "4");

            // No event right after the fourth digit means the verdict is not sent during the key
            // press; it only arrives once NextEvent runs posted timer work.
            Assert.Empty(events);
            Assert.Equal("event_pin_popup_pins_correct", (string)NextEvent()["eventType"]);
        }

        [Fact]
        public void AWrongPinIsReportedAndTheLineEmptied()
        {
            Show();
            Keys("1", "2", "4", "3");

            Assert.Equal("event_pin_popup_pins_incorrect_try_again", (string)NextEvent()["eventType"]);
            Assert.Empty(PinLine.GetInputtedPins());
        }

        [Fact]
        public void WithNoPinCodeTheStoredSystemPinIsChecked()
        {
            StorePin("5678");
            // An empty extra leaves out pinCode, so the entered 5678 can only match the stored
            // PIN.
            Show("");
            Keys("5", "6", "7", "8");

            Assert.Equal("event_pin_popup_pins_correct", (string)NextEvent()["eventType"]);
        }

        [Fact]
        public void SetDataChangesTheShowingTitleAndMessage()
        {
            Show();
            plugin.SetData("{\"title\":\"New title\",\"message\":\"New message\"}");

            Assert.Equal("New title", Popup.TitleText);
            Assert.Equal("New message", PinLine.MessageText);
        }

        [Fact]
        public void DownThenReturnFocusAndClickTheButton()
        {
            Show();
            Keys("Down");
            JObject focused = NextEvent();
            Keys("Return");
            JObject clicked = NextEvent();

            Assert.Equal("event_pin_popup_button_focus_changed", (string)focused["eventType"]);
            Assert.Equal(0, (int)focused["FocusButtonIndex"]);
            Assert.Equal("Cancel", (string)focused["buttonText"]);
            Assert.Equal("event_pin_popup_button_clicked", (string)clicked["eventType"]);
            Assert.Equal(0, (int)clicked["FocusButtonIndex"]);
        }

        [Theory]
        [InlineData("XF86Back")]
        [InlineData("XF86Home")]
        public void BackAndHomeHideThePopupAndOtherKeysPassOn(string key)
        {
            Show();
            // After two Shows, a single key is still expected to leave the layout empty below.
            Show();

            // Red finds no handler along the focus chain, so FeedKey returns false and the popup
            // stays.
            Assert.False(FocusManager.Instance.FeedKey("Red"));
            Assert.True(FocusManager.Instance.FeedKey(key));
            Assert.Equal("event_pin_popup_hidden", (string)NextEvent()["eventType"]);
            Assert.Empty(layout.Children);
            // Focus is put back on the bare layout by hand; it has no key handler, so false shows
            // nothing is left listening for Back or Home.
            FocusManager.Instance.SetCurrentFocusView(layout);
            Assert.False(FocusManager.Instance.FeedKey(key));
        }

        [Fact]
        public void TheTimerHidesThePopupWhenNoKeyComes()
        {
            // With no key pressed, NextEvent keeps running ticks of the 300 ms timer until the
            // hidden event comes.
            Show(",\"pinCode\":\"1234\",\"timer\":300");

            Assert.Equal("event_pin_popup_hidden", (string)NextEvent()["eventType"]);
            Assert.Empty(layout.Children);
        }

        [Fact]
        public void AfterHideNoEventReachesTheOldCallbackUntilInit()
        {
            Show();
            plugin.Hide();
            Assert.Equal("event_pin_popup_hidden", (string)NextEvent()["eventType"]);

            // After Hide, a Show without a fresh Init must neither add a popup nor call the old
            // callback.
            plugin.Show(Request + "}");
            Assert.Empty(events);
            Assert.Empty(layout.Children);
            plugin.Init(layout, "test", (sender, data) => events.Enqueue((JObject)data));
            Assert.Equal("event_pin_popup_shown", (string)Show()["eventType"]);
        }

        [Fact]
        public void ShowNullShowsNothingAndSendsNothing()
        {
            plugin.Show(null);

            Assert.Empty(layout.Children);
            Assert.Empty(events);
        }

        [Fact]
        public void SetDataChangesNothingWithoutAPopupAndKeepsTheTextOfAKeyItLacks()
        {
            plugin.SetData("{\"title\":\"Too early\"}");
            Assert.Empty(layout.Children);
            Show();
            plugin.SetData("{\"title\":\"New title\"}");

            Assert.Equal("New title", Popup.TitleText);
            Assert.Equal("Type your PIN", PinLine.MessageText);
        }

        [Theory]
        [InlineData("1234", 34)]
        [InlineData(null, 19)]
        public void ThePinLineIsTallerWhenASystemPinIsStored(string storedPin, int height)
        {
            if (storedPin != null)
            {
                StorePin(storedPin);
            }
            Show();

            Assert.Equal(109, PinLine.UnitSize.Width);
            Assert.Equal(height, PinLine.UnitSize.Height);
        }
    }
}
