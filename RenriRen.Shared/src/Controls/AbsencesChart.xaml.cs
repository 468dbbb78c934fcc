/*
 * A grid control that shows a number and a label inside a colored border: each of its three
 * one-way bindable properties pushes its new value straight to a named XAML element. Number fills
 * the border label, Type fills the detail label, and Color drives both the stroke and the detail
 * text, so these elements keep their XAML values until a value arrives.
 */
using RenriRen.Shared.Controls;

namespace RenriRen.Shared.Controls;

public partial class AbsencesChart : Grid
{
	public static readonly BindableProperty NumberProperty = BindableProperty.Create(nameof(Number), typeof(string), typeof(AbsencesChart), null, BindingMode.OneWay, propertyChanged: NumberPropertyChanged);

	public static readonly BindableProperty TypeProperty = BindableProperty.Create(nameof(Type), typeof(string), typeof(AbsencesChart), null, BindingMode.OneWay, propertyChanged: TypePropertyChanged);

	public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(AbsencesChart), null, BindingMode.OneWay, propertyChanged: ColorPropertyChanged);

	public AbsencesChart()
	{
		InitializeComponent();
	}

	public string Number
	{
		get => (string)GetValue(NumberProperty);
		set => SetValue(NumberProperty, value);
	}

	/// <summary>
	/// Static callback required by BindableProperty: it casts the owner and forwards only the new
	/// value to the instance handler of the same name.
	/// </summary>
	private static void NumberPropertyChanged(BindableObject bindable, object oldValue, object newValue)
	{
		((AbsencesChart)bindable).NumberPropertyChanged((string)newValue);
	}

	private void NumberPropertyChanged(string newValue)
	{
		borderLabel.Text = newValue;
	}

	public string Type
	{
		get => (string)GetValue(TypeProperty);
		set => SetValue(TypeProperty, value);
	}

	private static void TypePropertyChanged(BindableObject bindable, object oldValue, object newValue)
	{
		((AbsencesChart)bindable).TypePropertyChanged((string)newValue);
	}

	private void TypePropertyChanged(string newValue)
	{
		detailLabel.Text = newValue;
	}

	public Color Color
	{
		get => (Color)GetValue(ColorProperty);
		set => SetValue(ColorProperty, value);
	}

	private static void ColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
	{
		((AbsencesChart)bindable).ColorPropertyChanged((Color)newValue);
	}

	/// <summary>
	/// One color sets both elements, so the border and its detail text always change together.
	/// </summary>
	private void ColorPropertyChanged(Color newValue)
	{
		border.Stroke = newValue;
		detailLabel.TextColor = newValue;
	}
}
