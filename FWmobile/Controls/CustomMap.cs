/*
 * A Xamarin.Forms map whose pins, selected pin and positioning mode are bindable properties. The
 * platform renderer hands its camera control to SetMapFunctions, and CustomMap then raises that
 * object's ItemsReady and UpdateRequired events again under its own name. The renderer reports map
 * taps and moved pins through PositionClicked and OnItemPositionChanged, which raise the matching
 * events. CustomMapPin raises PropertyChanged on every property set, so the marker can follow
 * changes to its pin.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace FWmobile.Controls
{
    /// <summary>
    /// Camera control that the map's renderer gives to shared code.
    /// </summary>
    public interface IMapFunctions
    {
        event EventHandler ItemsReady;
        event EventHandler UpdateRequired;

        Position GetMapCenter();
        Position GetUserLocation();
        void MoveCameraToUserLocation();
        void ShowAllPins();
        void MoveToCenter(Position center);
    }

    /// <summary>
    /// Map with pins that can be selected and, in positioning mode, moved.
    /// </summary>
    public class CustomMap : Map
    {
        public static readonly BindableProperty ItemsProperty = BindableProperty.Create(nameof(Items), typeof(ObservableCollection<CustomMapPin>), typeof(CustomMap));
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(CustomMapPin), typeof(CustomMap));
        /// <summary>
        /// Defaults to false, so pins cannot be moved until a binding or caller turns positioning
        /// mode on.
        /// </summary>
        public static readonly BindableProperty IsPositioningModeProperty = BindableProperty.Create(nameof(IsPositioningMode), typeof(bool), typeof(CustomMap), false);

        public ObservableCollection<CustomMapPin> Items
        {
            get => (ObservableCollection<CustomMapPin>)GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        public CustomMapPin SelectedItem
        {
            get => (CustomMapPin)GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public bool IsPositioningMode
        {
            get => (bool)GetValue(IsPositioningModeProperty);
            set => SetValue(IsPositioningModeProperty, value);
        }

        /// <summary>
        /// Stays null until SetMapFunctions runs, so check HasMapFunctions before calling any
        /// camera method.
        /// </summary>
        public IMapFunctions MapFunctions { get; private set; }
        public bool HasMapFunctions => MapFunctions != null;

        public event EventHandler<Position> MapPositionClicked;
        public event EventHandler<Position> ItemPositionChanged;
        public event EventHandler ItemsReady;
        public event EventHandler UpdateRequired;

        /// <summary>
        /// Each call adds new forwarding handlers and removes none, so passing the same object
        /// twice makes every event arrive twice. A null argument clears MapFunctions and then
        /// throws while subscribing.
        /// </summary>
        public void SetMapFunctions(IMapFunctions mapFunctions)
        {
            MapFunctions = mapFunctions;
            // The sender is replaced by the map, so subscribers never see the renderer's object.
            mapFunctions.ItemsReady += (s, e) => ItemsReady?.Invoke(this, e);
            mapFunctions.UpdateRequired += (s, e) => UpdateRequired?.Invoke(this, e);
        }

        /// <summary>
        /// With no subscriber the null-conditional call makes this do nothing.
        /// </summary>
        public void PositionClicked(Position position) => MapPositionClicked?.Invoke(this, position);

        public void OnItemPositionChanged(Position position) => ItemPositionChanged?.Invoke(this, position);
    }

    /// <summary>
    /// A pin of CustomMap; its changes reach the marker on the map.
    /// </summary>
    public class CustomMapPin : BindableObject
    {
        private Position _position;
        private string _title;
        private string _address;
        private ImageSource _icon;
        private Color _pinColor = Color.Default;
        private bool _isVisible = true;

        public Position Position { get => _position; set => Set(ref _position, value); }
        public string Title { get => _title; set => Set(ref _title, value); }
        public string Address { get => _address; set => Set(ref _address, value); }
        public ImageSource Icon { get => _icon; set => Set(ref _icon, value); }
        public Color PinColor { get => _pinColor; set => Set(ref _pinColor, value); }
        public bool IsVisible { get => _isVisible; set => Set(ref _isVisible, value); }

        /// <summary>
        /// Assigns and notifies without comparing with the old value, so setting an equal value
        /// still raises PropertyChanged, under the calling property's name.
        /// </summary>
        private void Set<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            field = value;
            OnPropertyChanged(propertyName);
        }
    }
}
