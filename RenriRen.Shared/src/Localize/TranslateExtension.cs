namespace RenriRen.Shared.Localize;

/// <summary>XAML: {localize:Translate Key} gives the key's text in the current language.</summary>
[ContentProperty(nameof(Text))]
public class TranslateExtension : IMarkupExtension<string>
{
    public string Text { get; set; }

    public string ProvideValue(IServiceProvider serviceProvider) => LocalizeText.GetLocalize(Text?.Trim() ?? string.Empty);

    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
}
