// Stand-in for the maker's TV UI components (Tizen.TV.FLUX): layouts, a bottom popup with buttons
// and a PIN entry line. Nothing is drawn or measured: each prints itself as one line of text.
using System;
using System.Collections.Generic;
using System.Linq;
using Tizen.NUI;
using Tizen.NUI.BaseComponents;
using Tizen.TV.FLUX.Component;

namespace Tizen.TV.FLUX
{
    public class FluxView : View
    {
        public UnitSize UnitSize { get; set; }

        /// <summary>Lays the view out on a real screen; there is none here.</summary>
        public void UpdateLayout()
        {
        }
    }

    public class Layout : FluxView
    {
    }
}

namespace Tizen.TV.FLUX.Component
{
    public class UnitSize
    {
        public UnitSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }
    }

    /// <summary>
    /// Down from the content focuses button 0 (ButtonSelected), Up gives focus back to the
    /// content, and Return on a focused button raises ButtonClicked.
    /// </summary>
    public class PopupBase : FluxView
    {
        public enum EventTypes { ButtonSelected, ButtonClicked }

        public class ButtonEventArgs : EventArgs
        {
            public EventTypes EventType { get; set; }
            public int ButtonIndex { get; set; }
        }

        private string[] buttonTexts = new string[0];
        private int focusedButton = -1;

        public PopupBase()
        {
            KeyEvent += (source, e) =>
            {
                switch (e.Key.KeyPressedName)
                {
                    case "Down" when focusedButton < 0 && ButtonCount > 0:
                        focusedButton = 0;
                        FocusManager.Instance.SetCurrentFocusView(this);
                        ButtonEvent?.Invoke(this, new ButtonEventArgs { EventType = EventTypes.ButtonSelected, ButtonIndex = 0 });
                        return true;
                    case "Up" when focusedButton >= 0:
                        focusedButton = -1;
                        FocusManager.Instance.SetCurrentFocusView(Children.FirstOrDefault(child => child.Focusable));
                        return true;
                    case "Return" when focusedButton >= 0:
                        ButtonEvent?.Invoke(this, new ButtonEventArgs { EventType = EventTypes.ButtonClicked, ButtonIndex = focusedButton });
                        return true;
                }
                return false;
            };
        }

        public event EventHandler<ButtonEventArgs> ButtonEvent;

        public string TitleText { get; set; }

        public int ButtonCount
        {
            get => buttonTexts.Length;
            set => Array.Resize(ref buttonTexts, value);
        }

        public void SetButtonText(int index, string text) => buttonTexts[index] = text;

        public void AddToCustom(View content) => Add(content);

        /// <summary>Prints as: PopupBottom "title" [button] [&gt;focused button&lt;]</summary>
        public override string ToString() => $"{GetType().Name} \"{TitleText}\""
            + string.Concat(buttonTexts.Select((text, i) => i == focusedButton ? $" [>{text}<]" : $" [{text}]"));
    }

    public class PopupBottom : PopupBase
    {
        /// <summary>The style names the look, which this stand-in does not draw.</summary>
        public PopupBottom(string style)
        {
        }
    }

    /// <summary>While focused, a digit key adds that digit, up to the pin count, and raises
    /// PinInputEvent with the count of digits entered so far.</summary>
    public class PinBase : FluxView
    {
        private readonly List<int> pins = new List<int>();
        private readonly int pinCount;

        public PinBase(int pinCount)
        {
            KeyEvent += (source, e) =>
            {
                string name = e.Key.KeyPressedName;
                if (name.Length != 1 || name[0] < '0' || name[0] > '9' || pins.Count == pinCount)
                {
                    return false;
                }
                pins.Add(name[0] - '0');
                PinInputEvent?.Invoke(this, pins.Count);
                return true;
            };
            this.pinCount = pinCount;
        }

        public event EventHandler<int> PinInputEvent;

        public string MessageText { get; set; }

        public int[] GetInputtedPins() => pins.ToArray();

        public void ResetPins() => pins.Clear();

        /// <summary>Prints as: Pin1Line "message" **__ (a star per entered digit).</summary>
        public override string ToString() => $"{GetType().Name} \"{MessageText}\" "
            + new string('*', pins.Count) + new string('_', pinCount - pins.Count);
    }

    public class Pin1Line : PinBase
    {
        /// <summary>The style names the look, which this stand-in does not draw.</summary>
        public Pin1Line(string style, int pinCount) : base(pinCount)
        {
        }
    }
}
