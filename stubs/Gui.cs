/*
 * Stand-in for the game's GUI system (Vintagestory.API.Client): dialogs, bounds, fonts and a
 * composer that keeps its elements in order with their keys, bounds, texts, values and handlers.
 * Nothing is drawn; the Click and Drag methods act as the mouse on an element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vintagestory.API.Common;

namespace Vintagestory.API.Client
{
    public interface IGuiAPI
    {
        GuiComposer CreateCompo(string dialogName, ElementBounds bounds);
        List<GuiDialog> OpenedGuis { get; }
    }

    public abstract class GuiDialog
    {
        protected ICoreClientAPI capi;

        public GuiDialog(ICoreClientAPI capi) { this.capi = capi; }

        public abstract string ToggleKeyCombinationCode { get; }
        public GuiComposer SingleComposer { get; set; }

        /// <summary>Opens the dialog when closed, closes it when open.</summary>
        public bool Toggle()
        {
            if (capi.Gui.OpenedGuis.Contains(this)) return TryClose();
            capi.Gui.OpenedGuis.Add(this);
            return true;
        }

        public bool TryClose()
        {
            if (!capi.Gui.OpenedGuis.Remove(this)) return false;
            OnGuiClosed();
            return true;
        }

        public virtual void OnGuiClosed() { }
    }

    public enum ElementSizing { Fixed, Percentual, FitToChildren }
    public enum EnumDialogArea { None, CenterMiddle }
    public enum EnumButtonStyle { Normal }

    public class ElementBounds
    {
        public double fixedX, fixedY, fixedWidth, fixedHeight;
        public ElementSizing BothSizing;

        /// <summary>A new bounds filling its parent at each read.</summary>
        public static ElementBounds Fill => new() { fixedWidth = 1, fixedHeight = 1, BothSizing = ElementSizing.Percentual };

        public static ElementBounds Fixed(double x, double y, double width, double height) =>
            new() { fixedX = x, fixedY = y, fixedWidth = width, fixedHeight = height };

        /// <summary>
        /// WithFixedPadding and WithAlignment ignore their argument in this stub and return the
        /// bounds unchanged, unlike the game, where they set the padding and the dialog alignment;
        /// the bounds a test reads therefore carry neither.
        /// </summary>
        public ElementBounds WithFixedPadding(double padding) => this;
        public ElementBounds WithAlignment(EnumDialogArea area) => this;

        public override string ToString() => $"{fixedX},{fixedY} {fixedWidth}x{fixedHeight} {BothSizing}";
    }

    public static class ElementStdBounds
    {
        public static ElementBounds AutosizedMainDialog => new() { BothSizing = ElementSizing.FitToChildren };
    }

    public static class GuiStyle { public static double ElementToDialogPadding = 20; }

    public class GuiTab { public string Name; public int DataInt; }

    public class CairoFont
    {
        public static CairoFont WhiteSmallText() => new();
        /// <summary>
        /// WithColor ignores the color here, while the game's font takes it as its color.
        /// </summary>
        public CairoFont WithColor(double[] color) => this;
    }

    public class GuiElement
    {
        public string Key, Text;
        public ElementBounds Bounds;
        public override string ToString() => $"{GetType().Name} key={Key} bounds=({Bounds}) text=\"{Text}\"";
    }

    public class GuiElementDialogBackground : GuiElement { }
    public class GuiElementHoverText : GuiElement { }

    public class GuiElementDynamicText : GuiElement
    {
        public void SetNewText(string text) => Text = text;
    }

    public class GuiElementDialogTitleBar : GuiElement
    {
        public Action OnClose;
        public void Click() => OnClose();
    }

    public class GuiElementTextButton : GuiElement
    {
        public ActionConsumable OnClick;
        public void Click() => OnClick();
    }

    public class GuiElementHorizontalTabs : GuiElement
    {
        public GuiTab[] Tabs;
        public Action<int> OnTabClicked;
        public int activeElement;

        public void Click(int index)
        {
            activeElement = index;
            OnTabClicked(Tabs[index].DataInt);
        }

        public override string ToString() =>
            base.ToString() + " tabs=" + string.Join("|", Tabs.Select(tab => tab.Name)) + " active=" + activeElement;
    }

    public class GuiElementSlider : GuiElement
    {
        public ActionConsumable<int> OnNewSliderValue;
        public int Value, Min, Max, Step = 1;

        public void SetValues(int current, int min, int max, int step, string unit)
        {
            (Value, Min, Max, Step) = (current, min, max, step);
        }

        /// <summary>Drags the handle to a step count, held inside the range, and calls the handler.</summary>
        public void Drag(int steps)
        {
            Value = Math.Clamp(Min + (steps - Min) / Step * Step, Min, Max);
            OnNewSliderValue(Value);
        }

        public override string ToString() => base.ToString() + $" value={Value} range={Min}..{Max}";
    }

    public class GuiComposer
    {
        public readonly List<GuiElement> Elements = new();

        private GuiComposer Add(GuiElement element)
        {
            Elements.Add(element);
            return this;
        }

        public GuiComposer AddShadedDialogBG(ElementBounds bounds, bool withTitleBar, double strokeWidth, float alpha) =>
            Add(new GuiElementDialogBackground { Bounds = bounds });

        public GuiComposer AddDialogTitleBar(string text, Action onClose) =>
            Add(new GuiElementDialogTitleBar { Text = text, OnClose = onClose });

        /// <summary>
        /// BeginChildElements and EndChildElements do nothing in this stub, so elements are not
        /// nested under parent bounds as in the game, and Compose returns the composer without
        /// laying anything out.
        /// </summary>
        public GuiComposer BeginChildElements(ElementBounds bounds) => this;
        public GuiComposer EndChildElements() => this;

        public GuiComposer AddHorizontalTabs(GuiTab[] tabs, ElementBounds bounds, Action<int> onTabClicked, CairoFont font, CairoFont selectedFont, string key) =>
            Add(new GuiElementHorizontalTabs { Tabs = tabs, Bounds = bounds, OnTabClicked = onTabClicked, Key = key });

        public GuiComposer AddDynamicText(string text, CairoFont font, ElementBounds bounds, string key) =>
            Add(new GuiElementDynamicText { Text = text, Bounds = bounds, Key = key });

        public GuiComposer AddSlider(ActionConsumable<int> onNewSliderValue, ElementBounds bounds, string key) =>
            Add(new GuiElementSlider { OnNewSliderValue = onNewSliderValue, Bounds = bounds, Key = key });

        public GuiComposer AddHoverText(string text, CairoFont font, int width, ElementBounds bounds) =>
            Add(new GuiElementHoverText { Text = text, Bounds = bounds });

        public GuiComposer AddSmallButton(string text, ActionConsumable onClick, ElementBounds bounds, EnumButtonStyle style) =>
            Add(new GuiElementTextButton { Text = text, OnClick = onClick, Bounds = bounds });

        public GuiComposer Compose() => this;

        public GuiElementHorizontalTabs GetHorizontalTabs(string key) => Get<GuiElementHorizontalTabs>(key);
        public GuiElementSlider GetSlider(string key) => Get<GuiElementSlider>(key);
        public GuiElementDynamicText GetDynamicText(string key) => Get<GuiElementDynamicText>(key);

        private T Get<T>(string key) where T : GuiElement => Elements.OfType<T>().FirstOrDefault(element => element.Key == key);
    }
}
