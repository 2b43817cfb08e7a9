// Stand-in for the ABP framework's AutoMapper mapping-expression extensions (Volo.Abp.AutoMapper is not served).
using System;
using System.Linq.Expressions;

namespace AutoMapper;

/// <summary>
/// IgnoreFullAuditedObjectProperties ignores each audited member only if the destination type has a
/// property by that name, so it accepts any destination type.
/// </summary>
public static class AbpAutoMapperExpressionExtensions
{
    private static readonly string[] FullAuditedMembers =
    {
        "CreationTime", "CreatorId", "LastModificationTime", "LastModifierId", "IsDeleted", "DeleterId", "DeletionTime"
    };

    public static IMappingExpression<TSource, TDestination> Ignore<TSource, TDestination, TMember>(
        this IMappingExpression<TSource, TDestination> mappingExpression,
        Expression<Func<TDestination, TMember>> destinationMember) =>
        mappingExpression.ForMember(destinationMember, options => options.Ignore());

    public static IMappingExpression<TSource, TDestination> IgnoreFullAuditedObjectProperties<TSource, TDestination>(
        this IMappingExpression<TSource, TDestination> mappingExpression)
    {
        foreach (var member in FullAuditedMembers)
        {
            if (typeof(TDestination).GetProperty(member) != null)
            {
                mappingExpression.ForMember(member, options => options.Ignore());
            }
        }
        return mappingExpression;
    }
}
