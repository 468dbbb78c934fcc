/*
 * Marks a type that carries a settable integer error code.
 */
namespace AbpFramework.Interfaces;

public interface IHasErrorCode
{
    int Code {get;set;}
}
