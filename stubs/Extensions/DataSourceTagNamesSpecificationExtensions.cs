// Stand-in for the maker's shared extensions library (Jalrinix.Extensions, not available here):
// specifications over DataSourceTagNames and a helper that tests an object against a specification.
using System;
using System.Linq.Expressions;
using Volo.Abp.Specifications;

namespace Jalrinix.Extensions;

public static class DataSourceTagNamesSpecificationExtensions
{
    public static Specification<DataSourceTagNames> ToPreciseMatchSpecification(this string name)
    {
        return new PreciseNameSpecification(name);
    }

    /// <summary>Names related to the taxon <paramref name="relatedTaxonId"/>; null matches all.</summary>
    public static Specification<DataSourceTagNames> ToRelatedTaxonIdSpecification(this Guid? relatedTaxonId)
    {
        return new RelatedTaxonSpecification(relatedTaxonId);
    }

    /// <summary>Whether <paramref name="obj"/> satisfies <paramref name="specification"/>.</summary>
    public static bool MeetsSpecification<T>(this T obj, ISpecification<T> specification)
    {
        return specification == null || specification.IsSatisfiedBy(obj);
    }

    private sealed class PreciseNameSpecification : Specification<DataSourceTagNames>
    {
        private readonly string _name;

        public PreciseNameSpecification(string name)
        {
            _name = name;
        }

        public override Expression<Func<DataSourceTagNames, bool>> ToExpression()
        {
            var name = _name;
            return x => string.IsNullOrEmpty(name) || (x != null && x.Names != null && x.Names.Contains(name));
        }
    }

    private sealed class RelatedTaxonSpecification : Specification<DataSourceTagNames>
    {
        private readonly Guid? _relatedTaxonId;

        public RelatedTaxonSpecification(Guid? relatedTaxonId)
        {
            _relatedTaxonId = relatedTaxonId;
        }

        public override Expression<Func<DataSourceTagNames, bool>> ToExpression()
        {
            var id = _relatedTaxonId;
            return x => !id.HasValue || (x != null && x.RelatedTaxonId == id);
        }
    }
}
