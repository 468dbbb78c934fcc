namespace ABPConnector.Interfaces;

/// <summary>
/// Contract for DTOs identified by a key of type TPrimaryKey.
/// </summary>
public interface IEntityDto<TPrimaryKey>
{
    /// <summary>
    /// Id of the entity.
    /// </summary>
    TPrimaryKey Id { get; set; }
}
