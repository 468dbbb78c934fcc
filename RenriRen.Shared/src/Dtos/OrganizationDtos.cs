namespace RenriRen.Shared.Dtos;

/// <summary>
/// The school's details; LogoId is null when the school has no logo.
/// </summary>
public class OrganizationDataDto
{
    public string Name { get; set; }
    public string Phone { get; set; }
    public string Email { get; set; }
    public string Address { get; set; }
    public string URL { get; set; }
    public string Terms { get; set; }
    public string PrivacyPolicy { get; set; }
    public Guid? LogoId { get; set; }
}

/// <summary>
/// The school's logo as a base64 string.
/// </summary>
public class GetOrganizationPictureOutput
{
    public string OrganizationPicture { get; set; }
}

public class AnnouncementsDto
{
    public DateTime CreatedDate { get; set; }
    public string Title { get; set; }
    public string Body { get; set; }
}
