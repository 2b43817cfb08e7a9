// Stand-in for the ExtendPropertyManagement module's AutoMapper profile (the maker's module is not available here).
using AutoMapper;
using Jalrinix.ExtendPropertyManagement.ExtendProperties;
using Jalrinix.ExtendPropertyManagement.ExtendProperties.Dtos;

namespace Jalrinix.ExtendPropertyManagement
{
    public class ExtendPropertyManagementApplicationAutoMapperProfile : Profile
    {
        public ExtendPropertyManagementApplicationAutoMapperProfile()
        {
            CreateMap<ExtendProperty, ExtendPropertyDto>();
        }
    }
}
