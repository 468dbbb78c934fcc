/*
 * Drives a popup that shows one of three content kinds, a web page, a PDF or a photo, picked by a
 * PopupViewParameter. OnApplyParameters stores the parameter and hides every view, and
 * OnNavigatedTo, which relies on that stored parameter, then turns on the matching view and fills
 * its source. PDF content is fetched through the profile service as base64 text and decoded into a
 * stream, behind a busy flag that skips overlapping loads.
 */
using CommunityToolkit.Mvvm.Messaging;
using RenriRen.Shared.Infrastructure.Interfaces;
using RenriRen.Shared.Models;
using RenriRen.Shared.Services.Interfaces;
using Syncfusion.Maui.Calendar;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using RenriRen.Shared.Infrastructure.BaseUI;
using CommunityToolkit.Maui.Views;
using RDC.Maui.Common.Interfaces;
using Mopups.Services;
using static System.Net.WebRequestMethods;
using MvvmHelpers.Commands;
using Syncfusion.Maui.PdfViewer;
using CommunityToolkit.Maui.Core.Extensions;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Graphics;

namespace RenriRen.Shared.Area.Courses.ViewModel;

public class PopupContentViewModel : BasePageViewModel
{
    private readonly IProfileAppService ProfileAppService;
    private bool _isBusy;

    /// <summary>
    /// Guards _isBusy so that checking and setting the flag in SafeExecuteAsync happen as one step
    /// across threads.
    /// </summary>
    private readonly object _lock = new object();
    public PopupContentViewModel(IDependencyObj dependencyObj, IProfileAppService profileAppService) : base(dependencyObj)

    {
        ProfileAppService = profileAppService;

    }





    /// <summary>
    /// Set in OnApplyParameters and read in OnNavigatedTo without a null check, so parameters must
    /// be applied first.
    /// </summary>
    PopupViewParameter popupViewParameter;
    #region Properties

     bool _ShowWebView;
    public bool ShowWebView
    {
        get
        {
            return _ShowWebView;
        }
        set { SetProperty(ref _ShowWebView, value, nameof(ShowWebView)); }
    }
    
    bool _ShowPdfViewer;
    public bool ShowPdfViewer
    {
        get
        {
            return _ShowPdfViewer;
        }
        set { SetProperty(ref _ShowPdfViewer, value, nameof(ShowPdfViewer)); }
    }
    
    bool _ShowPhotoView;
    public bool ShowPhotoView
    {
        get
        {
            return _ShowPhotoView;
        }
        set { SetProperty(ref _ShowPhotoView, value, nameof(ShowPhotoView)); }
    }
    
    string _WebViewSource;
    public string WebViewSource
    {
        get
        {
            return _WebViewSource;
        }
        set { SetProperty(ref _WebViewSource, value, nameof(WebViewSource)); }
    }
    
    Stream _PdfDocument;
    public Stream PdfDocument
    {
        get
        {
            return _PdfDocument;
        }
        set { SetProperty(ref _PdfDocument, value, nameof(PdfDocument)); }
    }

    ImageSource _PhotoSource;
    public ImageSource PhotoSource
    {
        get
        {
            return _PhotoSource;
        }
        set { SetProperty(ref _PhotoSource, value, nameof(PhotoSource)); }
    }

    #endregion


    public override void OnApplyParameters(IParameters parameters)
    {
        base.OnApplyParameters(parameters);

        popupViewParameter = (PopupViewParameter)parameters;
        // All views start hidden so that nothing from an earlier opening shows before
        // OnNavigatedTo picks the content type.
        ShowPhotoView = false;
        ShowPdfViewer = false;
        ShowWebView = false;
    }

    public async override void OnNavigatedTo()
    {
        base.OnNavigatedTo();

        // Each flag is compared against the same content type, so at most one view is shown. The
        // web source is copied whatever the type.
        ShowWebView = popupViewParameter.popupContentType == PopupContentType.WebView;

        ShowPdfViewer = popupViewParameter.popupContentType == PopupContentType.PDF;

        WebViewSource = popupViewParameter.webViewSource;

        // The PDF is fetched only for PDF content with a non-empty id. The photo flag below is set
        // only after this await finishes.
        if (!string.IsNullOrEmpty(popupViewParameter.pdfId) && ShowPdfViewer)
        {
           

            await SafeExecuteAsync(async () =>
            {
                await LoadPdfDocumentAsync(popupViewParameter.pdfId);
            });


        }

        if (popupViewParameter.imageSource != null)
        {

            PhotoSource = popupViewParameter.imageSource;
        }
        ShowPhotoView = popupViewParameter.popupContentType == PopupContentType.Photo;
        
        }
    private async Task LoadPdfDocumentAsync(string pdfId)
    {
        try
        {
            // Guid.Parse throws on a malformed id, and ProfilePicture is decoded as base64. Any
            // exception is logged below and leaves PdfDocument unchanged.
            var pdfData = await ProfileAppService.GetProfilePictureById(Guid.Parse(pdfId));

            // The stream is assigned on the main thread because PdfDocument raises a change
            // notification for the bound viewer.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                PdfDocument = new MemoryStream(Convert.FromBase64String(pdfData.ProfilePicture));

            });
        }
        catch (Exception ex)
        {
            Console.WriteLine("Error loading PDF document: " + ex.Message);
        }
    }

  


    /// <summary>
    /// Runs action only when no other run is in progress, and a call made while busy returns at
    /// once. The finally block clears the flag, so a throwing action does not block later calls.
    /// </summary>
    private async Task SafeExecuteAsync(Func<Task> action)
    {
        lock (_lock)
        {
            if (_isBusy) return;
            _isBusy = true;
        }

        try
        {
            await action().ConfigureAwait(false);
        }
        finally
        {
            lock (_lock)
            {
                _isBusy = false;
            }
        }
    }

}
