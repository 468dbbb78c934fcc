/*
 * Implements a tab bar as a Grid whose tabs (dashboard, diary, grades, groups, absences,
 * notifications, plus parent-and-student variants of diary and grades) are configured through
 * bindable properties. Each label, icon and visibility property registers a change callback that
 * casts the bindable back to TabBarLayer and forwards the new value to a private Set method. That
 * method writes the value straight onto a named child element that InitializeComponent creates.
 * Because MAUI raises propertyChanged only when a value differs from the current one, a child
 * keeps whatever its XAML declares until its property is set to something other than the default.
 */
namespace RenriRen.Shared.Controls
{
    public partial class TabBarLayer : Grid
    {
        /// <summary>
        /// Tab tint with a LightSlateGray default. Unlike every other property here it registers no
        /// change callback, so nothing in this class pushes it onto a child; it can only affect the
        /// view through bindings that read it.
        /// </summary>
        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(TabBarLayer), Colors.LightSlateGray, BindingMode.OneWay);

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        /// <summary>
        /// The lambda's second parameter, named value, actually receives the old value and is
        /// ignored; only newValue is forwarded. Every property below follows this same shape,
        /// differing only in the Set method it calls.
        /// </summary>
        public static readonly BindableProperty DashboardLabelProperty =
            BindableProperty.Create(nameof(DashboardLabel), typeof(string), typeof(TabBarLayer), string.Empty, BindingMode.OneWay,
            propertyChanged: (bindable, value, newValue) =>
            {
                // The hard cast holds because the property is registered with TabBarLayer as its
                // declaring type, so MAUI invokes this callback only on TabBarLayer instances.
                var control = (TabBarLayer)bindable;
                control.SetDashboardLabel(newValue);
            });

        public string DashboardLabel
        {
            get => (string)GetValue(DashboardLabelProperty);
            set => SetValue(DashboardLabelProperty, value);
        }

        /// <summary>
        /// A null value (a binding to a null source) clears the label. The same applies to every
        /// Set...Label and Set...Icon method.
        /// </summary>
        private void SetDashboardLabel(object newValue)
        {
            DashboardLabelItem.Text = newValue?.ToString();
        }

        /// <summary>
        /// Icon paths are stored as strings rather than ImageSource so they can be bound from plain
        /// string values; the conversion happens in SetDashboardIcon.
        /// </summary>
        public static readonly BindableProperty DashboardIconProperty =
            BindableProperty.Create(nameof(DashboardIcon), typeof(string), typeof(TabBarLayer), string.Empty, BindingMode.OneWay,
            propertyChanged: (bindable, value, newValue) =>
            {
                var control = (TabBarLayer)bindable;
                control.SetDashboardIcon(newValue);
            });

        private void SetDashboardIcon(object newValue)
        {
            // The string goes through ImageSource's implicit conversion from string, which yields
            // a URI source for an absolute non-file URI and a file source otherwise, e.g.
            // "home.png" becomes a file image.
            DashboardIconItem.Source = newValue?.ToString();
        }

        public string DashboardIcon
        {
            get => (string)GetValue(DashboardIconProperty);
            set => SetValue(DashboardIconProperty, value);
        }

        /// <summary>
        /// Diary label text, applied to DiaryLabelItem by SetDiaryLabel.
        /// </summary>
        public static readonly BindableProperty DiaryLabelProperty =
            BindableProperty.Create(nameof(DiaryLabel), typeof(string), typeof(TabBarLayer), string.Empty, BindingMode.OneWay,
            propertyChanged: (bindable, value, newValue) =>
            {
                var control = (TabBarLayer)bindable;
                control.SetDiaryLabel(newValue);
            });

        public string DiaryLabel
        {
            get => (string)GetValue(DiaryLabelProperty);
            set => SetValue(DiaryLabelProperty, value);
        }

        /// <summary>
        /// Diary icon string, converted to an image source by SetDiaryIcon.
        /// </summary>
        public static readonly BindableProperty DiaryIconProperty =
            BindableProperty.Create(nameof(DiaryIcon), typeof(string), typeof(TabBarLayer), string.Empty, BindingMode.OneWay,
            propertyChanged: (bindable, value, newValue) =>
            {
                var control = (TabBarLayer)bindable;
                control.SetDiaryIcon(newValue);
            });

        public string DiaryIcon
        {
            get => (string)GetValue(DiaryIconProperty);
            set => SetValue(DiaryIconProperty, value);
        }

        /// <summary>
        /// Visibility defaults to true, and the callback does not run for the default. So DiaryItem
        /// starts with its XAML visibility. Setting false then calls SetDiaryVisible(false), and
        /// setting true again calls it with true. Setting true while the value is already true does
        /// nothing.
        /// </summary>
        public static readonly BindableProperty DiaryVisibleProperty =
            BindableProperty.Create(nameof(DiaryVisible), typeof(bool), typeof(TabBarLayer), true, BindingMode.OneWay,
            propertyChanged: (bindable, value, newValue) =>
            {
                var control = (TabBarLayer)bindable;
                control.SetDiaryVisible(newValue);
            });

        public bool DiaryVisible
        {
            get => (bool)GetValue(DiaryVisibleProperty);
            set => SetValue(DiaryVisibleProperty, value);
        }

        /// <summary>
        /// Label for the parent-and-student diary tab, a separate child element from the plain
        /// diary tab; the two have independent label, icon and visibility properties.
        /// </summary>
        public static readonly BindableProperty DiaryParentAndStudentLabelProperty =
            BindableProperty.Create(nameof(DiaryParentAndStudentLabel), typeof(string), typeof(TabBarLayer), string.Empty, BindingMode.OneWay,
            propertyChanged: (bindable, value, newValue) =>
            {
                var control = (TabBarLayer)bindable;
                control.SetDiaryParentAndStudentLabel(newValue);
            });

        public string DiaryParentAndStudentLabel
        {
            get => (string)GetValue(DiaryParentAndStudentLabelProperty);
            set => SetValue(DiaryParentAndStudentLabelProperty, value);
        }

        public static readonly BindableProperty DiaryParentAndStudentIconProperty =
            BindableProperty.Create(nameof(DiaryParentAndStudentIcon), typeof(string), typeof(TabBarLayer), string.Empty, BindingMode.OneWay,
            propertyChanged: (bindable, value, newValue) =>
            {
                var control = (TabBarLayer)bindable;
                control.SetDiaryParentAndStudentIcon(newValue);
            });

        public string DiaryParentAndStudentIcon
        {
            get => (string)GetValue(DiaryParentAndStudentIconProperty);
            set => SetValue(DiaryParentAndStudentIconProperty, value);
        }

        /// <summary>
        /// Visibility of the parent-and-student diary tab, independent of DiaryVisible, so a page
        /// can show either tab, both or neither.
        /// </summary>
        public static readonly BindableProperty DiaryParentAndStudentVisibleProperty =
            BindableProperty.Create(nameof(DiaryParentAndStudentVisible), typeof(bool), typeof(TabBarLayer), true, BindingMode.OneWay,
            propertyChanged: (bindable, value, newValue) =>
            {
                var control = (TabBarLayer)bindable;
                control.SetDiaryParentAndStudentVisible(newValue);
            });

        public bool DiaryParentAndStudentVisible
        {
            get => (bool)GetValue(DiaryParentAndStudentVisibleProperty);
            set => SetValue(DiaryParentAndStudentVisibleProperty, value);
        }

        /// <summary>
        /// Grades label, applied to GradesLabelItem by SetGradesLabel.
        /// </summary>
        public static readonly BindableProperty GradesLabelProperty =
            BindableProperty.Create(nameof(GradesLabel), typeof(string), typeof(TabBarLayer), string.Empty, BindingMode.OneWay,
            propertyChanged: (bindable, value, newValue) =>
            {
                var control = (TabBarLayer)bindable;
                control.SetGradesLabel(newValue);
            });

        public string GradesLabel
        {
            get => (string)GetValue(GradesLabelProperty);
            set => SetValue(GradesLabelProperty, value);
        }

        public static readonly BindableProperty GradesIconProperty =
            BindableProperty.Create(nameof(GradesIcon), typeof(string), typeof(TabBarLayer), string.Empty, BindingMode.OneWay,
            propertyChanged: (bindable, value, newValue) =>
            {
                var control = (TabBarLayer)bindable;
                control.SetGradesIcon(newValue);
            });

        public string GradesIcon
        {
            get => (string)GetValue(GradesIconProperty);
            set => SetValue(GradesIconProperty, value);
        }

        /// <summary>
        /// Grades tab visibility, default true, toggling GradesItem through SetGradesVisible.
        /// </summary>
        public static readonly BindableProperty GradesVisibleProperty =
            BindableProperty.Create(nameof(GradesVisible), typeof(bool), typeof(TabBarLayer), true, BindingMode.OneWay,
            propertyChanged: (bindable, value, newValue) =>
            {
                var control = (TabBarLayer)bindable;
                control.SetGradesVisible(newValue);
            });

        public bool GradesVisible
        {
            get => (bool)GetValue(GradesVisibleProperty);
            set => SetValue(GradesVisibleProperty, value);
        }

        /// <summary>
        /// Label for the parent-and-student grades tab, kept separate from the plain grades tab in
        /// the same way as the diary pair.
        /// </summary>
        public static readonly BindableProperty GradesParentAndStudentLabelProperty =
            BindableProperty.Create(nameof(GradesParentAndStudentLabel), typeof(string), typeof(TabBarLayer), string.Empty, BindingMode.OneWay,
            propertyChanged: (bindable, value, newValue) =>
            {
                var control = (TabBarLayer)bindable;
                control.SetGradesParentAndStudentLabel(newValue);
            });

        public string GradesParentAndStudentLabel
        {
            get => (string)GetValue(GradesParentAndStudentLabelProperty);
            set => SetValue(GradesParentAndStudentLabelProperty, value);
        }

        public static readonly BindableProperty GradesParentAndStudentIconProperty =
            BindableProperty.Create(nameof(GradesParentAndStudentIcon), typeof(string), typeof(TabBarLayer), string.Empty, BindingMode.OneWay,
            propertyChanged: (bindable, value, newValue) =>
            {
                var control = (TabBarLayer)bindable;
                control.SetGradesParentAndStudentIcon(newValue);
            });

        public string GradesParentAndStudentIcon
        {
            get => (string)GetValue(GradesParentAndStudentIconProperty);
            set => SetValue(GradesParentAndStudentIconProperty, value);
        }

        /// <summary>
        /// Visibility of the parent-and-student grades tab, independent of GradesVisible.
        /// </summary>
        public static readonly BindableProperty GradesParentAndStudentVisibleProperty =
            BindableProperty.Create(nameof(GradesParentAndStudentVisible), typeof(bool), typeof(TabBarLayer), true, BindingMode.OneWay,
            propertyChanged: (bindable, value, newValue) =>
            {
                var control = (TabBarLayer)bindable;
                control.SetGradesParentAndStudentVisible(newValue);
            });

        public bool GradesParentAndStudentVisible
        {
            get => (bool)GetValue(GradesParentAndStudentVisibleProperty);
            set => SetValue(GradesParentAndStudentVisibleProperty, value);
        }

        /// <summary>
        /// Groups label, applied to GroupsLabelItem.
        /// </summary>
        public static readonly BindableProperty GroupsLabelProperty =
            BindableProperty.Create(nameof(GroupsLabel), typeof(string), typeof(TabBarLayer), string.Empty, BindingMode.OneWay,
            propertyChanged: (bindable, value, newValue) =>
            {
                var control = (TabBarLayer)bindable;
                control.SetGroupsLabel(newValue);
            });

        public string GroupsLabel
        {
            get => (string)GetValue(GroupsLabelProperty);
            set => SetValue(GroupsLabelProperty, value);
        }

        public static readonly BindableProperty GroupsIconProperty =
            BindableProperty.Create(nameof(GroupsIcon), typeof(string), typeof(TabBarLayer), string.Empty, BindingMode.OneWay,
            propertyChanged: (bindable, value, newValue) =>
            {
                var control = (TabBarLayer)bindable;
                control.SetGroupsIcon(newValue);
            });

        public string GroupsIcon
        {
            get => (string)GetValue(GroupsIconProperty);
            set => SetValue(GroupsIconProperty, value);
        }

        /// <summary>
        /// Groups tab visibility, default true, forwarded to GroupsItem.IsVisible.
        /// </summary>
        public static readonly BindableProperty GroupsVisibleProperty =
            BindableProperty.Create(nameof(GroupsVisible), typeof(bool), typeof(TabBarLayer), true, BindingMode.OneWay,
            propertyChanged: (bindable, value, newValue) =>
            {
                var control = (TabBarLayer)bindable;
                control.SetGroupsVisible(newValue);
            });

        public bool GroupsVisible
        {
            get => (bool)GetValue(GroupsVisibleProperty);
            set => SetValue(GroupsVisibleProperty, value);
        }

        /// <summary>
        /// Absences label, applied to AbsencesLabelItem.
        /// </summary>
        public static readonly BindableProperty AbsencesLabelProperty =
            BindableProperty.Create(nameof(AbsencesLabel), typeof(string), typeof(TabBarLayer), string.Empty, BindingMode.OneWay,
            propertyChanged: (bindable, value, newValue) =>
            {
                var control = (TabBarLayer)bindable;
                control.SetAbsencesLabel(newValue);
            });

        public string AbsencesLabel
        {
            get => (string)GetValue(AbsencesLabelProperty);
            set => SetValue(AbsencesLabelProperty, value);
        }

        public static readonly BindableProperty AbsencesIconProperty =
            BindableProperty.Create(nameof(AbsencesIcon), typeof(string), typeof(TabBarLayer), string.Empty, BindingMode.OneWay,
            propertyChanged: (bindable, value, newValue) =>
            {
                var control = (TabBarLayer)bindable;
                control.SetAbsencesIcon(newValue);
            });

        public string AbsencesIcon
        {
            get => (string)GetValue(AbsencesIconProperty);
            set => SetValue(AbsencesIconProperty, value);
        }

        /// <summary>
        /// Absences tab visibility, default true, forwarded to AbsencesItem.IsVisible.
        /// </summary>
        public static readonly BindableProperty AbsencesVisibleProperty =
            BindableProperty.Create(nameof(AbsencesVisible), typeof(bool), typeof(TabBarLayer), true, BindingMode.OneWay,
            propertyChanged: (bindable, value, newValue) =>
            {
                var control = (TabBarLayer)bindable;
                control.SetAbsencesVisible(newValue);
            });

        public bool AbsencesVisible
        {
            get => (bool)GetValue(AbsencesVisibleProperty);
            set => SetValue(AbsencesVisibleProperty, value);
        }

        /// <summary>
        /// Notifications label. The notifications tab has only label and icon properties here, so
        /// its visibility is whatever its XAML sets.
        /// </summary>
        public static readonly BindableProperty NotificationsLabelProperty =
            BindableProperty.Create(nameof(NotificationsLabel), typeof(string), typeof(TabBarLayer), string.Empty, BindingMode.OneWay,
            propertyChanged: (bindable, value, newValue) =>
            {
                var control = (TabBarLayer)bindable;
                control.SetNotificationsLabel(newValue);
            });

        public string NotificationsLabel
        {
            get => (string)GetValue(NotificationsLabelProperty);
            set => SetValue(NotificationsLabelProperty, value);
        }

        public static readonly BindableProperty NotificationsIconProperty =
            BindableProperty.Create(nameof(NotificationsIcon), typeof(string), typeof(TabBarLayer), string.Empty, BindingMode.OneWay,
            propertyChanged: (bindable, value, newValue) =>
            {
                var control = (TabBarLayer)bindable;
                control.SetNotificationsIcon(newValue);
            });

        public string NotificationsIcon
        {
            get => (string)GetValue(NotificationsIconProperty);
            set => SetValue(NotificationsIconProperty, value);
        }

        /// <summary>
        /// Construction order matters: the named children must exist before any property callback
        /// can write to them.
        /// </summary>
        public TabBarLayer()
        {
            // Creates the named child elements (DiaryItem, GradesLabelItem and the rest) that
            // every Set method dereferences. A callback that ran before this call would find them
            // null.
            InitializeComponent();
            // Makes bindings inside the control's own XAML resolve against these properties. It
            // also replaces any inherited context, so a binding a consuming page puts on this
            // control's attributes resolves against the control itself unless it names its own
            // Source.
            this.BindingContext = this;
        }

        /// <summary>
        /// Each Set method below writes one value to one named child and nothing else. Label
        /// setters assign Text, icon setters assign Source, and visibility setters assign
        /// IsVisible.
        /// </summary>
        private void SetDiaryLabel(object newValue)
        {
            DiaryLabelItem.Text = newValue?.ToString();
        }

        private void SetDiaryIcon(object newValue)
        {
            // Same string-to-ImageSource conversion as SetDashboardIcon.
            DiaryIconItem.Source = newValue?.ToString();
        }

        private void SetDiaryVisible(object newValue)
        {
            // The unboxing cast relies on the property being typed bool, so newValue is a boxed
            // bool.
            DiaryItem.IsVisible = (bool)newValue;
        }

        /// <summary>
        /// Writes to the parent-and-student diary label, not the plain diary label.
        /// </summary>
        private void SetDiaryParentAndStudentLabel(object newValue)
        {
            DiaryParentAndStudentLabelItem.Text = newValue?.ToString();
        }

        private void SetDiaryParentAndStudentIcon(object newValue)
        {
            // Icon for the parent-and-student diary tab, converted the same way as the other
            // icons.
            DiaryParentAndStudentIconItem.Source = newValue?.ToString();
        }

        private void SetDiaryParentAndStudentVisible(object newValue)
        {
            // Hides or shows the whole parent-and-student diary item (label and icon together),
            // unboxing the bool as SetDiaryVisible does.
            DiaryParentAndStudentItem.IsVisible = (bool)newValue;
        }

        private void SetGradesLabel(object newValue)
        {
            // Grades label text; a null source leaves the label empty.
            GradesLabelItem.Text = newValue?.ToString();
        }

        private void SetGradesIcon(object newValue)
        {
            // Grades icon, converted from string like the others.
            GradesIconItem.Source = newValue?.ToString();
        }

        private void SetGradesVisible(object newValue)
        {
            // Unboxes the bool from GradesVisibleProperty and applies it to the whole grades item.
            GradesItem.IsVisible = (bool)newValue;
        }

        private void SetGradesParentAndStudentLabel(object newValue)
        {
            // Writes to the parent-and-student grades label, distinct from GradesLabelItem.
            GradesParentAndStudentLabelItem.Text = newValue?.ToString();
        }

        private void SetGradesParentAndStudentIcon(object newValue)
        {
            // Icon for the parent-and-student grades tab.
            GradesParentAndStudentIconItem.Source = newValue?.ToString();
        }

        private void SetGradesParentAndStudentVisible(object newValue)
        {
            // Shows or hides the parent-and-student grades item as a unit.
            GradesParentAndStudentItem.IsVisible = (bool)newValue;
        }

        private void SetGroupsLabel(object newValue)
        {
            // Groups label text.
            GroupsLabelItem.Text = newValue?.ToString();
        }

        private void SetGroupsIcon(object newValue)
        {
            // Groups icon, converted from string.
            GroupsIconItem.Source = newValue?.ToString();
        }

        private void SetGroupsVisible(object newValue)
        {
            // Applies GroupsVisible to the whole groups item.
            GroupsItem.IsVisible = (bool)newValue;
        }

        private void SetAbsencesLabel(object newValue)
        {
            // Absences label text.
            AbsencesLabelItem.Text = newValue?.ToString();
        }

        private void SetAbsencesIcon(object newValue)
        {
            // Absences icon, converted from string.
            AbsencesIconItem.Source = newValue?.ToString();
        }

        private void SetAbsencesVisible(object newValue)
        {
            // Applies AbsencesVisible to the whole absences item.
            AbsencesItem.IsVisible = (bool)newValue;
        }

        private void SetNotificationsLabel(object newValue)
        {
            // Notifications label text; this and SetNotificationsIcon are the only setters for the
            // notifications tab.
            NotificationsLabelItem.Text = newValue?.ToString();
        }

        private void SetNotificationsIcon(object newValue)
        {
            // Notifications icon, converted from string like every other icon setter.
            NotificationsIconItem.Source = newValue?.ToString();
        }
    }
}
