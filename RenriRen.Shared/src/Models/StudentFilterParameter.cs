/*
 * Immutable record with a student id and a flag defaulting to false.
 */
#nullable disable
using RDC.Maui.Common.Interfaces;

namespace RenriRen.Shared.Models;
public record StudentFilterParameter(int StudentId, bool returnToStudentGrades = false) : IParameters
{

}
