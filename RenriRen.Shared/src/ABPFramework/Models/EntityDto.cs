namespace AbpFramework.Models;

/// <summary>
/// A DTO identified by a key of type TPrimaryKey; a nullable key (e.g. int?) marks a row that is
/// not stored yet.
/// </summary>
public class EntityDto<TPrimaryKey> : IEntityDto<TPrimaryKey>
{
    public TPrimaryKey Id { get; set; }
}

/// <summary>
/// A DTO identified by an int key.
/// </summary>
public class EntityDto : EntityDto<int>
{
}
