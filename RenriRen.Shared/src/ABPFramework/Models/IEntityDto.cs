namespace AbpFramework.Models;

/// <summary>
/// Same shape as the ABPConnector interface but a distinct type; the two are not interchangeable.
/// </summary>
public interface IEntityDto<TPrimaryKey>
{
    /// <summary>
    /// Id of the entity.
    /// </summary>
    TPrimaryKey Id { get; set; }
}
