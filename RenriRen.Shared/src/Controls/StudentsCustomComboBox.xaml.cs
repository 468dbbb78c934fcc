/*
 * A Grid-based picker that shows one selected student's initials, names and photo, and lets the
 * user choose another from a popup. On tap, the Childrens collection is passed to a popup taken
 * from the service container. A non-null result is written to the two-way SelectedChildren
 * property, whose change callback redraws the display.
 */
using CommunityToolkit.Maui.Views;
using RenriRen.Shared.Models.Users;
using MvvmHelpers;
using RDC.Maui.Common;

namespace RenriRen.Shared.Controls;

public partial class StudentsCustomComboBox : Grid
{
	public static readonly BindableProperty ChildrensProperty = BindableProperty.Create(nameof(Childrens),
		typeof(ObservableRangeCollection<ParentStudentModel>), typeof(StudentsCustomComboBox), default, propertyChanged:null);

	public ObservableRangeCollection<ParentStudentModel> Childrens
	{
		get => (ObservableRangeCollection<ParentStudentModel>)GetValue(ChildrensProperty);
		set => SetValue(ChildrensProperty, value);
	}

	public static readonly BindableProperty SelectedChildrenProperty = BindableProperty.Create(nameof(SelectedChildren),
		typeof(ParentStudentModel), typeof(StudentsCustomComboBox), null, BindingMode.TwoWay, 
		propertyChanged: SelectedChildrenPropertyChanged);

	public ParentStudentModel SelectedChildren
	{
		get => (ParentStudentModel)GetValue(SelectedChildrenProperty);
		set => SetValue(SelectedChildrenProperty, value);
	}

	/// <summary>
	/// Bindable property callbacks are static, so this forwards the new value to the owning control
	/// instance.
	/// </summary>
	static void SelectedChildrenPropertyChanged(BindableObject bindable, object oldValue, object newValue)
	{
		((StudentsCustomComboBox)bindable).SetSelectedChildrenPropertyChanged((ParentStudentModel)newValue);
	}
	private async void SetSelectedChildrenPropertyChanged(ParentStudentModel newValue)
	{
		await MainThreadHelper.ExecuteOnMainThread(async () => 
		{
			// A null value clears the labels and the avatar, because each `?.` access yields null.
			selectedNameFirstLetters.Text = newValue?.NameFirstLetters;
			selectedStudentFirstName.Text = newValue?.StudentFirstName;
			selectedStudentLastName.Text = newValue?.StudentLastName;
			avatarView.ImageSource = newValue?.Photo;
		}).ConfigureAwait(false);
	}
	public StudentsCustomComboBox()
	{
		InitializeComponent();
	}

	private async void SelectedStudent_Tapped(object sender, TappedEventArgs e)
	{
		var popup = ServiceHelper.GetService(typeof(StudentsCustomComboBoxPopupList)) as StudentsCustomComboBoxPopupList;
		// The list is handed over before the popup is shown, so it offers the current Childrens.
		await popup.SetChildrens(Childrens).ConfigureAwait(false);
		await MainThreadHelper.ExecuteOnMainThread(async () => 
		{
			var result = await Application.Current.MainPage.ShowPopupAsync(popup).ConfigureAwait(false);

			// A null result leaves the current selection unchanged.
			if (result != null)
			{
				// Setting the property fires SelectedChildrenPropertyChanged to refresh the
				// display and pushes the choice back through the two-way binding.
				SelectedChildren = (ParentStudentModel)result;
			}
		}).ConfigureAwait(false);
	}
}
