/*
 * Each test builds a Xamarin.Forms view, renders it through DeviceTest.Render, which creates a
 * page holding the view on the device's main thread and hands back that view's renderer, and then
 * checks the Android control behind it. Several tests then change a property of the Forms view and
 * check that the same control follows, so renderers must keep listening to their view after the
 * first render.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Text;
using Android.Widget;
using FWmobile.Controls;
using FWmobile.Droid.CustomRenderers;
using FWmobile.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using Color = Xamarin.Forms.Color;
using Switch = Xamarin.Forms.Switch;

namespace FWmobile.Tests
{
    public class ControlTests : DeviceTest
    {
        [Fact]
        public void CustomEntryTakesPlaceholderColorAndBorderStyle()
        {
            var entry = new CustomEntry { PlaceholderColor = Color.Red, BorderStyle = BorderStyle.None };
            var control = Render<CustomEntryRenderer>(entry).Control;
            // The hint colour is checked once right after rendering and again after
            // PlaceholderColor changes to blue, so the renderer has to update the native hint on
            // property changes, not only when it is created.
            Assert.Equal(Color.Red.ToAndroid(), control.HintTextColor);
            Assert.Null(control.Background);
            entry.PlaceholderColor = Color.Blue;
            Assert.Equal(Color.Blue.ToAndroid(), control.HintTextColor);

            // A CustomEntry with no settings is the baseline: no hint colour is set and the native
            // background stays, unlike BorderStyle.None above.
            var plain = Render<CustomEntryRenderer>(new CustomEntry()).Control;
            Assert.Null(plain.HintTextColor);
            Assert.NotNull(plain.Background);
        }

        [Fact]
        public void NumberEntriesSetInput()
        {
            var number = Render<CustomNumberEntryRenderer>(new CustomNumberEntry()).Control;
            // Only digits are expected to survive typing: from "1a2.-3" the letter, the dot and
            // the minus are dropped, which leaves "123".
            number.Type("1a2.-3");
            Assert.Equal("123", number.Text);
            Assert.Equal(InputTypes.ClassNumber, number.RawInputType);

            var numeric = Render<CustomNumericEntryRenderer>(new CustomNumericEntry()).Control;
            // The visible InputType stays plain text while the raw input type asks for a decimal
            // number keyboard.
            Assert.Equal(InputTypes.ClassText, numeric.InputType);
            Assert.Equal(InputTypes.ClassNumber | InputTypes.NumberFlagDecimal, numeric.RawInputType);
        }

        [Fact]
        public void CustomDatePickerShowsNullableDateOrNullText()
        {
            var picker = new CustomDatePicker { Format = "dd.MM.yyyy", NullableDate = new DateTime(2024, 3, 5), DisplayBorder = false };
            var control = Render<CustomDatePickerRenderer>(picker).Control;
            // With the format "dd.MM.yyyy", 5 March 2024 is expected as "05.03.2024", with
            // zero-padded day and month.
            Assert.Equal("05.03.2024", control.Text);
            Assert.Null(control.Background);
            picker.NullableDate = null;
            // A null date with no NullText gives empty text. Once NullText is set, that text is
            // shown in place of the date.
            Assert.Equal("", control.Text);
            picker.NullText = "kein Datum";
            Assert.Equal("kein Datum", control.Text);
        }

        [Fact]
        public void CustomTimePickerOpensDialogAndSetsTime()
        {
            var picker = new CustomTimePicker { NullableTime = new TimeSpan(9, 5, 0), Format = "HH:mm 'Uhr'" };
            var control = Render<CustomTimePickerRenderer>(picker).Control;
            // In the format "HH:mm 'Uhr'" the quoted part is literal text, so 9:05 gives "09:05
            // Uhr".
            Assert.Equal("09:05 Uhr", control.Text);
            Assert.Equal(Color.Black.ToAndroid(), control.TextColor);
            Assert.False(control.Focusable);

            control.PerformClick();
            control.PerformClick();
            var dialog = TimePickerDialog.Shown[^1];
            // Two clicks are expected to show the same dialog instance twice, so the renderer
            // reuses one dialog rather than building one per click.
            Assert.Same(dialog, TimePickerDialog.Shown[^2]);
            Assert.Equal((9, 5, true), (dialog.Hour, dialog.Minute, dialog.Is24HourView));
            // The listener callback stands in for the user choosing 14:30. The chosen time must be
            // written back to NullableTime and to the control's text.
            dialog.Listener.OnTimeSet(null, 14, 30);
            Assert.Equal(new TimeSpan(14, 30, 0), picker.NullableTime);
            Assert.Equal("14:30", control.Text);

            // A time picker with no NullableTime shows empty text.
            Assert.Equal("", Render<CustomTimePickerRenderer>(new CustomTimePicker()).Control.Text);
        }

        [Fact]
        public void CustomSwitchColorsTrackAndWritesBackState()
        {
            var view = new CustomSwitch { SwitchOnColor = Color.Green, SwitchOffColor = Color.Gray };
            var renderer = Render<CustomSwitchRenderer>(view);
            var control = renderer.Control;
            // The track is tinted with SwitchOffColor while the switch is off and with
            // SwitchOnColor once IsToggled becomes true. Unchecking the native control must write
            // false back to the view.
            Assert.Equal(Color.Gray.ToAndroid(), control.TrackDrawable.ColorFilter);
            view.IsToggled = true;
            Assert.Equal(Color.Green.ToAndroid(), control.TrackDrawable.ColorFilter);
            control.Checked = false;
            Assert.False(view.IsToggled);

            // After the renderer is disposed, checking the native control must no longer reach the
            // view, so IsToggled stays false.
            renderer.Dispose();
            control.Checked = true;
            Assert.False(view.IsToggled);
        }

        [Fact]
        public void EmptyPickerShowsKeineDatenUntilItemsArrive()
        {
            var picker = new Picker();
            var control = Render<CustomPickerRenderer>(picker).Control;
            // With no items the picker shows "Keine Daten" and is disabled. Assigning ItemsSource
            // later must enable it again.
            Assert.Equal("Keine Daten", control.Text);
            Assert.False(control.Enabled);
            Assert.True(control.SingleLine);
            picker.ItemsSource = new List<string> { "LF 10" };
            Assert.True(control.Enabled);
        }

        [Fact]
        public void TableViewUsesCustomModelRenderer()
        {
            Assert.IsType<CustomTableViewModelRenderer>(Render<CustomTableViewRenderer>(new CustomTableView()).Control.Adapter);
        }

        [Fact]
        public void BorderEffectRemovesEntryBackgroundOnly()
        {
            var entry = new Entry();
            var view = new Switch();
            // The same border effect is set on an Entry and on a Switch, but only the Entry is
            // expected to lose its native background.
            BorderEffectExtensions.SetDisplayBorder(entry, false);
            BorderEffectExtensions.SetDisplayBorder(view, false);
            Assert.Null(Render<EntryRenderer>(entry).Control.Background);
            Assert.NotNull(Render<SwitchRenderer>(view).Control.Background);
        }
    }
}
