// Stand-in for the phone (the device), part of the test host: reading a picked file and shrinking a photo.
// On plain net10.0, MAUI's FileResult.OpenReadAsync and PlatformImage.Downsize are the portable builds, which
// throw; a phone has platform code there and no hook leads to it. The host puts its own in their place
// (Harmony), reading the file from disk and resizing with SkiaSharp, as the phone's image library would.
using System.Reflection;
using HarmonyLib;
using Microsoft.Maui.Graphics.Platform;
using Microsoft.Maui.Storage;
using SkiaSharp;

namespace RenriRen.Host;

static class DevicePhotos
{
    static bool installed;

    public static void Install()
    {
        if (installed) return;
        installed = true;
        var harmony = new Harmony("RenriRen.Host.DevicePhotos");
        harmony.Patch(typeof(FileBase).GetMethod("PlatformOpenReadAsync", BindingFlags.Instance | BindingFlags.NonPublic),
            prefix: new HarmonyMethod(typeof(DevicePhotos), nameof(OpenRead)));
        harmony.Patch(typeof(PlatformImage).GetMethod(nameof(PlatformImage.Downsize), [typeof(float), typeof(bool)]),
            prefix: new HarmonyMethod(typeof(DevicePhotos), nameof(Downsize)));
    }

    /// <summary>The file at FullPath (the picker hands out paths of files on disk).</summary>
    static bool OpenRead(FileBase __instance, ref Task<Stream> __result)
    {
        __result = Task.FromResult<Stream>(File.OpenRead(__instance.FullPath));
        return false;
    }

    /// <summary>The image scaled so that its longer side is at most maxWidthOrHeight (never enlarged), as PNG.</summary>
    static bool Downsize(PlatformImage __instance, float maxWidthOrHeight, ref Microsoft.Maui.Graphics.IImage __result)
    {
        using var original = SKBitmap.Decode(__instance.AsBytes());
        var scale = Math.Min(1f, maxWidthOrHeight / Math.Max(original.Width, original.Height));
        var size = new SKImageInfo(Math.Max(1, (int)Math.Round(original.Width * scale)), Math.Max(1, (int)Math.Round(original.Height * scale)));
        using var resized = original.Resize(size, new SKSamplingOptions(SKFilterMode.Linear));
        using var png = resized.Encode(SKEncodedImageFormat.Png, 100);
        __result = new PlatformImage(png.ToArray());
        return false;
    }
}
