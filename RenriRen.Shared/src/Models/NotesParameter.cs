/*
 * Carries optional notes plus a TaskCompletionSource the receiver completes with a
 * NotesResultModel.
 */
using RenriRen.Shared.Services;
using RDC.Maui.Common.Interfaces;

namespace RenriRen.Shared.Models;

public record NotesParameter(string? notes,TaskCompletionSource<NotesResultModel> resultTask) : IParameters
{
}
