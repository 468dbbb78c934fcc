/*
 * Captures a photo, with optional MediaPickerOptions, and returns a MAUI FileResult.
 */
using System.Threading.Tasks;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;

namespace RenriRen.Shared.Services;

public interface IImageService
{
    Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null);
}
