/*
 * Shows a notes text in a popup and reports the outcome through a TaskCompletionSource that the
 * caller supplies in a NotesParameter. OnApplyParameters must run before either command, since it
 * loads the text and the completion source and decides whether the notes are editable. Save
 * resolves the source with the current text and OkResult true. Cancel resolves it with an empty
 * text and OkResult false. Both then close the popup.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmHelpers;
using MvvmHelpers.Commands;
using ABPConnector;
using RenriRen.Shared.Dtos;
using RenriRen.Shared.Helpers;
using RenriRen.Shared.Infrastructure.BaseUI;
using RenriRen.Shared.Infrastructure.Interfaces;
using RenriRen.Shared.Localize;
using RenriRen.Shared.Models;
using RenriRen.Shared.Models.Grades;
using RenriRen.Shared.Services.Interfaces;
using RDC.Maui.Common;
using RDC.Maui.Common.Interfaces;

namespace RenriRen.Shared.Area.Teacher.ViewModel
{
    public class NotesViewModel : BasePageViewModel
    {
        #region PUBLIC PROPERTIES
        public ICommand CancelCommand { get; private set; }
        public ICommand SaveNotesCommand { get; private set; }
        #endregion

        #region PRIVATE PROPERTIES
        private string _Notes;
        public string Notes { get => _Notes; set => SetProperty(ref _Notes, value); }

        #endregion

        #region PRIVATE PROPERTIES

        private bool _CanChangeNotes;
        public bool CanChangeNotes { get => _CanChangeNotes; set => SetProperty(ref _CanChangeNotes, value); }

        private string _OkButtonLabel;
        public string OkButtonLabel { get => _OkButtonLabel; set => SetProperty(ref _OkButtonLabel, value); }
        #endregion

        public NotesViewModel(IDependencyObj dependencyObj) : base(dependencyObj)
        {
            CancelCommand = new AsyncCommand(CancelNotes);
            SaveNotesCommand = new AsyncCommand(SaveNotes);
        }

        /// <summary>
        /// Completion source supplied by the caller and awaited by it; null means the popup was
        /// opened only to show the notes.
        /// </summary>
        TaskCompletionSource<NotesResultModel> ChangeNotes;

        public override void OnApplyParameters(IParameters parameters)
        {
            base.OnApplyParameters(parameters);

            // The parameters must be a NotesParameter: any other type throws InvalidCastException
            // here, and null fails on the next line.
            var notesParameter = (NotesParameter)parameters;
            Notes = notesParameter.notes;
            ChangeNotes = notesParameter.resultTask;
            // Editing is allowed only when the caller can receive a result, so a caller passing a
            // null resultTask gets a view-only popup.
            CanChangeNotes = ChangeNotes != null;
            // An editable popup gets the localized "Save" label; a view-only one shows the literal
            // "Ok".
            OkButtonLabel = CanChangeNotes ? LocalizeText.GetLocalize("Save") : "Ok";
        }

        private async Task SaveNotes()
        {
            if (ChangeNotes != null)
            {
                // Each popup instance resolves it at most once; a second Save or Cancel is ignored.
                ChangeNotes.TrySetResult(new NotesResultModel() { Notes = Notes, OkResult = true });
            }

            await ClosePopupAsync().ConfigureAwait(false);
        }

        private async Task CancelNotes()
        {
            if (ChangeNotes != null)
            {
                // Cancel reports an empty string, not the original notes, so callers must check
                // OkResult before using Notes.
                ChangeNotes.TrySetResult(new NotesResultModel() { Notes = "", OkResult = false });
            }

            await ClosePopupAsync().ConfigureAwait(false);
        }
    }
}
