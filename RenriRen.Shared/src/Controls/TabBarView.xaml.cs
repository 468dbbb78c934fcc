/*
 * Implements a tab bar with slots 0 to 4 that draws its buttons twice. `bottomLayer` and
 * `topLayer` receive identical labels, icons and visibility, and `topLayer` is clipped to the
 * rectangle of the selected slot. Each bindable property's change callback copies the new value
 * into both layers, which keeps them in step. The shared double `currentPosition` holds the
 * selected slot index, and it is fractional while an animation runs. Every change to it goes
 * through `UpdateAfterPositionChange`, which rebuilds the clip, moves the thumb that
 * `ThumbDrawable` paints and repaints the graphics view. A button click animates toward its slot
 * and raises `CurrentPageSelectionChanged`, while `SetSelection` jumps there without animating or
 * raising the event.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;

namespace RenriRen.Shared.Controls;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class TabBarView : ContentView
{
    #region Fields

    /// <summary>
    /// The default is `string.Empty` and the changed callback forwards the new value to
    /// `SetDashboardLabel`. MAUI calls that callback only when the value actually changes, so the
    /// default itself is never pushed into the layers; they keep their own starting text until a
    /// different value is set. Every property below follows the same create-and-forward pattern.
    /// </summary>
    public static readonly BindableProperty DashboardLabelProperty =
        BindableProperty.Create(nameof(DashboardLabel), typeof(string), typeof(TabBarView), string.Empty, BindingMode.TwoWay, null, (bindable, value, newValue) =>
        {
            // The cast holds because the property is registered with `TabBarView` as its declaring
            // type, so only instances of this control carry it.
            var view = (TabBarView)bindable;

            view.SetDashboardLabel(newValue);
        });

    public static readonly BindableProperty DashboardIconProperty =
        BindableProperty.Create(nameof(DashboardIcon), typeof(string), typeof(TabBarView), string.Empty, BindingMode.TwoWay, null, (bindable, value, newValue) =>
        {
            var view = (TabBarView)bindable;

            view.SetDashboardIcon(newValue);
        });

    public static readonly BindableProperty DiaryLabelProperty =
        BindableProperty.Create(nameof(DiaryLabel), typeof(string), typeof(TabBarView), string.Empty, BindingMode.TwoWay, null, (bindable, value, newValue) =>
        {
            var view = (TabBarView)bindable;

            view.SetDiaryLabel(newValue);
        });

    public static readonly BindableProperty DiaryIconProperty =
        BindableProperty.Create(nameof(DiaryIcon), typeof(string), typeof(TabBarView), string.Empty, BindingMode.TwoWay, null, (bindable, value, newValue) =>
        {
            var view = (TabBarView)bindable;

            view.SetDiaryIcon(newValue);
        });

    /// <summary>
    /// Defaults to `true`. Besides showing or hiding the diary item in both layers, this value is
    /// read by `DiaryViewClicked` to decide which page slot 1 reports.
    /// </summary>
    public static readonly BindableProperty DiaryVisibleProperty =
        BindableProperty.Create(nameof(DiaryVisible), typeof(bool), typeof(TabBarView), true, BindingMode.TwoWay, null, (bindable, value, newValue) =>
        {
            var view = (TabBarView)bindable;

            view.SetDiaryVisible(newValue);
        });

    public static readonly BindableProperty DiaryParentAndStudentLabelProperty =
        BindableProperty.Create(nameof(DiaryParentAndStudentLabel), typeof(string), typeof(TabBarView), string.Empty, BindingMode.TwoWay, null, (bindable, value, newValue) =>
        {
            var view = (TabBarView)bindable;

            view.SetDiaryParentAndStudentLabel(newValue);
        });

    public static readonly BindableProperty DiaryParentAndStudentIconProperty =
        BindableProperty.Create(nameof(DiaryParentAndStudentIcon), typeof(string), typeof(TabBarView), string.Empty, BindingMode.TwoWay, null, (bindable, value, newValue) =>
        {
            var view = (TabBarView)bindable;

            view.SetDiaryParentAndStudentIcon(newValue);
        });

    /// <summary>
    /// This value is only mirrored into the layers. Slot 1 reports the parent-and-student diary
    /// page whenever `DiaryVisible` is false, whatever this value holds.
    /// </summary>
    public static readonly BindableProperty DiaryParentAndStudentVisibleProperty =
        BindableProperty.Create(nameof(DiaryParentAndStudentVisible), typeof(bool), typeof(TabBarView), true, BindingMode.TwoWay, null, (bindable, value, newValue) =>
        {
            var view = (TabBarView)bindable;

            view.SetDiaryParentAndStudentVisible(newValue);
        });

    public static readonly BindableProperty GradesLabelProperty =
        BindableProperty.Create(nameof(GradesLabel), typeof(string), typeof(TabBarView), string.Empty, BindingMode.TwoWay, null, (bindable, value, newValue) =>
        {
            var view = (TabBarView)bindable;

            view.SetGradesLabel(newValue);
        });

    public static readonly BindableProperty GradesIconProperty =
        BindableProperty.Create(nameof(GradesIcon), typeof(string), typeof(TabBarView), string.Empty, BindingMode.TwoWay, null, (bindable, value, newValue) =>
        {
            var view = (TabBarView)bindable;

            view.SetGradesIcon(newValue);
        });

    /// <summary>
    /// Also read by `GradesViewClicked`: when true, slot 2 reports `GradesView`, otherwise
    /// `GradesParentAndStudentTabView`.
    /// </summary>
    public static readonly BindableProperty GradesVisibleProperty =
        BindableProperty.Create(nameof(GradesVisible), typeof(bool), typeof(TabBarView), true, BindingMode.TwoWay, null, (bindable, value, newValue) =>
        {
            var view = (TabBarView)bindable;

            view.SetGradesVisible(newValue);
        });

    public static readonly BindableProperty GradesParentAndStudentLabelProperty =
        BindableProperty.Create(nameof(GradesParentAndStudentLabel), typeof(string), typeof(TabBarView), string.Empty, BindingMode.TwoWay, null, (bindable, value, newValue) =>
        {
            var view = (TabBarView)bindable;

            view.SetGradesParentAndStudentLabel(newValue);
        });

    public static readonly BindableProperty GradesParentAndStudentIconProperty =
        BindableProperty.Create(nameof(GradesParentAndStudentIcon), typeof(string), typeof(TabBarView), string.Empty, BindingMode.TwoWay, null, (bindable, value, newValue) =>
        {
            var view = (TabBarView)bindable;

            view.SetGradesParentAndStudentIcon(newValue);
        });

    public static readonly BindableProperty GradesParentAndStudentVisibleProperty =
        BindableProperty.Create(nameof(GradesParentAndStudentVisible), typeof(bool), typeof(TabBarView), true, BindingMode.TwoWay, null, (bindable, value, newValue) =>
        {
            var view = (TabBarView)bindable;

            view.SetGradesParentAndStudentVisible(newValue);
        });

    public static readonly BindableProperty GroupsLabelProperty =
        BindableProperty.Create(nameof(GroupsLabel), typeof(string), typeof(TabBarView), string.Empty, BindingMode.TwoWay, null, (bindable, value, newValue) =>
        {
            var view = (TabBarView)bindable;

            view.SetGroupsLabel(newValue);
        });

    public static readonly BindableProperty GroupsIconProperty =
        BindableProperty.Create(nameof(GroupsIcon), typeof(string), typeof(TabBarView), string.Empty, BindingMode.TwoWay, null, (bindable, value, newValue) =>
        {
            var view = (TabBarView)bindable;

            view.SetGroupsIcon(newValue);
        });

    /// <summary>
    /// Also read by `GroupsViewClicked`: when true, slot 3 reports the groups page, otherwise the
    /// absences page.
    /// </summary>
    public static readonly BindableProperty GroupsVisibleProperty =
        BindableProperty.Create(nameof(GroupsVisible), typeof(bool), typeof(TabBarView), true, BindingMode.TwoWay, null, (bindable, value, newValue) =>
        {
            var view = (TabBarView)bindable;

            view.SetGroupsVisible(newValue);
        });

    public static readonly BindableProperty AbsencesLabelProperty =
        BindableProperty.Create(nameof(AbsencesLabel), typeof(string), typeof(TabBarView), string.Empty, BindingMode.TwoWay, null, (bindable, value, newValue) =>
        {
            var view = (TabBarView)bindable;

            view.SetAbsencesLabel(newValue);
        });

    public static readonly BindableProperty AbsencesIconProperty =
        BindableProperty.Create(nameof(AbsencesIcon), typeof(string), typeof(TabBarView), string.Empty, BindingMode.TwoWay, null, (bindable, value, newValue) =>
        {
            var view = (TabBarView)bindable;

            view.SetAbsencesIcon(newValue);
        });

    /// <summary>
    /// This value is only mirrored into the layers. Slot 3 reports the absences page whenever
    /// `GroupsVisible` is false, independent of this value.
    /// </summary>
    public static readonly BindableProperty AbsencesVisibleProperty =
        BindableProperty.Create(nameof(AbsencesVisible), typeof(bool), typeof(TabBarView), true, BindingMode.TwoWay, null, (bindable, value, newValue) =>
        {
            var view = (TabBarView)bindable;

            view.SetAbsencesVisible(newValue);
        });

    public static readonly BindableProperty NotificationsLabelProperty =
        BindableProperty.Create(nameof(NotificationsLabel), typeof(string), typeof(TabBarView), string.Empty, BindingMode.TwoWay, null, (bindable, value, newValue) =>
        {
            var view = (TabBarView)bindable;

            view.SetNotificationsLabel(newValue);
        });

    public static readonly BindableProperty NotificationsIconProperty =
        BindableProperty.Create(nameof(NotificationsIcon), typeof(string), typeof(TabBarView), string.Empty, BindingMode.TwoWay, null, (bindable, value, newValue) =>
        {
            var view = (TabBarView)bindable;

            view.SetNotificationsIcon(newValue);
        });

    /// <summary>
    /// The position animation is committed and aborted under this name, so a new click cancels a
    /// running animation instead of running beside it.
    /// </summary>
    private const string AnimationKey = "Animation";

    /// <summary>
    /// Duration in milliseconds; AnimateToPosition also waits this long.
    /// </summary>
    private const uint AnimationLength = 300;

    // Used for the animation behavior.
    private double currentPosition;

    private readonly float graphicsViewMargin = 10;

    #endregion

    /// <summary>
    /// `InitializeComponent` creates the named XAML elements `buttonsGrid`, `graphicsView`,
    /// `bottomLayer` and `topLayer`, which every setter, clip and animation method below
    /// dereferences.
    /// </summary>
    public TabBarView()
    {
        InitializeComponent();
    }

    #region Setup

    /// <summary>
    /// Width of one slot: the grid width split evenly over its children. For example, a 500-wide
    /// grid with 5 children gives 100, so slot index times `itemWidth` is the slot's left edge.
    /// </summary>
    private double itemWidth => buttonsGrid.Width / (buttonsGrid?.Count ?? 1);

    /// <summary>
    /// Null when the graphics view holds no `ThumbDrawable`, so callers check before writing the
    /// position.
    /// </summary>
    private ThumbDrawable thumbDrawable => graphicsView.Drawable as ThumbDrawable;

    /// <summary>
    /// Raised once per button click with the `PageType` chosen for that slot. It fires right after
    /// the animation starts, not after it ends.
    /// </summary>
    public event Action<object, TabBarEventArgs> CurrentPageSelectionChanged;

    /// <summary>
    /// Wrapper around the bindable property. Assigning it goes through `SetValue`, so the change
    /// callback copies the text into both layers.
    /// </summary>
    public string DashboardLabel
    {
        get => (string)GetValue(DashboardLabelProperty);
        set => SetValue(DashboardLabelProperty, value);
    }

    /// <summary>
    /// A null value clears the text. Both layers get the same text so the clipped top layer matches
    /// the one below.
    /// </summary>
    private void SetDashboardLabel(object newValue)
    {
        bottomLayer.DashboardLabel = newValue?.ToString();
        topLayer.DashboardLabel = newValue?.ToString();
    }

    public string DashboardIcon
    {
        get => (string)GetValue(DashboardIconProperty);
        set => SetValue(DashboardIconProperty, value);
    }

    /// <summary>
    /// Same mirroring as the label: both layers get the icon string, and null clears it.
    /// </summary>
    private void SetDashboardIcon(object newValue)
    {
        bottomLayer.DashboardIcon = newValue?.ToString();
        topLayer.DashboardIcon = newValue?.ToString();
    }

    public string DiaryLabel
    {
        get => (string)GetValue(DiaryLabelProperty);
        set => SetValue(DiaryLabelProperty, value);
    }

    public string DiaryIcon
    {
        get => (string)GetValue(DiaryIconProperty);
        set => SetValue(DiaryIconProperty, value);
    }

    private void SetDiaryLabel(object newValue)
    {
        bottomLayer.DiaryLabel = newValue?.ToString();
        topLayer.DiaryLabel = newValue?.ToString();
    }

    private void SetDiaryIcon(object newValue)
    {
        bottomLayer.DiaryIcon = newValue?.ToString();
        topLayer.DiaryIcon = newValue?.ToString();
    }

    public bool DiaryVisible
    {
        get => (bool)GetValue(DiaryVisibleProperty);
        set => SetValue(DiaryVisibleProperty, value);
    }

    /// <summary>
    /// The cast cannot fail because the property is typed `bool`. Toggling both layers together
    /// keeps the clipped top layer aligned with the bottom one.
    /// </summary>
    private void SetDiaryVisible(object newValue)
    {
        bottomLayer.DiaryVisible = (bool)newValue;
        topLayer.DiaryVisible = (bool)newValue;
    }

    public string DiaryParentAndStudentLabel
    {
        get => (string)GetValue(DiaryParentAndStudentLabelProperty);
        set => SetValue(DiaryParentAndStudentLabelProperty, value);
    }

    public string DiaryParentAndStudentIcon
    {
        get => (string)GetValue(DiaryParentAndStudentIconProperty);
        set => SetValue(DiaryParentAndStudentIconProperty, value);
    }

    private void SetDiaryParentAndStudentLabel(object newValue)
    {
        bottomLayer.DiaryParentAndStudentLabel = newValue?.ToString();
        topLayer.DiaryParentAndStudentLabel = newValue?.ToString();
    }

    private void SetDiaryParentAndStudentIcon(object newValue)
    {
        bottomLayer.DiaryParentAndStudentIcon = newValue?.ToString();
        topLayer.DiaryParentAndStudentIcon = newValue?.ToString();
    }

    public bool DiaryParentAndStudentVisible
    {
        get => (bool)GetValue(DiaryParentAndStudentVisibleProperty);
        set => SetValue(DiaryParentAndStudentVisibleProperty, value);
    }

    private void SetDiaryParentAndStudentVisible(object newValue)
    {
        bottomLayer.DiaryParentAndStudentVisible = (bool)newValue;
        topLayer.DiaryParentAndStudentVisible = (bool)newValue;
    }


    public string GradesLabel
    {
        get => (string)GetValue(GradesLabelProperty);
        set => SetValue(GradesLabelProperty, value);
    }

    public string GradesIcon
    {
        get => (string)GetValue(GradesIconProperty);
        set => SetValue(GradesIconProperty, value);
    }

    private void SetGradesLabel(object newValue)
    {
        bottomLayer.GradesLabel = newValue?.ToString();
        topLayer.GradesLabel = newValue?.ToString();
    }

    private void SetGradesIcon(object newValue)
    {
        bottomLayer.GradesIcon = newValue?.ToString();
        topLayer.GradesIcon = newValue?.ToString();
    }

    public bool GradesVisible
    {
        get => (bool)GetValue(GradesVisibleProperty);
        set => SetValue(GradesVisibleProperty, value);
    }

    private void SetGradesVisible(object newValue)
    {
        bottomLayer.GradesVisible = (bool)newValue;
        topLayer.GradesVisible = (bool)newValue;
    }

    public string GradesParentAndStudentLabel
    {
        get => (string)GetValue(GradesParentAndStudentLabelProperty);
        set => SetValue(GradesParentAndStudentLabelProperty, value);
    }

    public string GradesParentAndStudentIcon
    {
        get => (string)GetValue(GradesParentAndStudentIconProperty);
        set => SetValue(GradesParentAndStudentIconProperty, value);
    }

    private void SetGradesParentAndStudentLabel(object newValue)
    {
        bottomLayer.GradesParentAndStudentLabel = newValue?.ToString();
        topLayer.GradesParentAndStudentLabel = newValue?.ToString();
    }

    private void SetGradesParentAndStudentIcon(object newValue)
    {
        bottomLayer.GradesParentAndStudentIcon = newValue?.ToString();
        topLayer.GradesParentAndStudentIcon = newValue?.ToString();
    }

    public bool GradesParentAndStudentVisible
    {
        get => (bool)GetValue(GradesParentAndStudentVisibleProperty);
        set => SetValue(GradesParentAndStudentVisibleProperty, value);
    }

    private void SetGradesParentAndStudentVisible(object newValue)
    {
        bottomLayer.GradesParentAndStudentVisible = (bool)newValue;
        topLayer.GradesParentAndStudentVisible = (bool)newValue;
    }


    public string GroupsLabel
    {
        get => (string)GetValue(GroupsLabelProperty);
        set => SetValue(GroupsLabelProperty, value);
    }

    public string GroupsIcon
    {
        get => (string)GetValue(GroupsIconProperty);
        set => SetValue(GroupsIconProperty, value);
    }

    private void SetGroupsLabel(object newValue)
    {
        bottomLayer.GroupsLabel = newValue?.ToString();
        topLayer.GroupsLabel = newValue?.ToString();
    }

    private void SetGroupsIcon(object newValue)
    {
        bottomLayer.GroupsIcon = newValue?.ToString();
        topLayer.GroupsIcon = newValue?.ToString();
    }

    public bool GroupsVisible
    {
        get => (bool)GetValue(GroupsVisibleProperty);
        set => SetValue(GroupsVisibleProperty, value);
    }

    private void SetGroupsVisible(object newValue)
    {
        bottomLayer.GroupsVisible = (bool)newValue;
        topLayer.GroupsVisible = (bool)newValue;
    }

    public string AbsencesLabel
    {
        get => (string)GetValue(AbsencesLabelProperty);
        set => SetValue(AbsencesLabelProperty, value);
    }

    public string AbsencesIcon
    {
        get => (string)GetValue(AbsencesIconProperty);
        set => SetValue(AbsencesIconProperty, value);
    }

    private void SetAbsencesLabel(object newValue)
    {
        bottomLayer.AbsencesLabel = newValue?.ToString();
        topLayer.AbsencesLabel = newValue?.ToString();
    }

    private void SetAbsencesIcon(object newValue)
    {
        bottomLayer.AbsencesIcon = newValue?.ToString();
        topLayer.AbsencesIcon = newValue?.ToString();
    }

    public bool AbsencesVisible
    {
        get => (bool)GetValue(AbsencesVisibleProperty);
        set => SetValue(AbsencesVisibleProperty, value);
    }

    private void SetAbsencesVisible(object newValue)
    {
        bottomLayer.AbsencesVisible = (bool)newValue;
        topLayer.AbsencesVisible = (bool)newValue;
    }

    public string NotificationsLabel
    {
        get => (string)GetValue(NotificationsLabelProperty);
        set => SetValue(NotificationsLabelProperty, value);
    }

    public string NotificationsIcon
    {
        get => (string)GetValue(NotificationsIconProperty);
        set => SetValue(NotificationsIconProperty, value);
    }

    private void SetNotificationsLabel(object newValue)
    {
        bottomLayer.NotificationsLabel = newValue?.ToString();
        topLayer.NotificationsLabel = newValue?.ToString();
    }

    private void SetNotificationsIcon(object newValue)
    {
        bottomLayer.NotificationsIcon = newValue?.ToString();
        topLayer.NotificationsIcon = newValue?.ToString();
    }

    #endregion

    /// <summary>
    /// A resize changes `itemWidth`, so the clip rectangle and thumb must be recomputed for the
    /// same `currentPosition`.
    /// </summary>
    private void TabBarViewSizeChanged(object sender, EventArgs e)
    {
        UpdateAfterPositionChange();
    }

    /// <summary>
    /// Single point where position changes become visible. It rebuilds the clip of the top layer,
    /// hands the position to the thumb and calls `Invalidate`, so the graphics view redraws the
    /// thumb at its new place.
    /// </summary>
    private void UpdateAfterPositionChange()
    {
        topLayer.Clip = GetSelectionClip(currentPosition);
        if (thumbDrawable != null)
        {
            thumbDrawable.Position = currentPosition;
        }
        graphicsView.Invalidate();
    }

    /// <summary>
    /// Jumps straight to a slot index without animation and without raising
    /// `CurrentPageSelectionChanged`. An animation still running under `AnimationKey` keeps writing
    /// `currentPosition` on its later ticks.
    /// </summary>
    public void SetSelection(int value)
    {
        currentPosition = value;
        UpdateAfterPositionChange();
    }

    /// <summary>
    /// Moves the selection smoothly from wherever it currently is to the given slot index.
    /// </summary>
    private async Task AnimateToPosition(int position)
    {
        // Stops any earlier move first, so two animations never write `currentPosition` at once.
        this.AbortAnimation(AnimationKey);

        // Starts from the current, possibly fractional, position so an interrupted move continues
        // from where the thumb is. For a move from 1 to 3, each tick passes a value between 1 and
        // 3 with `SpringOut` easing, roughly every 16 ms over 300 ms.
        new Animation(v =>
        {
            currentPosition = v;
            UpdateAfterPositionChange();
        }, currentPosition, position, Easing.SpringOut).Commit(this, AnimationKey, 16, AnimationLength);

        // The animation itself is not awaited. This delay only makes the returned task complete
        // about when the animation finishes.
        await Task.Delay((int)AnimationLength);
    }

    private Geometry GetSelectionClip(double position)
    {
        // Rectangle covering one slot at the given position. With `itemWidth` 100 and position 1.5
        // mid-animation, it spans x 150 to 250 at full grid height, so the top layer shows exactly
        // that strip.
        return new RectangleGeometry(new Rect(position * itemWidth, 0, itemWidth, buttonsGrid.Height));
    }

    /// <summary>
    /// Complement of the selection clip: one rectangle left of the selected slot and one right of
    /// it. With `itemWidth` 100, width 500 and position 1, these are x 0 to 100 and x 200 to 500.
    /// `Math.Max` keeps the left width from going below zero for a negative position.
    /// </summary>
    private Geometry GetOuterClip(double position)
    {
        var topWidth = Math.Max(position * itemWidth, 0);

        return new GeometryGroup
        {
            Children = new GeometryCollection
            {
                new RectangleGeometry(new Rect(0, 0, topWidth, buttonsGrid.Height)),
                new RectangleGeometry(new Rect((position * itemWidth) + itemWidth, 0, buttonsGrid.Width - (position * itemWidth) - itemWidth, buttonsGrid.Height))
            }
        };
    }

    #region Events

    /// <summary>
    /// `AnimateToPosition` is called without `await`, so the event is raised immediately while the
    /// thumb is still moving.
    /// </summary>
    private void TabButtonClicked(PageType page, int position)
    {
        AnimateToPosition(position);
        CurrentPageSelectionChanged?.Invoke(this, new TabBarEventArgs(page));
    }

    private void DashboardButtonClicked(object sender, EventArgs e)
    {
        TabButtonClicked(PageType.DashboardTabView, 0);
    }

    private void DiaryViewClicked(object sender, EventArgs e)
    {
        // Slot 1 stays at the same index either way; only the reported `PageType` depends on
        // `DiaryVisible`.
        if (DiaryVisible)
        {
            TabButtonClicked(PageType.DiaryTabView, 1);
            return;
        }

        TabButtonClicked(PageType.DiaryParentAndStudentTabView, 1);
    }

    private void GradesViewClicked(object sender, EventArgs e)
    {
        if (GradesVisible)
        {
            TabButtonClicked(PageType.GradesView, 2);
            return;
        }

        TabButtonClicked(PageType.GradesParentAndStudentTabView, 2);
    }

    private void GroupsViewClicked(object sender, EventArgs e)
    {
        if (GroupsVisible)
        {
            TabButtonClicked(PageType.GroupsTabView, 3);
            return;
        }

        // Slot 3 falls back to the absences page when the groups item is hidden.
        TabButtonClicked(PageType.AbsencesTabView, 3);
    }

    /// <summary>
    /// Slot 4 always reports the notification page; there is no visibility switch for it.
    /// </summary>
    private void NotificationViewClicked(object sender, EventArgs e)
    {
        TabButtonClicked(PageType.NotificationTabView, 4);
    }

    #endregion Events

    /// <summary>
    /// Paints the selection thumb as a bar with a flat top edge and rounded bottom corners, sized
    /// to one slot. `Position` is the same slot index as `currentPosition`, and `ItemsCount` sets
    /// how many slots the width is divided into.
    /// </summary>
    private class ThumbDrawable : IDrawable
    {
        private const float Margin = 10;
        private const float ThumbHeight = 10;

        public Color Color { get; set; }

        public double Position { get; set; }

        public int ItemsCount { get; set; }

        public void Draw(ICanvas canvas, RectF dirtyRect)
        {
            canvas.SaveState();
            // The width left after a margin of 10 on each side is split over `ItemsCount`. With a
            // 520-wide rect and 5 items, each slot is 100, and position 2 puts the thumb's left
            // edge at 10 + 200 = 210.
            var itemWidth = (dirtyRect.Width - (Margin * 2)) / ItemsCount;
            var x = Margin + (float)(Position * itemWidth);
            var y = 0;
            var width = itemWidth;
            var height = ThumbHeight;

            // The path runs along the top edge, curves down into the bottom-right corner 10 units
            // in, runs back along the bottom and curves up to the start. This gives a 10-high bar
            // with rounded lower corners.
            var path = new PathF();
            path.MoveTo(x, y);
            path.LineTo(x + width, y);
            path.QuadTo(x + width, y + height, x + width - 10, y + height);
            path.LineTo(x + 10, y + height);
            path.QuadTo(x, y + height, x, y);
            path.Close();

            // The fill is set inside a `SaveState`/`RestoreState` pair, so the paint change does
            // not leak into other drawing on the same canvas.
            canvas.SetFillPaint(new SolidPaint(Color), dirtyRect);
            canvas.FillPath(path);

            canvas.RestoreState();
        }
    }
}
