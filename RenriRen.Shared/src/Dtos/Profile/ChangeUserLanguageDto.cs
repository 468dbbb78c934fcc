/*
 * Carries one language name, which the Required attribute makes mandatory when the request is
 * validated.
 */
using System.ComponentModel.DataAnnotations;

namespace RenriRen.Shared.Dtos.Profile;


public class ChangeUserLanguageDto
{
    [Required] public string LanguageName { get; set; }
}
