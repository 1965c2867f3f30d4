/*
 * Shows a bottom popup with a four-digit PIN entry line on a parent view, checks the entered PIN
 * and reports each step to a host callback as JSON whose "eventType" comes from CommonDefines.
 * Init must run first to store the parent view and callback. Show then parses its JSON parameters,
 * builds the popup once, adds it to the parent, focuses the PIN line and starts an optional
 * auto-hide timer. Digit input and button focus changes restart that timer, and a full PIN is
 * judged after a 500 ms delay. HidePopup tears everything down and clears the stored parent and
 * callback.
 */
using System;
using Tizen.NUI.BaseComponents;
using Tizen.NUI;
using Tizen.TV.FLUX;
using Tizen.TV.FLUX.Component;
using Tizen.TV.Service.SAFSdk;
using Tizen.TV.Service.SAFCommonPluginLog;
using Tizen.TV.System;
using Newtonsoft.Json.Linq;

namespace Tizen.TV.Service.PinPopup
{
    public class PinPopupView
    {
        private PopupBottom popup = null;
        private Pin1Line pinLine = null;
        private Layout bgView;
        UIPlugInEventHandler PopupCallBack = null;
        private string callerName = "";
        /// <summary>
        /// Auto-hide timer, restarted on activity; it is null while no timeout is running.
        /// </summary>
        private Timer timer = null;
        /// <summary>
        /// One-shot 500 ms timer that delays reporting the result of the PIN check.
        /// </summary>
        private Timer delayTimer = null;
        /// <summary>
        /// PinPopupPlugin sends its calls to this single shared instance, so every plugin object
        /// shares one popup and one set of state.
        /// </summary>
        public static PinPopupView Instance = new PinPopupView();

        private string popupType = "";
        private string title = "";
        private string message = "";
        private string buttonText = "";
        private string pinCode = "";
        /// <summary>
        /// Auto-hide timeout in milliseconds, taken from the "timer" key; 0 means the popup never
        /// hides itself.
        /// </summary>
        private uint mSeconds = 0;
        /// <summary>
        /// Result of the last full PIN comparison, read later by DelayTimerTick.
        /// </summary>
        private bool isCorrect = false;

        public void Init(FluxView parentView, string callerID, UIPlugInEventHandler callback = null)
        {
            PluginLogger.I("PinPopupPluginVersion is " + CommonDefines.PinPopupPluginVersion);
            bgView = (Layout)parentView;
            callerName = callerID;
            PopupCallBack = callback;
        }

        public void Show(object viewinfo)
        {
            PluginLogger.I(" ");
            // A null argument changes nothing: no popup is built and no shown event is sent.
            if (viewinfo == null)
            {
                PluginLogger.I(" ");
                return;
            }

            SetParams(viewinfo);
            // CreatePopup returns early when a popup already exists, so a repeated Show keeps that
            // popup's title and button text while the stored fields take the new values.
            CreatePopup();
            if (bgView != null && popup != null)
            {
                bgView.Add(popup);
                // Removing the handler before adding it keeps exactly one subscription when Show
                // runs again without a hide in between.
                bgView.KeyEvent -= KeyEventHandler;
                bgView.KeyEvent += KeyEventHandler;
                bgView.UpdateLayout();
            }
            if (pinLine != null)
            {
                // Focus goes to the PIN line so that remote key presses enter digits right away.
                FocusManager.Instance.SetCurrentFocusView(pinLine);
            }

            StartTimer(mSeconds);

            // The shown event echoes the parsed parameters and is sent even when no parent view
            // was set and nothing was added.
            JObject jsonStr = new JObject();
            jsonStr["popupType"] = popupType;
            jsonStr["eventType"] = CommonDefines.EVENT_PIN_POPUP_SHOWN;
            jsonStr["title"] = title;
            jsonStr["message"] = message;
            jsonStr["buttonText"] = buttonText;
            PopupCallBack?.Invoke(null, jsonStr);
        }

        private void SetParams(object mdata)
        {
            PluginLogger.I(" ");
            if (mdata == null)
            {
                return;
            }
            // Resetting first stops a key that is missing from this call from keeping a value from
            // an earlier Show. Missing text keys come out as null and a missing timer as 0.
            InitParams();
            // Throws if the string form of the data is not a JSON object.
            JObject msgObj = JObject.Parse(mdata.ToString());
            // The logged copy drops pinCode so the expected PIN never reaches the log.
            JObject logObj = (JObject)msgObj.DeepClone();
            logObj.Remove("pinCode");
            PluginLogger.I("data:" + logObj);
            popupType = msgObj["popupType"]?.ToString();
            title = msgObj["title"]?.ToString();
            message = msgObj["message"]?.ToString();
            buttonText = msgObj["buttonText"]?.ToString();
            if (msgObj["pinCode"] != null)
            {
                pinCode = msgObj["pinCode"].ToString();
            }
            else
            {
                // Without an explicit pinCode, the expected PIN is the one stored in the system
                // setting.
                pinCode = Vconf.GetString("db/menu/system/change_pin");
            }
            if (msgObj["timer"] != null)
            {
                // The explicit cast throws for non-numeric values.
                mSeconds = (uint)msgObj["timer"];
            }
            PluginLogger.I("popupType = " + popupType + " ,title = " + title + " , message = " + message + ", buttonText = " + buttonText
                + ", timer(ms) = " + mSeconds);
        }
        private void CreatePopup()
        {
            PluginLogger.I(" ");
            if (popup != null)
            {
                return;
            }
            popup = new PopupBottom("P_PopupBasicBottom_01");
            popup.Name = "PinPopup";
            popup.ButtonCount = 1;
            popup.SetButtonText(0, buttonText);
            popup.TitleText = title;
            popup.ButtonEvent += ButtonEventHandler;
            popup.UnitSize = new UnitSize(CommonDefines.PIN_POPUP_W, CommonDefines.PIN_POPUP_H);
            CreatePin();
            popup.UpdateLayout();
        }

        private void CreatePin()
        {
            if (pinLine != null)
            {
                return;
            }
            // Builds a PIN line with four cells.
            pinLine = new Pin1Line("C_PIN1Line_01", 4);
            string systemPin = Vconf.GetString("db/menu/system/change_pin");
            // The line height is 34 if a system PIN is stored, otherwise 19.
            if (!string.IsNullOrEmpty(systemPin))
            {
                pinLine.UnitSize = new UnitSize(CommonDefines.PIN_POPUP_PIN1LINE_W, CommonDefines.PIN_POPUP_PIN1LINE_H);
            }
            else
            {
                pinLine.UnitSize = new UnitSize(CommonDefines.PIN_POPUP_PIN1LINE_W, CommonDefines.PIN_POPUP_PIN1LINE_H - 15);
            }
            pinLine.ParentOrigin = ParentOrigin.Center;
            pinLine.PivotPoint = PivotPoint.Center;
            pinLine.PositionUsesPivotPoint = true;
            pinLine.Focusable = true;
            pinLine.PinInputEvent += OnPinInputEvent;
            pinLine.MessageText = message;
            pinLine.UpdateLayout();
            // The line goes into the popup's custom area; CreatePopup has already assigned popup
            // at this point.
            popup?.AddToCustom(pinLine);
            PluginLogger.I("MessageText= " + pinLine.MessageText);
        }

        private void OnPinInputEvent(object sender, int index)
        {
            PluginLogger.I(" index " + index);
            // Every digit entered restarts the auto-hide countdown.
            StartTimer(mSeconds);
            string[] digits = { "", "", "", "" };
            // Only index 4 triggers a check; earlier indices just restart the timer.
            if (index == 4)
            {
                int[] pins = (sender as PinBase)?.GetInputtedPins();
                // If the sender is not a PinBase or does not return exactly four pins, the digits
                // stay empty and inCode is "", which matches only an empty pinCode.
                if (pins != null && pins.Length == 4)
                {
                    for (int cnt = 0; cnt < pins.Length; cnt++)
                    {
                        digits[cnt] = pins[cnt].ToString();
                    }
                }
                // For entered pins {1, 2, 3, 4} this gives "1234", which is compared as a string
                // with pinCode.
                string inCode = digits[0] + digits[1] + digits[2] + digits[3];
                PluginLogger.I(" user input password length is = " + inCode.Length);
                if (inCode == pinCode)
                {
                    isCorrect = true;
                }
                else
                {
                    isCorrect = false;
                }
                // The result is kept in isCorrect and reported 500 ms later by DelayTimerTick.
                StartDelayTimer();
            }
        }

        private void ButtonEventHandler(object sender, PopupBase.ButtonEventArgs e)
        {
            PluginLogger.I(" ");
            PopupBase source = sender as PopupBase;
            // ButtonSelected is a focus change: it restarts the timer and reports the index of the
            // focused button.
            if (e.EventType == PopupBase.EventTypes.ButtonSelected)
            {
                PluginLogger.I("source.Name =" + source?.Name + ", FocusButtonIndex =" + e.ButtonIndex);
                StartTimer(mSeconds);
                JObject jsonStr = new JObject();
                jsonStr["popupType"] = popupType;
                jsonStr["eventType"] = CommonDefines.EVENT_PIN_POPUP_BUTTON_FOCUS_CHANGED;
                jsonStr["FocusButtonIndex"] = e.ButtonIndex;
                jsonStr["buttonText"] = buttonText;
                PopupCallBack?.Invoke(null, jsonStr);
            }
            else if (e.EventType == PopupBase.EventTypes.ButtonClicked)
            {
                // A click is only reported. The popup stays open and the timer is not restarted,
                // so the host decides what happens next.
                PluginLogger.I("popupType = " + popupType + " source.Name = " + source?.Name + "FocusButtonIndex = " + e.ButtonIndex);
                JObject jsonStr = new JObject();
                jsonStr["popupType"] = popupType;
                jsonStr["eventType"] = CommonDefines.EVENT_PIN_POPUP_BUTTON_CLICKED;
                jsonStr["FocusButtonIndex"] = e.ButtonIndex;
                PopupCallBack?.Invoke(null, jsonStr);
            }
        }

        private bool KeyEventHandler(object source, View.KeyEventArgs e)
        {
            // Only a key-down of Back or Home is handled: it closes the popup and consumes the
            // key. Any other key returns false so that it propagates.
            if (e.Key.State == NUI.Key.StateType.Down)
            {
                PluginLogger.I("e.Key.KeyPressedName = " + e.Key.KeyPressedName);
                if (e.Key.KeyPressedName.Equals("XF86Back"))
                {
                    HidePopup();
                    return true;
                }
                else if (e.Key.KeyPressedName.Equals("XF86Home"))
                {
                    HidePopup();
                    return true;
                }
            }
            return false;
        }

        public void UpdateText(object viewinfo)
        {
            PluginLogger.I(" ");
            if (popup == null)
            {
                return;
            }
            // Throws on non-JSON data, and only keys that are present change. pinLine exists
            // whenever popup does, because CreatePopup builds both and HidePopup clears both.
            JObject msgObj = JObject.Parse(viewinfo.ToString());
            if (msgObj["message"] != null)
            {
                pinLine.MessageText = (string)msgObj["message"];
            }
            if (msgObj["title"] != null)
            {
                popup.TitleText = (string)msgObj["title"];
            }
        }
        private void InitParams()
        {
            // SetParams calls this before each parse.
            popupType = "";
            title = "";
            message = "";
            buttonText = "";
            pinCode = "";
            mSeconds = 0;
            isCorrect = false;
        }

        private void StartTimer(uint mSeconds)
        {
            PluginLogger.I(" ");
            // Any running timer is discarded first, so at most one auto-hide timer exists; the
            // parameter shadows the field of the same name.
            StopTimer();
            // A value of 0 leaves no timer running, so the popup stays until it is hidden another
            // way.
            if (mSeconds != 0)
            {
                timer = new Timer(mSeconds);
                timer.Tick += TimerTick;
                timer.Start();
            }
        }

        public void StopTimer()
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Tick -= TimerTick;
                timer.Dispose();
                timer = null;
            }

        }

        private bool TimerTick(object source, EventArgs e)
        {
            PluginLogger.I(" ");
            HidePopup();
            // Returning false stops the timer, so it fires only once.
            return false;
        }
        private void StartDelayTimer()
        {
            // Stopping first means a second full entry in quick succession replaces the pending
            // check rather than reporting twice.
            StopDelayTimer();
            PluginLogger.I("CreateDelayTimer! ");
            delayTimer = new Timer(500);
            delayTimer.Tick += DelayTimerTick;
            delayTimer.Start();
        }

        public void StopDelayTimer()
        {
            PluginLogger.I(" ");
            if (delayTimer != null)
            {
                delayTimer.Stop();
                delayTimer.Tick -= DelayTimerTick;
                delayTimer.Dispose();
                delayTimer = null;
            }

        }
        private bool DelayTimerTick(object source, EventArgs e)
        {
            PluginLogger.I(" ");
            // On a match the popup stays open; the host receives the correct-PIN event and decides
            // what to do.
            if (isCorrect)
            {
                PluginLogger.I("passwd is correct");
                JObject tmpInfo = new JObject();
                tmpInfo["eventType"] = CommonDefines.EVENT_PIN_POPUP_PINS_CORRECT;
                PopupCallBack?.Invoke(null, tmpInfo);
            }
            else
            {
                PluginLogger.E("passwd is incorrect");
                // A wrong PIN clears the cells so the user can try again in place.
                pinLine?.ResetPins();
                JObject tmpInfo = new JObject();
                tmpInfo["eventType"] = CommonDefines.EVENT_PIN_POPUP_PINS_INCORRECT_TRY_AGAIN;
                PopupCallBack?.Invoke(null, tmpInfo);
            }
            // Returning false makes this one-shot.
            return false;
        }
        public void HidePopup()
        {
            PluginLogger.I(" ");
            // The PIN line is detached from the popup and disposed before the popup itself.
            if (pinLine != null)
            {
                pinLine.PinInputEvent -= OnPinInputEvent;
                popup?.Remove(pinLine);
                pinLine.Dispose();
                pinLine = null;
            }
            if (popup != null)
            {
                popup.ButtonEvent -= ButtonEventHandler;
                bgView?.Remove(popup);
                popup.Dispose();
                popup = null;
                // The hidden event is sent only when a popup existed. It is sent before
                // PopupCallBack is cleared below, so it still reaches the host.
                JObject jsonStr = new JObject();
                jsonStr["popupType"] = popupType;
                jsonStr["eventType"] = CommonDefines.EVENT_PIN_POPUP_HIDDEN;
                PopupCallBack?.Invoke(null, jsonStr);
            }

            // Clearing the parent, callback and caller means Init must run again before the next
            // Show. Otherwise the popup is built but never added, and no events are delivered.
            if (bgView != null)
            {
                bgView.KeyEvent -= KeyEventHandler;
                bgView = null;
            }
            PopupCallBack = null;
            callerName = "";
            // Both timers are stopped so that no pending tick hides the popup or reports a result
            // after teardown.
            StopTimer();
            StopDelayTimer();
        }
    }
}
