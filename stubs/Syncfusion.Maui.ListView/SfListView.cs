// Stand-in for the Syncfusion.Maui.ListView package (not served here): only the members this app calls.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Syncfusion.Maui.ListView;

/// <summary>
/// This stub's SfListView is a plain VerticalStackLayout. ItemSize, AutoFitMode, ItemSpacing,
/// FooterSize, AllowSwiping, IsScrollBarVisible and IsScrollingEnabled are only stored, and rows
/// take their own height in a stack that neither scrolls nor swipes. Syncfusion's list sizes its
/// rows from ItemSize or AutoFitMode and scrolls them itself.
/// </summary>
public enum AutoFitMode
{
    Height,
    DynamicHeight,
}

public enum SelectionMode
{
    None,
    Single,
    Multiple,
}

public class SelectionChangedEventArgs : EventArgs
{
    public SelectionChangedEventArgs(IList<object> addedItems)
    {
        AddedItems = addedItems;
    }

    /// <summary>The items the change selected.</summary>
    public IList<object> AddedItems { get; }
}

public class ItemSelectionChangedEventArgs : SelectionChangedEventArgs
{
    public ItemSelectionChangedEventArgs(IList<object> addedItems) : base(addedItems)
    {
    }
}

/// <summary>
/// A list laid out plainly: its Children are one view per item of ItemsSource, made from
/// ItemTemplate (a DataTemplateSelector is asked per item) with the item as binding context, and
/// remade when ItemsSource or its collection changes. <see cref="SelectItem"/> is what a tap on an
/// item does.
/// </summary>
public class SfListView : VerticalStackLayout
{
    public static readonly BindableProperty ItemsSourceProperty =
        BindableProperty.Create(nameof(ItemsSource), typeof(object), typeof(SfListView),
            propertyChanged: (b, o, n) => ((SfListView)b).OnItemsSourceChanged(o, n));

    public static readonly BindableProperty ItemTemplateProperty =
        BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfListView),
            propertyChanged: (b, o, n) => ((SfListView)b).BuildItems());

    public static readonly BindableProperty SelectedItemProperty =
        BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfListView), defaultBindingMode: BindingMode.TwoWay);

    public static readonly BindableProperty SelectedItemsProperty =
        BindableProperty.Create(nameof(SelectedItems), typeof(ObservableCollection<object>), typeof(SfListView));

    public static readonly BindableProperty SelectionModeProperty =
        BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(SfListView), SelectionMode.Single);

    public static readonly BindableProperty SelectionBackgroundProperty =
        BindableProperty.Create(nameof(SelectionBackground), typeof(Brush), typeof(SfListView));

    public static readonly BindableProperty AutoFitModeProperty =
        BindableProperty.Create(nameof(AutoFitMode), typeof(AutoFitMode), typeof(SfListView), AutoFitMode.Height);

    public static readonly BindableProperty ItemSpacingProperty =
        BindableProperty.Create(nameof(ItemSpacing), typeof(Thickness), typeof(SfListView), default(Thickness));

    public static readonly BindableProperty ItemSizeProperty =
        BindableProperty.Create(nameof(ItemSize), typeof(double), typeof(SfListView), -1d);

    public static readonly BindableProperty FooterSizeProperty =
        BindableProperty.Create(nameof(FooterSize), typeof(double), typeof(SfListView), 0d);

    public static readonly BindableProperty AllowSwipingProperty =
        BindableProperty.Create(nameof(AllowSwiping), typeof(bool), typeof(SfListView), false);

    public static readonly BindableProperty IsScrollBarVisibleProperty =
        BindableProperty.Create(nameof(IsScrollBarVisible), typeof(bool), typeof(SfListView), true);

    public static readonly BindableProperty IsScrollingEnabledProperty =
        BindableProperty.Create(nameof(IsScrollingEnabled), typeof(bool), typeof(SfListView), true);

    public event EventHandler<ItemSelectionChangedEventArgs> SelectionChanged;

    public object ItemsSource
    {
        get => GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public DataTemplate ItemTemplate
    {
        get => (DataTemplate)GetValue(ItemTemplateProperty);
        set => SetValue(ItemTemplateProperty, value);
    }

    public object SelectedItem
    {
        get => GetValue(SelectedItemProperty);
        set => SetValue(SelectedItemProperty, value);
    }

    public ObservableCollection<object> SelectedItems
    {
        get => (ObservableCollection<object>)GetValue(SelectedItemsProperty);
        set => SetValue(SelectedItemsProperty, value);
    }

    public SelectionMode SelectionMode
    {
        get => (SelectionMode)GetValue(SelectionModeProperty);
        set => SetValue(SelectionModeProperty, value);
    }

    public Brush SelectionBackground
    {
        get => (Brush)GetValue(SelectionBackgroundProperty);
        set => SetValue(SelectionBackgroundProperty, value);
    }

    public AutoFitMode AutoFitMode
    {
        get => (AutoFitMode)GetValue(AutoFitModeProperty);
        set => SetValue(AutoFitModeProperty, value);
    }

    public Thickness ItemSpacing
    {
        get => (Thickness)GetValue(ItemSpacingProperty);
        set => SetValue(ItemSpacingProperty, value);
    }

    public double ItemSize
    {
        get => (double)GetValue(ItemSizeProperty);
        set => SetValue(ItemSizeProperty, value);
    }

    public double FooterSize
    {
        get => (double)GetValue(FooterSizeProperty);
        set => SetValue(FooterSizeProperty, value);
    }

    public bool AllowSwiping
    {
        get => (bool)GetValue(AllowSwipingProperty);
        set => SetValue(AllowSwipingProperty, value);
    }

    public bool IsScrollBarVisible
    {
        get => (bool)GetValue(IsScrollBarVisibleProperty);
        set => SetValue(IsScrollBarVisibleProperty, value);
    }

    public bool IsScrollingEnabled
    {
        get => (bool)GetValue(IsScrollingEnabledProperty);
        set => SetValue(IsScrollingEnabledProperty, value);
    }

    /// <summary>
    /// What a tap on an item does: with SelectionMode None nothing; Single selects the item;
    /// Multiple adds it to SelectedItems, or takes it out when it is there. SelectionChanged is
    /// raised with the item in AddedItems when the item was selected.
    /// </summary>
    public void SelectItem(object item)
    {
        if (SelectionMode == SelectionMode.None)
        {
            return;
        }

        SelectedItems ??= new ObservableCollection<object>();
        if (SelectionMode == SelectionMode.Multiple && SelectedItems.Contains(item))
        {
            SelectedItems.Remove(item);
            SelectedItem = SelectedItems.LastOrDefault();
            // When Multiple mode takes an item out, this stub raises SelectionChanged with an
            // empty AddedItems and no record of the removed item. Syncfusion's event arguments
            // also carry the removed items in RemovedItems.
            SelectionChanged?.Invoke(this, new ItemSelectionChangedEventArgs(new List<object>()));
            return;
        }

        if (SelectionMode == SelectionMode.Single)
        {
            SelectedItems.Clear();
        }
        SelectedItems.Add(item);
        SelectedItem = item;
        SelectionChanged?.Invoke(this, new ItemSelectionChangedEventArgs(new List<object> { item }));
    }

    void OnItemsSourceChanged(object oldValue, object newValue)
    {
        if (oldValue is INotifyCollectionChanged oldCollection)
        {
            oldCollection.CollectionChanged -= OnCollectionChanged;
        }
        if (newValue is INotifyCollectionChanged newCollection)
        {
            newCollection.CollectionChanged += OnCollectionChanged;
        }
        BuildItems();
    }

    void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => BuildItems();

    void BuildItems()
    {
        // Any change of source, template or collection rebuilds every row from scratch.
        // Syncfusion's list creates and reuses rows only for the part in view.
        Children.Clear();
        if (ItemsSource is not IEnumerable items)
        {
            return;
        }

        foreach (var item in items.Cast<object>().ToList())
        {
            var template = ItemTemplate;
            if (template is DataTemplateSelector selector)
            {
                template = selector.SelectTemplate(item, this);
            }
            var content = template?.CreateContent();
            var view = content is ViewCell cell ? cell.View : content as View;
            if (view is null)
            {
                continue;
            }
            view.BindingContext = item;
            Children.Add(view);
        }
    }
}
