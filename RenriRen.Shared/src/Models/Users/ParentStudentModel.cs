/*
 * Extends the parent-side student DTO with an observable photo and initials, a combined display
 * name and a readable ToString. Name is recomputed from the inherited first and last names and
 * raises no change event of its own.
 */
using RenriRen.Shared.Dtos;
using System.ComponentModel;

namespace RenriRen.Shared.Models.Users;
/// <summary>
/// Photo and NameFirstLetters arrive after the child's card is shown, so their setters raise change events.
/// </summary>
public class ParentStudentModel : ParentStudentDto, INotifyPropertyChanged
{
    private ImageSource photo;
    /// <summary>
    /// Raises PropertyChanged on every assignment, even when the new value equals the old one.
    /// </summary>
    public ImageSource Photo { get => photo; set { photo = value; RaisePropertyChanged(nameof(Photo)); } }
    private string nameFirstLetters;
    public string NameFirstLetters { get => nameFirstLetters; set { nameFirstLetters = value; RaisePropertyChanged(nameof(NameFirstLetters)); } }

    /// <summary>
    /// Joined with one space, so a missing last name leaves a trailing space.
    /// </summary>
    public string Name => StudentFirstName + " " + StudentLastName;

    /// <summary>
    /// Yields text such as ParentStudentModel Name:First Last wherever the object is shown through
    /// ToString.
    /// </summary>
    public override string ToString()
    {
        return "ParentStudentModel" + " Name:" + Name;
    }

    public event PropertyChangedEventHandler PropertyChanged;
    protected void RaisePropertyChanged(string name)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
