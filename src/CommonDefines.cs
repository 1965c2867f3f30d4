/*
 * Constants shared by the PIN popup: the eventType strings that PinPopupView writes into its
 * callback JSON, and the unit sizes of the popup and its PIN line.
 */
namespace Tizen.TV.Service.PinPopup
{
    public static class CommonDefines
    {
        public const string NAME_POPUP_PIN = "PinPopup";

        public static readonly string PinPopupPluginVersion = "3.22.09230";
        public const string EVENT_PIN_POPUP_HIDDEN = "event_pin_popup_hidden";
        public const string EVENT_PIN_POPUP_SHOWN = "event_pin_popup_shown";
        public const string EVENT_PIN_POPUP_BUTTON_FOCUS_CHANGED = "event_pin_popup_button_focus_changed";
        public const string EVENT_PIN_POPUP_BUTTON_CLICKED = "event_pin_popup_button_clicked";
        public const string EVENT_PIN_POPUP_PINS_CORRECT = "event_pin_popup_pins_correct";
        public const string EVENT_PIN_POPUP_PINS_INCORRECT_TRY_AGAIN = "event_pin_popup_pins_incorrect_try_again";

        public static readonly int PIN_POPUP_W = 121;
        public static readonly int PIN_POPUP_H = 65;
        public static readonly int PIN_POPUP_PIN1LINE_W = 109;
        /// <summary>
        /// CreatePin uses this height when a system PIN is stored, and 15 less (19) when none is
        /// stored.
        /// </summary>
        public static readonly int PIN_POPUP_PIN1LINE_H = 34;


    }
}
