/*
 * Supplies every screen's colours from one object whose palette depends on a stored appearance
 * choice and, under Auto, on the style a platform delegate reports. The choice is read from
 * Preferences on each access, so nothing is cached: Style resolves it to Light or Dark, and every
 * colour getter asks IsDark afresh. A refresh comes from two places: setting SelectedStyle, or a
 * system style event from the delegate while the choice is Auto. Both raise a change for all
 * properties, then StyleChanged with the resolved style.
 */
using System;
using System.Drawing;
using Microsoft.Maui.Storage;
using MvvmCross.ViewModels;

namespace TorriVo.Core
{
    /// <summary>
    /// The platform tells the theme which style the system uses and when it changes.
    /// </summary>
    public interface IThemeDelegate
    {
        ThemeStyle SystemStyle { get; }
        event Action<ThemeStyle> SystemStyleChanged;
    }

    /// <summary>
    /// The app's colours in a light and a dark palette. The stored appearance choice decides the
    /// style; Auto follows the system style the delegate reports. Every colour property is raised
    /// on a style change, so bindings to Theme.X follow it.
    /// </summary>
    public class Theme : MvxNotifyPropertyChanged
    {
        /// <summary>
        /// Null until SetDelegate runs; until then Style treats Auto as Light.
        /// </summary>
        IThemeDelegate _delegate;

        /// <summary>
        /// Carries the resolved style, Light or Dark, never Auto. It is raised after the property
        /// notification, for listeners that are not bindings.
        /// </summary>
        public event Action<ThemeStyle> StyleChanged;

        /// <summary>
        /// Auto, Light or Dark, as chosen on the Appearance screen.
        /// </summary>
        public ThemeStyle SelectedStyle
        {
            // Stored as an int under the key "SelectedStyle"; with nothing stored it reads as
            // Auto.
            get => (ThemeStyle)Preferences.Get(nameof(SelectedStyle), (int)ThemeStyle.Auto);
            set
            {
                // There is no comparison before the write, so setting the same value still
                // refreshes every colour.
                Preferences.Set(nameof(SelectedStyle), (int)value);
                OnStyleChanged();
            }
        }

        /// <summary>
        /// Light or Dark: the style in force now.
        /// </summary>
        public ThemeStyle Style
        {
            get
            {
                var selected = SelectedStyle;
                if (selected != ThemeStyle.Auto)
                    return selected;
                // Any delegate value other than Dark, or no delegate at all, gives Light. For
                // example, Auto with SystemStyle Dark gives Dark.
                return _delegate?.SystemStyle == ThemeStyle.Dark ? ThemeStyle.Dark : ThemeStyle.Light;
            }
        }

        bool IsDark => Style == ThemeStyle.Dark;

        public void SetDelegate(IThemeDelegate themeDelegate)
        {
            // Unsubscribing from the previous delegate first means a replaced delegate stops
            // triggering refreshes, and calling again with the same delegate leaves one
            // subscription, not two.
            if (_delegate != null)
                _delegate.SystemStyleChanged -= OnSystemStyleChanged;
            _delegate = themeDelegate;
            // themeDelegate must not be null, since it is dereferenced to subscribe.
            _delegate.SystemStyleChanged += OnSystemStyleChanged;
        }

        void OnSystemStyleChanged(ThemeStyle style)
        {
            // The system style matters only while the choice is Auto.
            if (SelectedStyle == ThemeStyle.Auto)
                OnStyleChanged();
        }

        void OnStyleChanged()
        {
            // An empty property name tells bindings that every property changed, so all the
            // colours are reread in one notification.
            RaisePropertyChanged(string.Empty);
            // Style is read after the preference is already written, so listeners get the new
            // resolved style.
            StyleChanged?.Invoke(Style);
        }

        /// <summary>
        /// Each colour is computed on read from IsDark, which rereads the preference; a stored
        /// Dark, for example, gives Background 28,28,30.
        /// </summary>
        public Color Background => IsDark ? Color.FromArgb(28, 28, 30) : Color.White;
        public Color FooterHeaderBackground => IsDark ? Color.Black : Color.FromArgb(242, 242, 247);
        public Color Text => IsDark ? Color.White : Color.Black;
        public Color TableText => IsDark ? Color.FromArgb(235, 235, 245) : Color.FromArgb(28, 28, 30);
        public Color TertiaryText => IsDark ? Color.FromArgb(99, 99, 102) : Color.FromArgb(174, 174, 178);
        public Color SecondaryText => IsDark ? Color.FromArgb(152, 152, 159) : Color.FromArgb(138, 138, 142);
        public Color Active => IsDark ? Color.FromArgb(255, 159, 10) : Color.FromArgb(230, 126, 34);
        public Color Inactive => IsDark ? Color.FromArgb(99, 99, 102) : Color.FromArgb(174, 174, 178);
        public Color Disabled => IsDark ? Color.FromArgb(72, 72, 74) : Color.FromArgb(199, 199, 204);
        public Color TextOnActiveBackground => Color.White;

        /// <summary>
        /// Each paradigm group has a background and a matching Text colour; dark backgrounds pair
        /// with light text and light backgrounds with dark text.
        /// </summary>
        public Color Present => IsDark ? Color.FromArgb(32, 90, 60) : Color.FromArgb(200, 240, 215);
        public Color PresentText => IsDark ? Color.FromArgb(190, 245, 210) : Color.FromArgb(20, 100, 50);
        public Color Preterite => IsDark ? Color.FromArgb(40, 70, 120) : Color.FromArgb(205, 225, 250);
        public Color PreteriteText => IsDark ? Color.FromArgb(200, 220, 255) : Color.FromArgb(25, 70, 140);
        public Color Imperfect => IsDark ? Color.FromArgb(100, 60, 20) : Color.FromArgb(250, 225, 195);
        public Color ImperfectText => IsDark ? Color.FromArgb(255, 220, 180) : Color.FromArgb(130, 70, 10);
        public Color Past => IsDark ? Color.FromArgb(90, 40, 90) : Color.FromArgb(240, 210, 240);
        public Color PastText => IsDark ? Color.FromArgb(245, 200, 245) : Color.FromArgb(110, 30, 110);
        public Color Conditional => IsDark ? Color.FromArgb(100, 90, 20) : Color.FromArgb(250, 240, 185);
        public Color ConditionalText => IsDark ? Color.FromArgb(250, 240, 170) : Color.FromArgb(110, 95, 10);
        public Color Future => IsDark ? Color.FromArgb(20, 90, 100) : Color.FromArgb(195, 240, 245);
        public Color FutureText => IsDark ? Color.FromArgb(180, 240, 250) : Color.FromArgb(10, 95, 110);
        public Color Subjunctive => IsDark ? Color.FromArgb(110, 30, 40) : Color.FromArgb(250, 205, 210);
        public Color SubjunctiveText => IsDark ? Color.FromArgb(255, 200, 205) : Color.FromArgb(140, 20, 35);
        public Color Imperative => IsDark ? Color.FromArgb(60, 60, 110) : Color.FromArgb(220, 220, 250);
        public Color ImperativeText => IsDark ? Color.FromArgb(215, 215, 255) : Color.FromArgb(50, 50, 130);
        public Color Progressive => IsDark ? Color.FromArgb(70, 90, 30) : Color.FromArgb(225, 240, 200);
        public Color ProgressiveText => IsDark ? Color.FromArgb(225, 245, 190) : Color.FromArgb(70, 100, 20);
    }
}
