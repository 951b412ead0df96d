// Stand-in for Xamarin.Forms.Maps, written from the app's calls (not the plug-in's source).
// Map and Pin keep state only: pins are built from ItemsSource/ItemTemplate and clicks can be sent by the device.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Xamarin.Forms.Maps
{
    /// <summary>
    /// Nothing here reaches a renderer. Map state changes at once, and a test can raise a pin's
    /// info-window click and read back whether the handler asked to hide the window.
    /// </summary>
    public class PinClickedEventArgs : EventArgs
    {
        public PinClickedEventArgs()
        {
        }

        public bool HideInfoWindow { get; set; }
    }

    public class Pin : Element
    {
        public static readonly BindableProperty TypeProperty =
            BindableProperty.Create(nameof(Type), typeof(PinType), typeof(Pin), PinType.Generic);

        public static readonly BindableProperty PositionProperty =
            BindableProperty.Create(nameof(Position), typeof(Position), typeof(Pin), default(Position));

        public static readonly BindableProperty LabelProperty =
            BindableProperty.Create(nameof(Label), typeof(string), typeof(Pin), null);

        public static readonly BindableProperty AddressProperty =
            BindableProperty.Create(nameof(Address), typeof(string), typeof(Pin), null);

        public PinType Type
        {
            get => (PinType)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        public Position Position
        {
            get => (Position)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public string Address
        {
            get => (string)GetValue(AddressProperty);
            set => SetValue(AddressProperty, value);
        }

        public event EventHandler<PinClickedEventArgs> InfoWindowClicked;

        // Raises InfoWindowClicked; returns whether the handler asked to hide the info window.
        public bool SendInfoWindowClick()
        {
            var args = new PinClickedEventArgs();
            InfoWindowClicked?.Invoke(this, args);
            return args.HideInfoWindow;
        }
    }

    public class Map : View
    {
        public static readonly BindableProperty MapTypeProperty =
            BindableProperty.Create(nameof(MapType), typeof(MapType), typeof(Map), MapType.Street);

        public static readonly BindableProperty IsShowingUserProperty =
            BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map), false);

        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(Map), null,
                propertyChanged: OnItemsSourceChanged);

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(Map), null,
                propertyChanged: (bindable, oldValue, newValue) => ((Map)bindable).RebuildPins());

        private readonly ObservableCollection<Pin> pins = new ObservableCollection<Pin>();

        public MapType MapType
        {
            get => (MapType)GetValue(MapTypeProperty);
            set => SetValue(MapTypeProperty, value);
        }

        public bool IsShowingUser
        {
            get => (bool)GetValue(IsShowingUserProperty);
            set => SetValue(IsShowingUserProperty, value);
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public IList<Pin> Pins => pins;

        public MapSpan VisibleRegion { get; private set; }

        public void MoveToRegion(MapSpan mapSpan)
        {
            // VisibleRegion changes at once here, while Xamarin.Forms.Maps only records the
            // requested move and updates VisibleRegion when the renderer reports the new region.
            VisibleRegion = mapSpan ?? throw new ArgumentNullException(nameof(mapSpan));
        }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var map = (Map)bindable;
            if (oldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= map.OnItemsCollectionChanged;
            }
            if (newValue is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += map.OnItemsCollectionChanged;
            }
            map.RebuildPins();
        }

        /// <summary>
        /// Any change rebuilds every pin, so earlier Pin objects are replaced, while
        /// Xamarin.Forms.Maps adds, removes or replaces pins one changed item at a time.
        /// </summary>
        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RebuildPins();
        }

        private void RebuildPins()
        {
            foreach (Pin old in pins)
            {
                if (old.Parent == this)
                {
                    old.Parent = null;
                }
            }
            pins.Clear();
            IEnumerable items = ItemsSource;
            if (items == null)
            {
                return;
            }
            DataTemplate template = ItemTemplate;
            foreach (object item in items)
            {
                Pin pin;
                if (template == null)
                {
                    pin = item as Pin;
                    if (pin == null)
                    {
                        continue;
                    }
                }
                else
                {
                    DataTemplate chosen = template is DataTemplateSelector selector
                        ? selector.SelectTemplate(item, this)
                        : template;
                    pin = (Pin)chosen.CreateContent();
                    pin.BindingContext = item;
                }
                pin.Parent = this;
                pins.Add(pin);
            }
        }
    }
}
